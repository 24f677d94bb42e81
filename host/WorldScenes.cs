// The world's scenes the host stands in for: Weather and GlobalMap (the companions the menu scene's load brings), the island
// scene LocationManager_v2 streams in around the player, GameScene's sea, sound zones, boat and map panel, and the prefabs
// jobs load by Resources path. Each is built in code as its scene or prefab file would hold it, with blank placeholders for art.
using System.Linq;
using GALMEZA.Game.AI;
using GALMEZA.Game.Chests;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person.AI;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable.Scriptable;
using GameItems;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Worked example for BuildGlobalMap: a SeamlessWorld row whose IslandRoot is (2, 0, 3)
        /// gives an island icon at (200, 0, 300).
        /// </summary>
        const float SegmentScale = 100f;   // LocationManager_v2.segmentScale: a SeamlessWorld row's Root is in segments

        // ---- GameScene: the sea around the player, the ambient sound zones and the boat ----
        static void BuildWorld(System.Func<string, GameObject> root)
        {
            // ResourcePrefabs stops at once if TameCanvas already has its controller, so building
            // the world again does not add the prefab components a second time.
            ResourcePrefabs();
            var world = root("World");
            // The water follows this follower, which follows the player, so sea tiles are placed
            // around the player wherever he goes.
            var follow = Add<FollowTarget>(Make("PlayerFollower", world.transform));
            follow.FollowPlayer = true;
            var water = Add<WaterManager>(Make("WaterManager", world.transform));
            water.FollowTransform = follow.transform;
            water.WaterPrefab = Make("WaterTile", world.transform);
            Add<MeshRenderer>(water.WaterPrefab);
            water.GroundPrefab = Make("SeaBottomTile", world.transform);
            Add<MeshRenderer>(water.GroundPrefab);
            water.spawnGroundOffset = Vector3.down * 20;
            // Both tiles are templates, made inactive; the sea bottom is spawned 20 units below
            // the water.
            foreach (var tile in new[] { water.WaterPrefab, water.GroundPrefab }) tile.SetActive(false);

            Add<SoundZoneManager>(world);
            var sound = Add<GameSoundManager>(Make("GameSoundManager", world.transform));
            sound.AmbientStateMachine = SoundMachine(Make("Ambient", sound.transform));
            sound.AdditiveStateMachine = SoundMachine(Make("Additive", sound.transform));
            // The zones are nested boxes sized by their scale: Ocean is 4000 by 4000 around the
            // origin, Beach is 220 across around (100, 0, 100), and Jungle is 160 across inside
            // Beach.
            Zone(world.transform, AmbientSoundState.Ocean, new Vector3(0, 0, 0), new Vector3(4000, 400, 4000));
            Zone(world.transform, AmbientSoundState.Beach, new Vector3(100, 0, 100), new Vector3(220, 50, 220));
            Zone(world.transform, AmbientSoundState.Jungle, new Vector3(100, 0, 100), new Vector3(160, 50, 160));

            // the boat (layer 29, where Use finds it): in GameScene, so it and its rider outlast the islands streamed out on a voyage
            var boat = Make("Boat", world.transform);
            // The hull is 2 by 1 by 4, with its center raised half a unit so its bottom rests on
            // the boat's pivot at y 0.
            boat.transform.position = new Vector3(-9, 0, 4);
            boat.layer = 29;
            var hull = Add<BoxCollider>(boat);
            hull.size = new Vector3(2, 1, 4);
            hull.center = Vector3.up / 2;
            Add<Rigidbody>(boat);
            var boatController = Add<BoatController>(boat);
            Set(boatController, "_boxCollider", hull);
            boatController._agent = Add<NavMeshAgent>(boat);
            boatController._agent.stoppingDistance = 2;   // the prefab's: a voyage ends within it (PathTimeController)
        }

        /// <summary>
        /// Each machine gets two audio sources and one FadingAudioEvent for every AmbientSoundState
        /// value; each event holds a single blank clip named after its state.
        /// </summary>
        static SoundStateMachine SoundMachine(GameObject go)
        {
            var machine = Add<SoundStateMachine>(go);
            machine.ActiveAudioSource = Add<AudioSource>(Make("Source1", go.transform));
            machine.LastAudioSource = Add<AudioSource>(Make("Source2", go.transform));
            Set(machine, "possibleStates", System.Enum.GetValues(typeof(AmbientSoundState)).Cast<AmbientSoundState>().Select(state =>
            {
                var sound = ScriptableObject.CreateInstance<FadingAudioEvent>();
                sound.Clips = new[] { new AudioClip { name = state.ToString() } };
                return new PairStateSound { state = state, AudioEvent = sound };
            }).ToArray());
            return machine;
        }

        static void Zone(Transform parent, AmbientSoundState state, Vector3 center, Vector3 size)
        {
            // The object is named after the state, for example OceanZone; InitializeBounds is
            // called only after position and scale are set, so the bounds use the final box.
            var zone = Add<SoundZone>(Make(state + "Zone", parent));
            zone.state = state;
            zone.transform.position = center;
            zone.transform.localScale = size;
            zone.InitializeBounds();
        }

        /// <summary>The global-map panel of the game's UI, which the boat's Use switches to.</summary>
        static GlobalMapUIController MapPanel(Transform canvas)
        {
            var panel = Add<GlobalMapUIController>(Make("GlobalMapPanel", canvas));
            // The map panel starts hidden.
            panel.gameObject.SetActive(false);
            return panel;
        }

        // ---- Resources: the prefabs jobs load by path (a template outside every scene, filled as its prefab file) ----
        static void ResourcePrefabs()
        {
            var tame = Resources.Load<GameObject>("TameCanvas");
            if (tame.GetComponent<SmartAITameUIController>()) return;
            Add<Canvas>(tame);
            Add<LookAt>(tame).FollowPlayer = true;   // the world canvas keeps facing the player
            var bars = Add<SmartAITameUIController>(tame);
            // Substring(1) drops the leading underscore, so the children are named healthBar and
            // hungerBar.
            foreach (var bar in new[] { "_healthBar", "_hungerBar" }) Set(bars, bar, Add<Image>(Make(bar.Substring(1), tame.transform)));

            var sack = Resources.Load<GameObject>("Items/" + DataBaseManager.GetResourcesPath("Sack"));
            Add<BoxCollider>(sack);
            Add<DropBase>(sack);
            // Layer 29 is the layer the boat and the Interactable helper use, so a dropped sack is
            // found by the same Use as they are.
            sack.layer = 29;

            var arrow = Resources.Load<GameObject>("Items/Arrow");
            Set(Add<ArrowScript>(arrow), "trailRenderer", Add<TrailRenderer>(arrow));

            var carcass = ScriptableObject.CreateInstance<CarcassData>();
            // The foundation's carcass has one wall dot, at matrix offset (1, 1, 0) and world
            // offset (2, 2, 0), so a wall can be placed on it.
            carcass.Dots = new[] { new CarcassDot { Name = "Wall", BuildType = BuildType.Wall, MatrixLocalDelta = new Vector3(1, 1, 0), WorldLocalDelta = new Vector3(2, 2, 0), WorldLocalRotation = Quaternion.identity } };
            var foundation = Piece<BuildData>("WoodenFoundation", BuildType.Foundation, new Vector3(4, 0.5f, 4));
            foundation.CarcassAsset = carcass;
            foundation.VisualDotPrefab = Make("VisualDot", foundation.transform);   // the marker over each free dot
            foundation.VisualDotPrefab.SetActive(false);
            Piece<BuildObject>("WoodenWall", BuildType.Wall, new Vector3(4, 4, 0.3f));
            var table = Piece<BuildObject>("WorkTable", BuildType.Null, new Vector3(2, 1, 1));
            var bench = Add<GameWorkbench>(table.gameObject);
            bench.WbStates = new[] { new WorkbenchState(1, Workbench.WorkTable) };
            // The workbench starts disabled and is listed as the table's _activateBehaviours,
            // replacing the empty list Piece gave it.
            bench.enabled = false;
            Set(table, "_activateBehaviours", new MonoBehaviour[] { bench });
        }

        /// <summary>A construction piece under BuildPrimitives/ (its colliders off until it is placed, as "Init Colliders" leaves them).</summary>
        static T Piece<T>(string name, BuildType type, Vector3 size) where T : BuildObject
        {
            var go = Resources.Load<GameObject>("BuildPrimitives/" + DataBaseManager.GetResourcesPath(name));
            var collider = Add<BoxCollider>(go);
            collider.size = size;
            // The center is raised by half the height so the box stands on the pivot; for example,
            // the 4-unit wall gets its center at y 2.
            collider.center = Vector3.up * size.y / 2;
            collider.enabled = false;
            Add<EnvironmentObject>(go);
            var piece = Add<T>(go);
            piece.BuildType = type;
            Set(piece, "_colliders", new System.Collections.Generic.List<Collider> { collider });
            // Piece fills these fields with empty arrays rather than leaving them null.
            Set(piece, "_activateBehaviours", new MonoBehaviour[0]);
            piece.combineDeactivate = new Extensions.GameObjectVector3Pair[0];
            return piece;
        }

        // ---- Weather ----
        static AbstractWeatherComponent[] s_weather;   // what GameScene's DayCycleManager updates

        static void BuildWeather(Scene scene)
        {
            var root = Make("Weather", null);
            root.SetActive(false);
            var weather = Add<SimpleWeather>(root);
            weather.Reset();   // the inspector's even weights
            var rain = Make("Rain", root.transform);
            Add<MoveRain>(rain).LocalOffset = new Vector3(0, 5, 5);
            var clouds = Add<SimpleClouds>(Make("Clouds", root.transform));
            Set(clouds, "m_CloudsGradient", new UnityEngine.Gradient());
            clouds.Parameters = new SimpleClouds.CloudParameters();
            var fog = Make("Fog", root.transform);
            Add<AudioSource>(fog);
            var underwater = Add<SimpleFog>(fog);
            underwater.UnderwaterColor = new Color(0.1f, 0.3f, 0.35f);
            underwater.m_UnderwaterGradient = new UnityEngine.Gradient();
            underwater.UnderwaterFogReciver = Make("UnderwaterFog", fog.transform);
            underwater.UnderwaterFogReciver.SetActive(false);
            // The weather drives three effects, in this order: the rain's particles, the clouds
            // and the underwater fog.
            weather.WeaterEffects = new AbstractWeatherEffect[] { Add<RainParticles>(rain), clouds, underwater };
            Add<TOD_Sky>(Make("Sky", root.transform));   // its hour set by DayCycleManager, its fog mode by SimpleFog
            var sun = Add<SimpleSun>(Make("Sun", root.transform));
            Set(sun, "_lightGradient", new UnityEngine.Gradient());
            sun.SunTransform = Make("SunDot", sun.transform).transform;
            Set(sun, "_unityLight", Add<Light>(Make("Light", root.transform)));
            // Over the curve's span 0 to 1, the sun turns on X from -90 to 270, which is one full
            // turn, while Y stays at 30; Z gets a curve with no keys.
            sun.m_SunPhaseX = new AnimationCurve(new Keyframe(0, -90), new Keyframe(1, 270));
            sun.m_SunPhaseY = new AnimationCurve(new Keyframe(0, 30), new Keyframe(1, 30));
            sun.m_SunPhaseZ = new AnimationCurve();
            SceneManager.MoveGameObjectToScene(root, scene);
            root.SetActive(true);
            // This array is filled only after the scene's root is active; it holds the weather and
            // then the sun.
            s_weather = new AbstractWeatherComponent[] { weather, sun };
        }

        // ---- GlobalMap ----
        static void BuildGlobalMap(Scene scene)
        {
            var root = Make("GlobalMap", null);
            root.SetActive(false);
            // Unlike the other builders, the root is moved into the scene before its components
            // are added, while it is still inactive.
            SceneManager.MoveGameObjectToScene(root, scene);
            var map = Add<GlobalMapController>(root);
            map.camera = Add<Camera>(Make("MapCamera", root.transform));
            // A 90-degree turn about X makes the map camera look straight down; it stays inactive
            // until the map is opened.
            map.camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            map.camera.gameObject.SetActive(false);
            map.CameraTransform = map.camera.transform;
            var pointer = Add<FollowTarget>(Make("PlayerPointer", root.transform));
            pointer.FollowPlayer = true;
            map.PointerTransform = pointer.transform;
            // The boat manager and the map share the player pointer.
            Add<BoatManager>(Make("BoatManager", root.transform))._PointerRoot = pointer;

            var canvas = Make("MapCanvas", root.transform);
            Add<Canvas>(canvas);
            var info = Add<InfoPanelUIController>(Make("InfoPanel", canvas.transform));
            info.NameText = Add<Text>(Make("Name", info.transform));
            info.PvpText = Add<Text>(Make("Pvp", info.transform));
            info.resourcesRoot = Make("Resources", info.transform).transform;
            var prefabs = Make("Prefabs", root.transform);
            prefabs.SetActive(false);
            // The resource slot template sits under the inactive Prefabs object, so it is only
            // copied from and is never shown itself.
            info.prefab = Slot(Make("ResourceSlot", prefabs.transform)).gameObject;
            info._swimPanel = Make("SwimPanel", info.transform);
            info._swimButton = Make("Sail", info._swimPanel.transform);
            // Sail calls SwimButton(false) and Drift calls SwimButton(true).
            Add<Button>(info._swimButton).onClick.AddListener(() => info.SwimButton(false));
            info.DriftButton = Make("Drift", info._swimPanel.transform);
            Add<Button>(info.DriftButton).onClick.AddListener(() => info.SwimButton(true));
            info._tipPanel = Make("Tip", info.transform);
            info.gameObject.SetActive(false);
            map.infoPanel = info;

            var path = Add<PathManager>(Make("PathManager", root.transform));
            path._timeContoller = Add<PathTimeController>(path.gameObject);
            path._timeContoller._UiController = Add<PathUIController>(Make("PathTimer", canvas.transform));
            Set(path._timeContoller._UiController, "_timer", Add<Text>(path._timeContoller._UiController.gameObject));
            path._visualContoller = Add<PathVisualController>(path.gameObject);
            Set(path._visualContoller, "_renderer", Add<LineRenderer>(path.gameObject));
            Set(path._visualContoller, "_material", new Material((Shader)null));

            // the wrecks: their timed events, and the generators that scatter them with their map icons
            var wrecks = Add<WreckManager>(Make("WreckManager", root.transform));
            var events = wrecks.gameObject;
            // All three wreck events are components on the WreckManager's own GameObject.
            wrecks.AllEvents = new GameTimeEvent[] { Add<FirstWreckEvent>(events), Add<RegularWreckEvent>(events), Add<OfflineWreckEvent>(events) };
            var wreck = Make("WreckPrefab", prefabs.transform);
            Add<BoxCollider>(wreck).size = new Vector3(4, 2, 8);
            Add<MeshRenderer>(wreck);
            // There are two generators, at fixed points, each scattering four wrecks with chance 1
            // within a radius of 30. Their HandlerIds are 1950 and 1951, by index.
            wrecks.Awalible = new[] { new Vector3(-300, 0, 300), new Vector3(700, 0, -200) }.Select((p, i) =>
            {
                var gen = Add<ShipWreckGenerator>(Make("WreckGenerator" + i, events.transform));
                gen.transform.position = p;
                gen.radius = 30;
                gen.data = new[] { new WreckData { obj = wreck, chance = 1, count = 4 } };
                gen.spawned = new System.Collections.Generic.List<GameObject>();
                gen.saveModule = Add<InstanceSave>(gen.gameObject);
                gen.saveModule.HandlerId = 1950 + i;   // baked in the editor
                // The icon's corner is offset by the radius, so its 60-unit square covers the
                // generator's area: for (-300, 0, 300) it spans x -330 to -270 and z 270 to 330.
                // Wreck icons are not scaled.
                gen.info = Island("ShipWreck" + i, p - new Vector3(30, 0, 30), new Vector3(60, 0, 60), gen.transform, false);
                return gen;
            }).ToArray();
            var worlds = DataBaseManager.BalanceDataBase.GetCachedTableOrCreate<SeamlessWorld>();
            // Only the first IslandData row of each Name is used, and an island gets an icon only
            // if a SeamlessWorld row has that Name as its SceneName.
            foreach (var row in DataBaseManager.BalanceDataBase.GetCachedTableOrCreate<IslandInfo.IslandData>().GroupBy(x => x.Name).Select(x => x.First()))
            {
                var world = worlds.FirstOrDefault(x => x.SceneName == row.Name);
                if (world != null) Island(row.Name, world.IslandRoot * SegmentScale, world.IslandSize, root.transform, true).danger = row.Danger;
            }
            root.SetActive(true);
        }

        /// <summary>An island's (or a wreck's) map icon: its pointer over the middle and the collider the map camera's tap hits (layer 28).</summary>
        static IslandInfo Island(string name, Vector3 position, Vector3 size, Transform parent, bool scaled)
        {
            var island = Add<IslandInfo>(Make(name, parent));
            island.transform.position = position;
            island.size = size;
            var pointer = Add<PointerUIController>(Make("Pointer", island.transform));
            pointer.canvas = Add<Canvas>(pointer.gameObject);
            pointer.pointerImage = Add<Image>(Make("Icon", pointer.transform));
            pointer.title = Add<Text>(Make("Title", pointer.transform));
            if (scaled) Add<GlobalMapIconScaler>(pointer.gameObject);
            island.pointer = pointer;
            island.collider = Make("MapCollider", island.transform);
            island.collider.layer = 28;
            var box = Add<BoxCollider>(island.collider);
            box.size = new Vector3(size.x, 10, size.z);
            // The box is centered at half the size, so it covers the icon's position to position
            // plus size in x and z, and is 10 high.
            box.center = size / 2;
            return island;
        }

        // ---- the island near the player's spawn (SeamlessWorld row PalmIsland) ----
        static void BuildIsland(Scene scene)
        {
            var root = Make(scene.name, null);
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            var prefabs = Make("Prefabs", root.transform);
            prefabs.SetActive(false);
            var countdown = Add<SimpleWorldCanvas>(Make("WorldTimeCanvas", prefabs.transform));
            Set(countdown, "_canvas", Add<Canvas>(countdown.gameObject));
            Set(countdown, "_text", Add<Text>(Make("Time", countdown.transform)));
            Set(countdown, "_fill", Add<Image>(Make("Fill", countdown.transform)));
            // Saved adds one before each use, so the ids follow the order of the Saved calls
            // below: Tree 1901, Rock 1902, Bush 1903, Chest 1904, WorkTable 1905, FarmPlot 1906,
            // XmasTree 1907, Deer 1908, Savage 1909. Reordering those calls changes which id each
            // object gets.
            int id = 1900;
            GameObject Thing(string name, Vector3 position, Vector3 size)
            {
                var go = Make(name, root.transform);
                go.transform.position = position;
                var box = Add<BoxCollider>(go);
                box.size = size;
                // The box is centered at half its height, so it stands on the object's pivot.
                box.center = Vector3.up * size.y / 2;
                return go;
            }
            T Saved<T>(GameObject go) where T : InstanceSave
            {
                var save = Add<T>(go);
                save.HandlerId = ++id;   // baked by "Initialize In Editor", so it holds from run to run
                save.Scene = scene.name;
                return save;
            }
            // Puts the item's GameObject on layer 29, the interactable layer, and returns the same
            // item so calls can be chained.
            T Interactable<T>(T item) where T : Component { item.gameObject.layer = 29; return item; }

            // Each tuple holds a name, a position, a balance source id and a damage type.
            foreach (var source in new[] { ("Tree", new Vector3(7, 0, 10), 300000001, DamageType.Tree), ("Rock", new Vector3(10, 0, 5), 300000007, DamageType.Rock) })
            {
                var go = Thing(source.Item1, source.Item2, new Vector3(1, 4, 1));
                Saved<RespawnModule>(go);
                var env = Add<EnvironmentObject>(go);
                env.SourceId = source.Item3;   // its balance row
                var effector = Add<BaseEffector>(go);
                effector.ObjectType = source.Item4;
                var chips = Add<ParticleSystem>(Make(source.Item1 + "Chips", prefabs.transform)).gameObject;
                // The chips object fills the particle slot that matches the damage type:
                // treeParticle for Tree, stoneParticle otherwise.
                if (source.Item4 == DamageType.Tree) effector.treeParticle = chips; else effector.stoneParticle = chips;
                env.DisplayName = source.Item1;
                Set(env, "_effector", effector);
            }

            var loot = Interactable(Add<DropBase>(Thing("Bush", new Vector3(3, 0, 6), new Vector3(1, 1.5f, 1))));
            Saved<RespawnModule>(loot.gameObject);

            var chestBox = Thing("Chest", new Vector3(5, 0, 2), new Vector3(1, 1.5f, 1));
            // The chest's save component is made first, so it can be handed to the ChestBase as
            // _instanceSave.
            var chestSave = Saved<InstanceSave>(chestBox);
            var chest = Interactable(Add<ChestBase>(chestBox));
            Set(chest, "_instanceSave", chestSave);
            Set(chest, "_canInteract", true);

            var bench = Interactable(Add<GameWorkbench>(Thing("WorkTable", new Vector3(-2, 0, 9), new Vector3(2, 1.5f, 1))));
            bench._instanceSave = Saved<InstanceSave>(bench.gameObject);
            bench.WbStates = new[] { new WorkbenchState(1, Workbench.WorkTable) };

            // the farm plot and the Christmas tree: their drop has a collider of its own (first, so DropBase takes it)
            T Grower<T>(string name, Vector3 position) where T : InteractableBase
            {
                var go = Make(name, root.transform);
                go.transform.position = position;
                var drop = Add<DropBase>(go);
                foreach (var part in new[] { "Drop", "Body" }) Add<BoxCollider>(Make(part, go.transform)).size = new Vector3(1.5f, 2, 1.5f);
                var item = Interactable(Add<T>(go));
                Set(item, "_instanceSave", Saved<InstanceSave>(go));
                Set(item, "_dropBase", drop);
                Set(item, "worldTimeCanvas", countdown.gameObject);
                return item;
            }
            var farm = Grower<FarmInteractable>("FarmPlot", new Vector3(-3, 0, 12));
            Add<InteractableStateMachine>(farm.gameObject).allInteractable = new InteractableBase[] { farm, farm.DropBase };   // plant, then harvest
            var xmas = Grower<XMassInteractable>("XmasTree", new Vector3(12, 0, 12));
            Set(xmas.DropBase, "Offset", new Vector3(0, 1, 1));   // its gift's place beside it (the icon, where a sack lands with the bag full)
            xmas.MaterialLerp = new Material((Shader)null);
            xmas._source = Add<AudioSource>(xmas.gameObject);

            // The laying position is a child placed at the bed's own origin.
            var bed = Interactable(Add<SleepingPlaceInteractable>(Thing("Bed", new Vector3(2, 0, 14), new Vector3(1, 1, 2))));
            bed.layingPosition = Make("LayingPosition", bed.transform).transform;

            // the lagoon off the island's corner, west of the boat: deeper than the player is tall, so he swims in it and looks under; fish in it
            var water = Thing("Water", new Vector3(-30, -2.2f, 0), new Vector3(36, 4.7f, 80));
            water.tag = "Water";
            water.GetComponent<BoxCollider>().isTrigger = true;
            // The fish drop lives on the water object itself and is initialized only after the
            // root is active.
            var fish = Add<DropBase>(water);

            SmartAI Creature<TBehaviour>(string name, Vector3 position, int sourceId) where TBehaviour : SmartAIBehaviourBase
            {
                var go = Make(name, root.transform);
                go.transform.position = position;
                Add<CapsuleCollider>(go).center = Vector3.up;   // its height of 2 standing on the ground
                Add<Animator>(go);
                Add<NavMeshAgent>(go);
                Saved<InstanceSave>(go);
                Add<TBehaviour>(go);
                var ai = Add<SmartAI>(go);
                ai.SourceId = sourceId;   // its balance row
                ai.DisplayName = name;
                var effector = Add<BaseEffector>(go);
                effector.ObjectType = DamageType.Animal;
                effector.animalParticle = Add<ParticleSystem>(Make(name + "Blood", prefabs.transform)).gameObject;
                Set(ai, "_effector", effector);
                ai.Group = Make(name + "Group", root.transform).transform;   // what it patrols around
                ai.Group.position = position;
                return ai;
            }
            var deer = Creature<AnimalBehaviour>("Deer", new Vector3(25, 0, 25), 400000002);
            deer.Data.DamageScores = 0;   // a deer flees
            // The deer can be tamed, and the helper puts it on layer 29.
            Interactable(Add<SmartAITame>(deer.gameObject));
            var savage = Creature<CharacterBehaviour>("Savage", new Vector3(50, 0, 50), 400000003);
            // The savage's preset equipment is shown through its visual controller and set up on
            // the savage's own SmartAI.
            var equip = Add<PresetedEquipManager>(savage.gameObject);
            equip._VisualController = Add<EquipVisualController>(savage.gameObject);
            equip._aiToSetup = savage;

            // These calls come after activation, so the components have already woken when the
            // drops are filled.
            root.SetActive(true);
            // what the scene's context menus baked in: the drops from their balance rows ("[Init] SourceFromGoName", "Init Respawn"),
            // then each put back on its layer
            loot.Initialize();
            loot.InitRespawn();
            loot.IsPickupAble = true;
            loot.gameObject.layer = 29;
            fish.Initialize();
            // The water stays on the default layer until this last step.
            water.layer = Swiming.WATER_LAYER;
        }
    }
}
