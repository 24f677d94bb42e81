/*
 * Tests the world systems by building small Unity scenes out of bare GameObjects, wiring component
 * fields by hand or through reflection, then stepping the engine by frames or simulated seconds
 * and asserting on the resulting state. Most builders create their GameObject inactive, fill in
 * the fields and only then activate it, so each component's Awake and OnEnable see a complete
 * setup. Helpers such as Day, Loader, Dialog, Saves, Map, Island and Boat are shared between
 * tests, and some tests call them again after Engine.Reset to stand up a fresh game that must read
 * back what the first one saved. A few tests instead load the host's game scenes and drive input
 * through CnInputManager. Static hooks such as scene-loaded handlers, OnMapOpen and the bundle
 * path variable are removed in finally blocks or in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable.SceneLoader;
using Game.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>I: day cycle, weather, rain, islands, scene and bundle loading, global map, boat, wrecks, water tiles,
    /// ambient sound; F: the nav follower.</summary>
    public class WorldTests : GameTest
    {
        /// <summary>
        /// Looks up an instance field, public or not, on the object's runtime type and writes it.
        /// If no such field exists, GetField returns null and the call throws a
        /// NullReferenceException. Private fields declared on a base class are not found by this
        /// lookup.
        /// </summary>
        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

        /// <summary>
        /// Kept inactive so the original never runs as a live scene object and serves only as a
        /// template to copy.
        /// </summary>
        static GameObject Template(string name) { var go = new GameObject(name); go.SetActive(false); return go; }

        [Fact]
        public void WeatherRollsAndEffectsFadeToIt()
        {
            // Created, and given a frame, before any weather exists, so the property ids are ready
            // when the clouds write their shader globals.
            new GameObject("~ShaderProperties").AddComponent<ShaderProperties>();
            Engine.Frame();   // ShaderProperties.Start takes the property ids
            var sky = new GameObject("Weather");
            var rain = new GameObject("Rain").AddComponent<RainParticles>();
            var clouds = sky.AddComponent<SimpleClouds>();
            clouds.Parameters = new SimpleClouds.CloudParameters();
            Set(clouds, "m_CloudsGradient", new UnityEngine.Gradient());
            var weather = sky.AddComponent<SimpleWeather>();
            weather.WeaterEffects = new AbstractWeatherEffect[] { rain, null, clouds };   // a slot left empty
            // Clear has weight 0 and HeavyRain weight 1, so the roll can only land on HeavyRain
            // and the test stays deterministic.
            weather.PercentsPair = new[] { new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.Clear, 0), new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.HeavyRain, 1) };
            // With the counter at 0 and a one-second period, the first roll comes about a second
            // in. That leaves roughly half of the 1.5 s run for the effects to fade toward heavy
            // rain.
            weather.RandomizeSeconds = 1; weather.CurrentSeconds = 0;
            // The weather is handed to the day cycle as its only component, so the day cycle is
            // what updates it each frame.
            Day(weather);

            Engine.RunFor(1.5f);   // the day cycle drives its weather components each frame

            Assert.Equal(SimpleWeather.WeatherType.HeavyRain, rain.WeatherType);
            // The rain both takes the rolled type and sets its particle emission rate for heavy
            // rain.
            Assert.Equal(50f, rain.GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier);
            Assert.InRange(clouds.Parameters.Density, 1.2f, 1.9f);   // fading from 1 toward 2
            // The fading density is pushed to the global shader float as well, so the component
            // value and the global must match exactly.
            Assert.Equal(clouds.Parameters.Density, Shader.GetGlobalFloat("TOD_CloudDensity"));

            // With no weighted entries left to roll from, RandomizeWeather is expected to fall
            // back to Clear.
            weather.PercentsPair = new SimpleWeather.WeatherPercents[0];
            Assert.Equal(SimpleWeather.WeatherType.Clear, weather.RandomizeWeather());
        }

        /// <summary>
        /// Builds a day cycle with empty gradients and a flat wind curve of 1, driving whatever
        /// weather components are passed. An empty call passes an empty array, giving a cycle that
        /// drives only time.
        /// </summary>
        static DayCycleManager Day(params AbstractWeatherComponent[] components)
        {
            var go = new GameObject("DayCycle");
            go.SetActive(false);
            var day = go.AddComponent<DayCycleManager>();
            Set(day, "_ambientGradient", new UnityEngine.Gradient());
            day.m_FogCycleColor = new UnityEngine.Gradient();
            day.m_SkyCycleColor = new UnityEngine.Gradient();
            day.m_windPower = new AnimationCurve(new Keyframe(0, 1));
            Set(day, "UpdateInEditor", true);   // set on the scene's day cycle
            day.Components = components;
            // Activation comes last so Awake and OnEnable run with every field in place. The save
            // test below relies on the saved day position being restored here, since it asserts
            // without stepping a frame.
            go.SetActive(true);
            return day;
        }

        [Fact]
        public void SunTurnsAndColoursWithTheDay()
        {
            new GameObject("~ShaderProperties").AddComponent<ShaderProperties>();
            Engine.Frame();
            var sun = new GameObject("Sky").AddComponent<SimpleSun>();
            sun.SunTransform = new GameObject("Sun").transform;
            // Pitch runs from -90 at the start of the day, to 90 at 0.5, to 270 at the end, so at
            // noon the sun's pitch is 90 degrees.
            sun.m_SunPhaseX = new AnimationCurve(new Keyframe(0, -90), new Keyframe(0.5f, 90), new Keyframe(1, 270));
            // A flat zero yaw keeps the sun's heading fixed for the whole day.
            sun.m_SunPhaseY = new AnimationCurve(new Keyframe(0, 0));
            var light = new UnityEngine.Gradient();
            // Black at 0 to white at 1, evaluated at 0.5, gives the mid grey (0.5, 0.5, 0.5) with
            // alpha 1 that is asserted below.
            light.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0) });
            Set(sun, "_lightGradient", light);

            sun.UpdateComponent(0.5f);   // noon: the sun points straight down
            // Shader globals are written by a call separate from the component update, so both are
            // invoked before the globals are read.
            sun.UpdateShaderProperties();

            // Pitched 90 degrees, the sun's forward points down; the expected _LightVector is its
            // reverse, straight up, within 1e-4.
            Assert.True(Vector3.Distance(Vector3.up, Shader.GetGlobalVector("_LightVector")) < 1e-4f);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Shader.GetGlobalColor("_LightColor"));
        }

        [Fact]
        public void RainFollowsTheCamera()
        {
            var cam = new GameObject("Camera").AddComponent<Camera>();
            // MainCamera is the tag that Camera.main looks up.
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(10, 5, 0);
            cam.transform.rotation = Quaternion.Euler(30, 90, 0);   // facing +x, looking down
            var rain = new GameObject("Rain").AddComponent<MoveRain>();
            // LocalOffset is measured along the camera's own axes and WorldOffset in world space;
            // the assertion below traces both.
            rain.LocalOffset = new Vector3(0, 0, 2);
            rain.WorldOffset = new Vector3(0, 10, 0);

            Engine.Frame(3);

            // The forward of Euler(30, 90, 0) is (cos 30, -sin 30, 0) = (0.866, -0.5, 0). Two
            // units of it add (1.732, -1, 0) to (10, 5, 0), giving (11.732, 4, 0), and the world
            // offset lifts that by 10 to (10 + √3, 14, 0).
            Assert.True(Vector3.Distance(new Vector3(10 + Mathf.Sqrt(3), 14, 0), rain.transform.position) < 1e-3f, rain.transform.position.ToString());
            // The rain faces the camera's heading with the downward tilt dropped: plain +x rather
            // than the pitched forward.
            Assert.True(Vector3.Distance(Vector3.right, rain.transform.forward) < 1e-3f);
        }

        [Fact]
        public void WaterTilesFollowThePlayerFromThePool()
        {
            // The tiles come from the pool, so the pool must exist before the water manager wakes.
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            var player = new GameObject("Player");   // at the origin
            var sea = new GameObject("Sea");
            sea.SetActive(false);
            var water = sea.AddComponent<WaterManager>();
            water.FollowTransform = player.transform;
            // Both templates stay inactive. GetComponentsInChildren skips inactive objects by
            // default, so Tiles counts only the live copies placed under the sea.
            water.WaterPrefab = Template("WaterTile");
            water.GroundPrefab = Template("GroundTile");
            water.spawnGroundOffset = new Vector3(0, -5, 0);
            sea.SetActive(true);
            // Sorted by x then z so that the arrays compare in a fixed order.
            Vector3[] Tiles(string name) => sea.GetComponentsInChildren<Transform>().Where(t => t.name == name).Select(t => t.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();

            Engine.Frame(2);
            // A two-by-two grid of 100-unit tiles. With the player at the origin, the expected
            // corners are -100 and 0 on each axis.
            Assert.Equal(new[] { new Vector3(-100, 0, -100), new Vector3(-100, 0, 0), new Vector3(0, 0, -100), new Vector3(0, 0, 0) }, Tiles("WaterTile"));
            // Each ground tile sits at its water tile plus the (0, -5, 0) offset.
            Assert.Equal(Tiles("WaterTile").Select(p => p + water.spawnGroundOffset), Tiles("GroundTile"));

            player.transform.position = new Vector3(460, 0, 40);
            Engine.Frame();
            // The expected grid fits the nearest multiple of 100 and the one below it on each
            // axis. x 460 is nearest 500, so x covers 400 and 500; z 40 is nearest 0, so z stays
            // at -100 and 0.
            Assert.Equal(new[] { new Vector3(400, 0, -100), new Vector3(400, 0, 0), new Vector3(500, 0, -100), new Vector3(500, 0, 0) }, Tiles("WaterTile"));
            // Still four active ground tiles after the move, so tiles left behind are not kept
            // live beside the new ones.
            Assert.Equal(4, Tiles("GroundTile").Length);
        }

        // ---- I: the world's places and the loaders ----

        /// <summary>The bundle folder (the bundle server here), holding the bundles named with the scenes in them.</summary>
        string Bundles(params (string bundle, string scene)[] bundles)
        {
            // The folder lives under DataPath, and each bundle file holds only its scene's name
            // and a newline.
            string folder = Directory.CreateDirectory(Path.Combine(DataPath, "bundle-server")).FullName;
            foreach (var b in bundles)
                File.WriteAllText(Path.Combine(folder, b.bundle), b.scene + "\n");
            // The path is published process-wide through the GAME_BUNDLES_PATH variable.
            Environment.SetEnvironmentVariable("GAME_BUNDLES_PATH", folder);
            return folder;
        }

        public override void Dispose()
        {
            // The variable belongs to the whole process, so it is cleared before the base cleanup
            // to keep it out of the next test.
            Environment.SetEnvironmentVariable("GAME_BUNDLES_PATH", null);
            base.Dispose();
        }

        /// <summary>
        /// For a name that is not loaded, GetSceneByName gives an invalid Scene, whose isLoaded is
        /// false.
        /// </summary>
        static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        /// <summary>
        /// Stands up the loading scene's content: a SceneLoader with a panel and a progress slider,
        /// and a BundlesLoader on the same object, all activated together.
        /// </summary>
        static SceneLoader Loader()
        {
            var go = new GameObject("SceneLoader");
            go.SetActive(false);
            var loader = go.AddComponent<SceneLoader>();
            Set(loader, "Panel", new GameObject("LoadingPanel"));
            loader.loadingProgress = new GameObject("Progress").AddComponent<Slider>();
            go.AddComponent<BundlesLoader>();
            go.SetActive(true);
            return loader;
        }

        /// <summary>
        /// Reads the Panel field back. Unlike Set, this lookup searches only non-public fields.
        /// </summary>
        static GameObject Panel(SceneLoader loader) => (GameObject)loader.GetType().GetField("Panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);

        static PersonInput Player(Vector3 at)
        {
            var go = new GameObject("Player");
            go.SetActive(false);
            go.transform.position = at;
            // The controller starts with the object still inactive, so it wakes at the given
            // position.
            go.AddComponent<CharacterController>().center = Vector3.up;   // the feet at the pivot
            // The camera sits 1.6 units above the feet.
            Child("Eyes", go.transform).AddComponent<Camera>().transform.localPosition = new Vector3(0, 1.6f, 0);
            go.AddComponent<PersonController>();
            var input = go.AddComponent<PersonInput>();
            go.SetActive(true);
            return input;
        }

        /// <summary>
        /// Builds the error dialog with its panel hidden, and returns its Ok button so a test can
        /// agree to the question by invoking onClick.
        /// </summary>
        static Button Dialog()
        {
            var go = new GameObject("ErrorDialog");
            go.SetActive(false);
            var dialog = go.AddComponent<ErrorDialog>();
            Set(dialog, "_titleText", new GameObject("Title").AddComponent<Text>());
            Set(dialog, "_messageText", new GameObject("Message").AddComponent<Text>());
            var panel = Child("DialogPanel", go.transform);
            panel.SetActive(false);   // shown with the question
            Set(dialog, "panel", panel);
            var ok = new GameObject("Ok").AddComponent<Button>();
            Set(dialog, "ActionButton", ok.gameObject);
            Set(dialog, "CloseButton", new GameObject("Cancel").AddComponent<Button>().gameObject);
            go.SetActive(true);
            return ok;
        }

        [Fact]
        public void DayCycleAdvancesWithGameTimeAndIsSavedAndRestored()
        {
            // A TOD_Sky is present so there is a sky whose hour follows the day.
            var sky = new GameObject("Sky").AddComponent<TOD_Sky>();
            var save = Saves();
            var day = Day();
            day.DayCycle.Percents = 0.25f;   // 675 of 2700 s

            Engine.RunFor(10f);
            // Ten seconds on from 675 gives about 685; the range leaves room either side for frame
            // timing.
            Assert.InRange(day.DayCycle.CurrentValue, 684f, 687f);   // about a second of day a second
            // The sky hour is the day fraction times 24. At 685 / 2700 ≈ 0.2537, that is about
            // 6.09 hours, compared to three decimals.
            Assert.Equal(24f * day.DayCycle.Percents, sky.Cycle.Hour, 3);

            save.SaveAll(SaveController.GlobalSaveId);
            // The fraction is read after saving so it can be compared with the restored one.
            float saved = day.DayCycle.Percents;
            Engine.Reset();   // restart
            SaveController.GlobalSaveId = 99;
            // No frame passes between Day() and the check, so the fraction must be restored while
            // Day() activates the new cycle, under the id set just before.
            Assert.Equal(saved, Day().DayCycle.Percents, 4);
        }

        [Fact]
        public void IslandsLoadNearThePlayerAndUnloadBehindHimPlainOrFromABundleHeAgrees()
        {
            using var site = new LoopbackSite();
            // RockIsland can be reached only through the rockisland bundle; PalmIsland is added to
            // the build and loads directly.
            Bundles(("rockisland", "RockIsland"));
            SceneManager.AddToBuild("PalmIsland");
            Loader();
            // The dialog is what asks the player before a bundle is downloaded.
            var ok = Dialog();
            var player = Player(new Vector3(100, 0, 100));   // on PalmIsland: root (0,0,0), 200 x 200
            new GameObject("World").AddComponent<LocationManager_v2>();

            PlayerStats.PlayerStart();
            Assert.False(player._controller.Cc.enabled);   // held until the islands around him are in
            // The asserts after each FramesUntil restate its condition, so a wait that ends
            // without the condition still fails.
            FramesUntil(() => Loaded("PalmIsland") && player._controller.Cc.enabled);
            Assert.True(Loaded("PalmIsland"));
            Assert.False(Loaded("RockIsland"));
            Assert.True(player._controller.Cc.enabled);

            player.transform.position = new Vector3(1450, 0, 100);   // 450 south of RockIsland's centre: root (13,0,5), 300 x 100, in a bundle
            // Waits for both things at once: the download question on screen, and PalmIsland
            // unloaded behind him.
            FramesUntil(() => ErrorDialog.Instance.GetComponentsInChildren<Transform>(true).Any(t => t.name == "DialogPanel" && t.gameObject.activeSelf) && !Loaded("PalmIsland"));
            Assert.False(Loaded("PalmIsland"));   // left behind
            Assert.False(Loaded("RockIsland"));   // not before he agrees to the download
            // Agreeing to the question lets the download of the rockisland bundle go ahead.
            ok.onClick.Invoke();
            FramesUntil(() => Loaded("RockIsland"));
            Assert.True(Loaded("RockIsland"));
            Assert.True(File.Exists(Path.Combine(DataPath, "AssetBundles", "rockisland")));   // cached for the next time

            Environment.SetEnvironmentVariable("GAME_INTERNET_CHECK_URL", "http://127.0.0.1:9/");   // offline, the island comes back from the cache
            // Walking back to PalmIsland unloads RockIsland; returning then loads it again without
            // the network, from the cached file.
            player.transform.position = new Vector3(100, 0, 100);
            FramesUntil(() => !Loaded("RockIsland"));
            player.transform.position = new Vector3(1450, 0, 100);
            FramesUntil(() => Loaded("RockIsland"));
            Assert.True(Loaded("RockIsland"));
        }

        [Fact]
        public void SceneLoaderLoadsTheCompanionScenesOfTheMenuBehindItsPanel()
        {
            Bundles(("gamecore", "GlobalMap"));   // a scene not in the build comes from the core bundle
            // The menu, the loading scene and Weather are in the build, so they load without a
            // bundle.
            SceneManager.AddToBuild("MenuScene", SceneLoader.Name, "Weather");
            SceneLoader loader = null;
            // Runs on every scene load, but builds the loader only when the loading scene arrives.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loadingScene = (scene, mode) =>
            {
                if (scene.name == SceneLoader.Name) loader = Loader();   // what the loading scene holds
            };
            SceneManager.sceneLoaded += loadingScene;
            try
            {
                // Created before the menu loads; after that, the loading scene and the Weather and
                // GlobalMap scenes are expected without any further call.
                new GameObject("References").AddComponent<SceneLoaderReferencies>();
                SceneManager.LoadScene("MenuScene", LoadSceneMode.Additive);

                // The panel must be up while the companion scenes are still loading.
                FramesUntil(() => loader != null && Panel(loader).activeSelf);
                Assert.True(Panel(loader).activeSelf);
                FramesUntil(() => Loaded("Weather") && Loaded("GlobalMap"));
                Assert.True(Loaded("Weather") && Loaded("GlobalMap"));
                // One more frame after both scenes arrive lets the loader hide its panel and empty
                // its queue.
                Engine.Frame();
                Assert.False(Panel(loader).activeSelf);
                Assert.Empty(loader._scenesToLoad);
            }
            finally { SceneManager.sceneLoaded -= loadingScene; }
        }

        /// <summary>
        /// Creates a named object. With a parent, SetParent with worldPositionStays false keeps its
        /// local transform at identity under that parent.
        /// </summary>
        static GameObject Child(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The game scene's save controller, with the cloud uploader and pool its saves use.</summary>
        static SaveController Saves()
        {
            new GameObject("~CloudServicesManager").AddComponent<CloudServicesManager>();
            // The pool is created only when missing, since Map or Tree may already have made one
            // in the same game.
            if (!SmartPool.HasInstance) new GameObject("~SmartPool").AddComponent<SmartPool>();
            return new GameObject("SaveController").AddComponent<SaveController>();
        }

        /// <summary>
        /// Builds the global map with its camera and boat pointer, plus an info panel that copies
        /// an inactive resource-slot template for each resource an island lists.
        /// </summary>
        static GlobalMapController Map()
        {
            if (!SmartPool.HasInstance) new GameObject("~SmartPool").AddComponent<SmartPool>();
            var root = new GameObject("GlobalMap");
            root.SetActive(false);
            var map = root.AddComponent<GlobalMapController>();
            var cam = Child("MapCamera", root.transform);
            cam.transform.rotation = Quaternion.Euler(90, 0, 0);   // looking down on the sea
            map.camera = cam.AddComponent<Camera>();
            map.CameraTransform = cam.transform;
            // The boat pointer is left at the scene root, outside the map object.
            map.PointerTransform = Child("BoatPointer").transform;
            var panel = Child("InfoPanel").AddComponent<InfoPanelUIController>();
            panel.NameText = Child("Name", panel.transform).AddComponent<Text>();
            panel.PvpText = Child("Pvp", panel.transform).AddComponent<Text>();
            panel.resourcesRoot = Child("Resources", panel.transform).transform;
            // The slot template is inactive and carries an icon and a button.
            panel.prefab = Template("ResourceSlot");
            var slot = panel.prefab.AddComponent<SimpleUISlot>();
            slot.SlotImage = Child("Icon", panel.prefab.transform).AddComponent<Image>();
            Set(slot, "_button", panel.prefab.AddComponent<Button>());
            panel._swimPanel = Child("Swim", panel.transform);
            panel._tipPanel = Child("Tip", panel.transform);
            map.infoPanel = panel;
            root.SetActive(true);
            return map;
        }

        /// <summary>
        /// Builds an island whose map pointer has a canvas, an image and a title, and whose map
        /// collider is a separate child.
        /// </summary>
        static IslandInfo Island(string name, Vector3 at)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = at;
            var info = go.AddComponent<IslandInfo>();
            info.pointer = Child("Pointer", go.transform).AddComponent<PointerUIController>();
            info.pointer.canvas = info.pointer.gameObject.AddComponent<Canvas>();
            info.pointer.pointerImage = Child("Image", info.pointer.transform).AddComponent<Image>();
            info.pointer.title = Child("Title", info.pointer.transform).AddComponent<Text>();
            info.collider = Child("MapCollider", go.transform);
            // The map collider goes on layer 28.
            info.collider.layer = 28;
            // The island's position is its corner, so the collider is moved to the centre of the
            // footprint, using the size IslandInfo already holds. The box is as wide and deep as
            // the island and 10 high.
            info.collider.transform.localPosition = info.size / 2f;
            info.collider.AddComponent<BoxCollider>().size = new Vector3(info.size.x, 10, info.size.z);
            go.SetActive(true);
            return info;
        }

        /// <summary>
        /// Builds a boat with a rigidbody, a 2 x 1 x 4 box and a NavMeshAgent that stops within one
        /// unit of its destination.
        /// </summary>
        static BoatController Boat(Vector3 at)
        {
            var go = new GameObject("Boat");
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<Rigidbody>();
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(2, 1, 4);
            var boat = go.AddComponent<BoatController>();
            Set(boat, "_boxCollider", box);
            boat._agent = go.AddComponent<NavMeshAgent>();
            boat._agent.stoppingDistance = 1;
            go.SetActive(true);
            return boat;
        }

        [Fact]
        public void MapShowsATappedIslandAndAVoyageTakesItsTimeAndEnergyToIt()
        {
            var player = Player(new Vector3(0, 1, 0));   // standing on the boat
            // PlayerStats holds the energy the voyage spends.
            var stats = new GameObject("Stats").AddComponent<PlayerStats>();
            var boat = Boat(Vector3.zero);
            new GameObject("BoatManager").AddComponent<BoatManager>();
            var map = Map();
            var mapPanel = new GameObject("MapPanel").AddComponent<GlobalMapUIController>();
            var island = Island("PalmIsland", new Vector3(1050, 0, 600));
            var paths = new GameObject("Paths");
            paths.SetActive(false);
            var time = paths.AddComponent<PathTimeController>();
            // The path pieces are wired by hand: the time controller gets a UI controller whose
            // _timer text is read below, and the visual controller gets a line renderer and a
            // material.
            time._UiController = paths.AddComponent<PathUIController>();
            var timer = Child("Timer", paths.transform).AddComponent<Text>();
            Set(time._UiController, "_timer", timer);
            var line = paths.AddComponent<PathVisualController>();
            Set(line, "_renderer", paths.AddComponent<LineRenderer>());
            Set(line, "_material", new Material(Shader.Find("Standard")));
            var pathManager = paths.AddComponent<PathManager>();
            pathManager._timeContoller = time;
            pathManager._visualContoller = line;
            paths.SetActive(true);
            // Counts openings through the static event. The handler is removed in finally so it
            // does not outlive the test.
            int opened = 0;
            Action onOpen = () => opened++;
            GlobalMapUIController.OnMapOpen += onOpen;
            try
            {
                Engine.Frame(2);   // the map starts hidden; the boat takes its rider
                Assert.False(map.camera.gameObject.activeSelf);
                Assert.Same(boat, BoatManager.Instance.BoatController);

                // Activating the panel turns the map camera on and fires OnMapOpen once.
                mapPanel.SetActive(true);
                Assert.True(map.camera.gameObject.activeSelf);
                Assert.Equal(1, opened);
                Engine.RunFor(2f);   // the map camera glides over the islands
                var centre = new Vector3(Screen.width / 2f, Screen.height / 2f);
                // A press and a release at the screen centre, one frame apart, make the tap the
                // map reads. After its glide, the camera is expected to have Palm Island under
                // that point.
                CnControls.CnInputManager.SetButton("Map Screen Touch", true, centre);
                Engine.Frame();
                CnControls.CnInputManager.SetButton("Map Screen Touch", false, centre);
                Engine.Frame();

                Assert.True(map.infoPanel.gameObject.activeSelf);
                Assert.Equal("Palm Island", map.infoPanel.NameText.text);
                Assert.Equal("Disabled", map.infoPanel.PvpText.text);
                Assert.Equal(2, map.infoPanel.resourcesRoot.childCount);   // wood and berries
                Assert.True(map.infoPanel._swimPanel.activeSelf);   // a boat to sail with
                var reef = Island("Reef", island.transform.position + Vector3.up * 20);   // over it, with no data: no panel
                reef.IslandDatas = new IslandInfo.IslandData[0];
                // The reef's collider lies above Palm Island's, so the cast from the centre meets
                // the reef and, with no data there, the panel is hidden.
                map.CastRange(centre);
                Assert.False(map.infoPanel.gameObject.activeSelf);
                // With the reef inactive, the cast reaches Palm Island again, and the voyage below
                // heads for it.
                reef.gameObject.SetActive(false);
                map.CastRange(centre);

                float energy = stats.Energy.CurrentValue;
                // SwimButton starts the voyage; one frame later the voyage is in the save under
                // PATH_MANAGER.
                map.infoPanel.SwimButton(false);
                Engine.Frame();
                Assert.True(SaveController.HasKey("PATH_MANAGER", SaveController.GlobalSaveId));
                Engine.RunFor(10f);
                // Ten seconds at 50 units a second is about 500 units from the origin.
                Assert.InRange(boat.transform.position.magnitude, 480f, 520f);   // 50 units a second under sail
                // Ten seconds at 1 / 1.2 energy a second is about 8.33.
                Assert.InRange(energy - stats.Energy.CurrentValue, 8f, 9f);      // rowing costs 1/1.2 energy a second
                Assert.StartsWith("00:00:1", timer.text);                        // some 16 s still to go

                // Twenty more seconds finish the voyage: its data is cleared and its save key
                // removed.
                Engine.RunFor(20f);
                Assert.Null(pathManager.Data);
                Assert.False(SaveController.HasKey("PATH_MANAGER", SaveController.GlobalSaveId));
                Assert.InRange(Vector3.Distance(boat.transform.position, island.transform.position + island.size / 2f), 15f, 25f);   // moored off its shore
                Assert.InRange(Vector3.Distance(boat.transform.position, player.transform.position), 0f, 2f);   // with its rider
            }
            finally { GlobalMapUIController.OnMapOpen -= onOpen; }
        }

        /// <summary>The host's Weather scene under GameScene's day cycle: the sky's hour follows the day, and a rolled weather reaches the clouds and fog;
        /// the player walks into the island's lagoon: under its water the fog is in its underwater mode, and swimming up it is not.</summary>
        [Fact]
        public void TheHostsDayCycleDrivesTheWeatherScenesSkyCloudsAndFog()
        {
            Cutscenes.NewGameCutscene.IsDone = true;   // the player spawns at once
            // Loads the host's game scenes, including Weather under the game scene's day cycle.
            Host.GameScenes.Load();
            var weather = UnityEngine.Object.FindObjectOfType<SimpleWeather>();
            weather.PercentsPair = new[] { new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.HeavyRain, 1) };
            weather.CurrentSeconds = weather.RandomizeSeconds;   // rolls on the next frame
            Engine.RunFor(2f);
            // The sky hour is again 24 times the day fraction.
            Assert.Equal(24f * DayCycleManager.Instance.DayCycle.Percents, TOD_Sky.Instance.Cycle.Hour, 3);
            Assert.All(new AbstractWeatherEffect[] { UnityEngine.Object.FindObjectOfType<SimpleClouds>(), UnityEngine.Object.FindObjectOfType<SimpleFog>() },
                e => Assert.Equal(SimpleWeather.WeatherType.HeavyRain, e.WeatherType));

            var fog = UnityEngine.Object.FindObjectOfType<SimpleFog>();
            var player = PersonInput.Instance;
            // With the view turned to yaw -90 and Vertical held at 1, he walks forward into the
            // lagoon.
            player.transform.position = new Vector3(-8, 1, 0);   // on the shore, facing the lagoon
            player._controller._targetManager._targetRotation = new Vector3(0, -90, 0);
            CnControls.CnInputManager.SetAxis("Vertical", 1);
            Engine.RunFor(2f);
            // Two seconds in, he is under water: the fog reports underwater, its receiver object
            // is on, and the sky's own fog mode is None.
            Assert.Equal((true, true, TOD_FogType.None), (fog.IsUnderwater, fog.UnderwaterFogReciver.activeSelf, TOD_Sky.Instance.Fog.Mode));
            player._controller._targetManager._targetRotation.x = -60;   // looking up
            Engine.RunFor(0.5f);
            // The axis is released before reading, so the state is checked with no input held.
            CnControls.CnInputManager.SetAxis("Vertical", 0);
            Assert.Equal((false, TOD_FogType.Color, PersonInput.PersonMoveState.Swim), (fog.IsUnderwater, TOD_Sky.Instance.Fog.Mode, player._moveState));
        }

        /// <summary>The host's boat: boarded, RockIsland tapped on the map and sailed to; the voyage ends there with its rider aboard.</summary>
        [Fact]
        public void TheHostsBoatSailsToRockIslandWithItsRider()
        {
            Cutscenes.NewGameCutscene.IsDone = true;   // the player spawns at once
            Host.GameScenes.Load();
            // Ten frames for the host's scenes to start before the boat is used.
            Engine.Frame(10);
            var boat = UnityEngine.Object.FindObjectOfType<BoatController>();
            // Using the boat puts the player aboard and brings up the map.
            boat.Use();
            Engine.Frame(10);
            var map = GlobalMapController.Instance;
            var rock = map.GetComponentsInChildren<IslandInfo>().Single(x => x.name == "RockIsland");
            // Taps the screen point over the centre of RockIsland's footprint, whose corner is the
            // island's position.
            var tap = map.camera.WorldToScreenPoint(rock.transform.position + rock.size / 2f);
            CnControls.CnInputManager.SetButton("Map Screen Touch", true, tap);
            Engine.Frame();
            CnControls.CnInputManager.SetButton("Map Screen Touch", false, tap);
            Engine.Frame();
            map.infoPanel._swimButton.GetComponent<Button>().onClick.Invoke();   // Sail
            // Forty seconds, enough for the voyage to end.
            Engine.RunFor(40f);
            Assert.Null(PathManager.Instance.Data);   // the voyage ended
            Assert.InRange(boat.transform.position.x, 1300f, 1600f);
            // The player is still parented to the boat when it arrives.
            Assert.Same(boat.transform, PersonInput.Instance.transform.parent);
            Assert.True(PlayerStats.Instance.Health.CurrentValue > 0);
        }

        [Fact]
        public void BoardingTheBoatOpensTheMapAndATapPushesItOff()
        {
            // GlobalMap is in the build, so using the boat loads it through the loader, and the
            // handler below builds its content.
            SceneManager.AddToBuild("GlobalMap");
            Loader();
            Set(new GameObject("Tips").AddComponent<TipsController>(), "_tipText", new GameObject("Tip").AddComponent<Text>());
            new GameObject("Input").AddComponent<UserControl>();
            var player = Player(new Vector3(10, 0, 0));
            var boat = Boat(Vector3.zero);
            new GameObject("BoatManager").AddComponent<BoatManager>();
            var ui = new GameObject("UI");
            ui.SetActive(false);
            var manager = ui.AddComponent<GameUIManager>();
            var mapPanel = Child("MapPanel", ui.transform).AddComponent<GlobalMapUIController>();
            manager.UIControllers = new GALMEZA.Game.UIController[] { mapPanel };
            ui.SetActive(true);
            SceneManager.sceneLoaded += GlobalMapScene;
            // A named local function, so the same delegate can be removed in finally.
            void GlobalMapScene(Scene scene, LoadSceneMode mode) { if (scene.name == "GlobalMap") Map(); }
            try
            {
                Engine.Frame(2);
                Assert.Null(BoatManager.Instance.BoatController);   // nobody aboard

                boat.Use();
                // Using the boat loads the map scene; the wait lasts until the map exists and its
                // camera is on.
                FramesUntil(() => GlobalMapController.Instance && GlobalMapController.Instance.camera.gameObject.activeSelf);
                Assert.True(mapPanel.gameObject.activeSelf);
                Assert.True(GlobalMapController.Instance.camera.gameObject.activeSelf);
                Assert.Same(boat, BoatManager.Instance.BoatController);   // aboard
                Engine.Frame();
                Assert.Same(boat.transform, player.transform.parent);   // riding along

                // The yaw the player faces is the direction the push follows, so it is set and
                // given a frame first.
                player._controller._targetManager._targetRotation = new Vector3(0, 45, 0);   // looking north-east
                Engine.Frame();
                // The touch is held for three seconds to push the boat. It should end within 30
                // degrees of yaw 45.
                CnControls.CnInputManager.SetButton(UserControl.SCREEN_TOUCH, true, Vector3.zero);
                Engine.RunFor(3f);
                CnControls.CnInputManager.SetButton(UserControl.SCREEN_TOUCH, false, Vector3.zero);
                Assert.InRange(Quaternion.Angle(boat.transform.rotation, Quaternion.Euler(0, 45, 0)), 0f, 30f);   // turning the way he pushes
            }
            finally { SceneManager.sceneLoaded -= GlobalMapScene; }
        }

        /// <summary>Starts the game clock from the loopback site's Date header.</summary>
        static void Clock(LoopbackSite site)
        {
            // IsInited is static, so it is cleared first. Otherwise the wait could pass on a value
            // left by an earlier clock.
            TimeManager.IsInited = false;
            new GameObject("TimeManager").AddComponent<TimeManager>();
            FramesUntil(() => TimeManager.IsInited);
            Assert.True(TimeManager.IsInited);
        }

        [Fact]
        public void AWreckEventStartsOnItsTimerAndItsWrecksComeBackAfterARestart()
        {
            using var site = new LoopbackSite();
            // Builds a whole game from scratch and returns the sorted positions of its active
            // wrecks. It runs once, and again after a restart.
            Vector3[] Game()
            {
                Clock(site);
                var save = Saves();
                new GameObject("BoatManager").AddComponent<BoatManager>();
                Map();
                var crate = new GameObject("Crate");   // the wreck prefab
                // The crate sits far below the world, as it serves only as the wreck template.
                crate.transform.position = new Vector3(0, -1000, 0);
                crate.AddComponent<BoxCollider>();
                var go = new GameObject("Wrecks");
                go.SetActive(false);
                var manager = go.AddComponent<WreckManager>();
                manager.AllEvents = new GameTimeEvent[] { go.AddComponent<FirstWreckEvent>(), go.AddComponent<RegularWreckEvent>() };   // both start now, on one site
                manager.Awalible = new[] { 1, 2 }.Select(i =>
                {
                    var g = Child("Generator" + i, go.transform);
                    // The generators stand at (500, 0, 500) and (1000, 0, 500).
                    g.transform.position = new Vector3(500 * i, 0, 500);
                    var gen = g.AddComponent<ShipWreckGenerator>();
                    gen.saveModule = g.AddComponent<InstanceSave>();
                    gen.saveModule.HandlerId = 700 + i;   // baked in the editor
                    gen.info = Island("WreckSite" + i, g.transform.position);
                    // Chance 1 with count 3, so the active site is expected to hold three crates.
                    gen.data = new[] { new WreckData { obj = crate, chance = 1, count = 3 } };
                    gen.radius = 50;
                    gen.spawned = new System.Collections.Generic.List<GameObject>();
                    return gen;
                }).ToArray();
                go.SetActive(true);

                PlayerStats.PlayerStart();
                Engine.Frame(2);
                // Only one generator is expected active, with its wrecks and the map title showing
                // the time left.
                var active = manager.Awalible.Where(g => g.IsActive).ToArray();
                Assert.Single(active);
                Assert.Equal(3, active[0].spawned.Count);
                Assert.True(active[0].info.pointer.title.enabled);   // the time left shows on the map
                save.SaveAll(SaveController.GlobalSaveId);
                // Sorted by x so that the layout can be compared after the restart.
                return active[0].spawned.Select(w => w.transform.position).OrderBy(p => p.x).ToArray();
            }

            var layout = Game();
            Engine.Quit();   // restart within the hour
            Engine.Reset();
            SaveController.GlobalSaveId = 99;
            // The second game must place the wrecks exactly where the first did, read back from
            // the save rather than rolled anew.
            Assert.Equal(layout, Game());
            Engine.RunFor(90);
            // The event's age also counts the time from the first run, so the bound reaches above
            // 90.
            Assert.InRange(UnityEngine.Object.FindObjectOfType<FirstWreckEvent>().TimeEvent.SecondsFromStart(), 90, 120);   // all the seconds since it began

            var gen = UnityEngine.Object.FindObjectsOfType<ShipWreckGenerator>().Single(g => g.IsActive);
            // A wreck is removed outside the generator; the next save must leave only two of the
            // three in its serialised array.
            UnityEngine.Object.DestroyImmediate(gen.spawned[0]);   // a wreck destroyed elsewhere
            UnityEngine.Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);
            // The wrecks are stored under the generator's HandlerId joined with WRECK_KEY.
            Assert.Equal(2, JsonUtility.FromJson<SerialArray>(SaveController.GetKey<string>(gen.saveModule.HandlerId + ShipWreckGenerator.WRECK_KEY, SaveController.GlobalSaveId)).SerialObjects.Length);
        }

        [Fact]
        public void ATreeTakesDamageDropsWoodAndGrowsBackAfterItsTime()
        {
            using var site = new LoopbackSite();
            // Builds the tree, with its clock and pool. It is called again after each reset, so
            // the respawn module reads what was saved.
            EnvironmentObject Tree()
            {
                Clock(site);
                if (!SmartPool.HasInstance) new GameObject("~SmartPool").AddComponent<SmartPool>();
                var go = new GameObject("PalmTree");
                go.SetActive(false);
                go.AddComponent<BoxCollider>();
                var tree = go.AddComponent<EnvironmentObject>();
                var respawn = go.AddComponent<RespawnModule>();
                respawn.HandlerId = 4242;   // baked in the editor
                go.SetActive(true);
                // A frame passes so the respawn module can act on its saved state before the tree
                // is returned.
                Engine.Frame();
                return tree;
            }
            // Sums over every Wood record, since wood may sit in more than one inventory record.
            int Wood() => DataBaseManager.GameDataBase.GetRecords<Game.DataBase.InventoryRecord>(r => r.Name == "Wood").Sum(r => r.Count);

            // The UI chain, from the game UI manager down to the inventory tab's badge, is in
            // place before any wood is added.
            var badge = new GameObject("Badge").AddComponent<GameButtonIndicator>();   // the inventory's badge counts new slots
            Set(badge, "IndicatorBackground", new GameObject("BadgeBackground"));
            Set(badge, "IndicatorField", badge.gameObject.AddComponent<Text>());
            var tab = new GameObject("InventoryTab").AddComponent<InventoryTabUIController>();
            tab.ButtonIndicator = badge;
            var canvas = new GameObject("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            canvas.UIControllers = new GALMEZA.Game.UIController[] { tab };
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new GALMEZA.Game.UIController[] { canvas };
            new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            var tree = Tree();
            var axe = new GameObject("Player").transform;
            // Each hit is 30 damage from the player's transform. The first leaves the tree
            // standing, the second fells it.
            tree.GetDamage(30, -1, axe);
            Assert.Equal(20f, tree.Health.CurrentValue);   // PalmTree: 50 health, wood every 25 damage
            Assert.Equal(2, Wood());
            tree.GetDamage(30, -1, axe);
            Assert.False(tree.IsHitable);
            Assert.False(tree.gameObject.activeSelf);   // felled
            Assert.Equal(4, Wood());

            Engine.Reset();   // back on the island at once: still felled
            SaveController.GlobalSaveId = 99;
            // Rebuilt right after a reset, the tree stays felled, as no time has passed on the
            // site's clock.
            Assert.False(Tree().gameObject.activeSelf);
            Engine.Reset();
            SaveController.GlobalSaveId = 99;
            // Ahead moves the site's clock forward; Clock reads it when the next tree is built.
            site.Ahead = TimeSpan.FromSeconds(61);   // a minute later: grown back
            var grown = Tree();
            Assert.True(grown.gameObject.activeSelf);
            // The regrown tree comes back at its full 50 health.
            Assert.Equal(50f, grown.Health.CurrentValue);
        }

        [Fact]
        public void AmbientSoundCrossfadesToTheZoneThePlayerWalksInto()
        {
            new GameObject("SoundZoneManager").AddComponent<SoundZoneManager>();
            // Places a zone box from a position and scale. The bounds are initialised after both
            // are set.
            void Zone(AmbientSoundState state, Vector3 at, Vector3 size)
            {
                var go = new GameObject(state.ToString());
                go.transform.position = at;
                go.transform.localScale = size;
                var zone = go.AddComponent<SoundZone>();
                zone.state = state;
                zone.InitializeBounds();   // baked in the editor
            }
            // The jungle spans x -100 to 100; the beach spans x 80 to 100, overlapping the
            // jungle's edge.
            Zone(AmbientSoundState.Jungle, Vector3.zero, new Vector3(200, 50, 200));
            Zone(AmbientSoundState.Beach, new Vector3(90, 0, 0), new Vector3(20, 50, 200));
            // Builds a state machine with two audio sources for the crossfade. Each state gets a
            // fading audio event with one clip named after the machine and the state, such as
            // AmbientJungle.
            SoundStateMachine Machine(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                var machine = go.AddComponent<SoundStateMachine>();
                machine.ActiveAudioSource = go.AddComponent<AudioSource>();
                machine.LastAudioSource = Child(name + "2", go.transform).AddComponent<AudioSource>();
                Set(machine, "possibleStates", new[] { AmbientSoundState.Jungle, AmbientSoundState.Beach }.Select(s =>
                {
                    var sound = ScriptableObject.CreateInstance<GALMEZA.Reusable.Scriptable.FadingAudioEvent>();
                    var clip = new AudioClip { name = name + s };
                    sound.Clips = new[] { clip };
                    return new PairStateSound { state = s, AudioEvent = sound };
                }).ToArray());
                go.SetActive(true);
                return machine;
            }
            var go2 = new GameObject("Sound");
            go2.SetActive(false);
            var sounds = go2.AddComponent<GameSoundManager>();
            var ambient = sounds.AmbientStateMachine = Machine("Ambient");
            sounds.AdditiveStateMachine = Machine("Additive");
            go2.SetActive(true);
            // At (0, 0, 10) the player is inside the jungle only.
            var player = Player(new Vector3(0, 0, 10));
            // Finds the one source that is playing loudly; Single fails if none or more than one
            // qualifies.
            AudioSource Playing() => ambient.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying && s.volume > 0.5f);

            Engine.Frame();
            // PlayerUpdate runs the player's checks once, and the five seconds that follow let the
            // fade finish.
            PlayerStats.PlayerUpdate();
            Engine.RunFor(5f);
            Assert.Equal("AmbientJungle", Playing().clip.name);

            // At x 95 he is inside both boxes, and the beach is expected to win.
            player.transform.position = new Vector3(95, 0, 10);   // onto the beach
            PlayerStats.PlayerUpdate();
            Engine.RunFor(5f);
            Assert.Equal("AmbientBeach", Playing().clip.name);   // the jungle faded out on the other source
            Assert.Equal(2, ambient.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying));

            // With no zone at x 500, the last state is kept.
            player.transform.position = new Vector3(500, 0, 10);   // out at sea, in no zone: the beach plays on
            PlayerStats.PlayerUpdate();
            Engine.RunFor(1f);
            Assert.Equal("AmbientBeach", Playing().clip.name);
        }

        [Fact]
        public void NavFollowerWalksAfterItsTarget()
        {
            // A cube 100 x 1 x 100 centred half a unit down, so its top face lies at y 0.
            var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);   // where the navmesh lies
            ground.transform.localScale = new Vector3(100, 1, 100);
            ground.transform.position = Vector3.down / 2;
            var player = new GameObject("Player");
            // The player stands 10 units from the pet at the origin, as 6² + 8² = 100.
            player.transform.position = new Vector3(6, 0, 8);
            var pet = new GameObject("Pet");
            pet.SetActive(false);
            var agent = pet.AddComponent<NavMeshAgent>();
            var follower = pet.AddComponent<SimpleNavMeshController>();
            Set(follower, "_targeTranform", player.transform);
            // Both references are set while the pet is inactive, so the follower wakes with them
            // in place.
            Set(follower, "_agent", agent);
            pet.SetActive(true);

            Engine.RunFor(1f);
            Assert.Equal(player.transform.position, agent.destination);
            // NavMeshAgent's default speed is 3.5, so after a second the pet is expected to be
            // between 3 and 4 units out.
            Assert.InRange(pet.transform.position.magnitude, 3f, 4f);   // 3.5 units a second toward the player
            player.transform.position = new Vector3(-6, 0, 8);
            // One frame after the target moves, the destination has followed it.
            Engine.Frame();
            Assert.Equal(player.transform.position, agent.destination);
        }
    }
}
