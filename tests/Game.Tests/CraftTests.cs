/*
 * Tests that build a small game scene by hand or load the host game, then drive crafting,
 * workbenches, building, destruction, farming, the Christmas tree and fishing through the calls
 * the player's UI makes, checking inventory counts, panel states and what comes back after a
 * restart. Scene wires the database, save controller, UI tree and craft manager. Give and CountOf
 * add to and read the inventory by item id. Restart saves, resets the engine, carries the game
 * clock over, rebuilds Scene and loads, with an optional hook run in between. The frame time, game
 * clock and active farm plot are static, so Dispose puts them back after each test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GALMEZA.Game;
using GALMEZA.Game.Farm.UI;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Patterns;
using Game.DataBase;
using Game.UI;
using GameItems;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Section E: crafting, workbenches, building, farm plots, the Christmas tree and fishing, as the player drives them.</summary>
    public class CraftTests : GameTest
    {
        /// <summary>
        /// Database item ids. Recipe 1 makes a StoneAxe from 2 wood and 1 stone: in the hand-craft
        /// test, 3 wood and 1 stone leave 1 wood and 0 stone.
        /// </summary>
        const int Wood = 19000001, Stone = 19000002, StoneAxe = 13000001, WoodenWall = 15000001, WoodenFoundation = 15000002;

        /// <summary>
        /// The frame time, the clock offset and the active farm are static and outlive the test, so
        /// they are reset before the base class tears the scene down.
        /// </summary>
        public override void Dispose()
        {
            Engine.FrameTime = 1f / 60f;
            TimeManager.setTime = 0;
            FarmInteractable.ActiveFarm = null;                  // the farm panel's static event lets go of the plot
            base.Dispose();
        }

        /// <summary>
        /// Walks up the base types until one declares the field, so private fields inherited from a
        /// base class can be set. A name no type declares ends in a NullReferenceException once
        /// BaseType runs out.
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            var type = target.GetType();
            while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) type = type.BaseType;
            type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>
        /// Made inactive so components added afterwards do not get Awake or OnEnable until their
        /// fields are set and the caller activates the object. A null parent leaves it at the scene
        /// root.
        /// </summary>
        static GameObject Inactive(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Each tab in Scene gets one as its ButtonIndicator, with the background object and text
        /// field it reads already filled.
        /// </summary>
        static GameButtonIndicator Badge()
        {
            var badge = new GameObject("Badge").AddComponent<GameButtonIndicator>();
            Set(badge, "IndicatorBackground", new GameObject("BadgeBackground"));
            Set(badge, "IndicatorField", badge.gameObject.AddComponent<Text>());
            return badge;
        }

        /// <summary>
        /// The record's Name comes from the database's id lookup, so the added item is named as the
        /// game names it.
        /// </summary>
        static InventoryRecord Give(int id, int count) =>
            Singleton<DataBaseManager>.Instance.AddInventoryRecordNoLimit(new InventoryRecord(id, count) { Name = DataBaseManager.IdToName(id) });

        static int CountOf(int id)
        {
            var record = DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id);
            // A missing record counts as 0, so a resource spent to the last unit still compares
            // equal to 0, as in the (0, 0) checks.
            return record == null ? 0 : record.Count;
        }

        /// <summary>The game scene's parts for these jobs: database, save controller, UI root (player canvas with the
        /// inventory tab holding the farm panel and the craft tab holding the recipe list and craft panel), tips, pool, craft manager.</summary>
        static SaveController Scene()
        {
            // Order matters: services first, then the UI tree built inactive and wired, then the
            // craft panel and craft manager turned on once their references are set, and a last
            // frame so Start runs before the test acts.
            var db = new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            new GameObject("~CloudServicesManager").AddComponent<CloudServicesManager>();
            new GameObject("PlayerLevelManager").AddComponent<PlayerLevelManager>();
            new GameObject("MatrixManager").AddComponent<MatrixManager>();
            Set(new GameObject("Tips").AddComponent<TipsController>(), "_tipText", new GameObject("TipText").AddComponent<Text>());

            // The canvas and tabs stay inactive. The UI manager turns on the tab the test asks
            // for, as OpenCraftTab does.
            var canvas = Inactive("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            var inventory = Inactive("InventoryTab", canvas.transform).AddComponent<InventoryTabUIController>();
            inventory.ButtonIndicator = Badge();
            inventory.UIControllers = new UIController[] { Inactive("Farm", inventory.transform).AddComponent<FarmUIController>() };
            var craftTab = Inactive("CraftTab", canvas.transform).AddComponent<CraftTabUIController>();
            craftTab.ButtonIndicator = Badge();
            canvas.UIControllers = new UIController[] { inventory, craftTab };
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new UIController[] { canvas };

            // The panel is set active under an inactive tab: it is active itself but not in the
            // hierarchy until the craft tab opens.
            var panelGo = Inactive("CraftPanel", craftTab.transform);
            var panel = panelGo.AddComponent<CraftPanelUIController>();
            panel.craftProgressController = panelGo.AddComponent<CraftProgressUIController>();
            panel.craftCheckController = panelGo.AddComponent<Game.UI.Craft.CraftCheckUIController>();
            panelGo.SetActive(true);
            // The manager wakes only after PanelUiController and RecepiesUiController are set, so
            // it finds both when it starts.
            var managerGo = Inactive("CraftManager");
            var manager = managerGo.AddComponent<CraftManager>();
            manager.PanelUiController = panel;
            manager.RecepiesUiController = new GameObject("Recipes").AddComponent<CraftRecepiesUIController>();
            managerGo.SetActive(true);
            var save = new GameObject("SaveController").AddComponent<SaveController>();
            save.isDestroyOnSave = false;   // as GameScene sets it
            Engine.Frame();
            return save;
        }

        /// <summary>
        /// Both are looked up on each use because Restart builds a new scene, and a cached
        /// reference would point at the old, destroyed objects.
        /// </summary>
        static CraftPanelUIController Panel => Object.FindObjectOfType<CraftPanelUIController>();
        static CraftRecepiesUIController Recipes => Object.FindObjectOfType<CraftRecepiesUIController>();

        static void OpenCraftTab() =>
            GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<CraftTabUIController>();

        /// <summary>
        /// Single throws if the recipe is not in the list now shown, or is in it twice, so choosing
        /// a recipe that is not offered fails the test at once.
        /// </summary>
        static void Choose(int recipeId) => Recipes.Select(Recipes.Recipes.Single(r => r[0].RecepieId == recipeId));

        /// <summary>Saves as the autosave does and starts the game again on the same device; the clock runs on.</summary>
        static SaveController Restart(SaveController save, System.Action beforeLoad = null)
        {
            // The clock value keeps the gap between setTime and the unscaled time across the
            // reset, so a craft's end time on the game clock stays as far ahead as before.
            save.SaveAll(SaveController.GlobalSaveId);
            float clock = TimeManager.setTime - Time.unscaledTime;
            Engine.Quit();
            Engine.Reset();
            TimeManager.setTime = clock;
            // The cached game data is dropped so the new scene's database reads what SaveAll
            // wrote, not what the old scene held in memory.
            DataBaseManager.DropGamaDataCache();
            SaveController.GlobalSaveId = 99;
            save = Scene();
            // Runs after the new scene exists but before LoadAll, so objects the load must find,
            // such as a workbench or the construction prefabs, are already there.
            beforeLoad?.Invoke();
            save.LoadAll();
            return save;
        }

        [Fact]
        public void HandCraftTakesResourcesWaitsOnTheGameClockAndSurvivesARestart()
        {
            var save = Scene();
            Give(Wood, 3);
            OpenCraftTab();
            Assert.Equal(new[] { 1, 2 }, Recipes.Recipes.Select(r => r[0].RecepieId));   // hand recipes only

            Choose(1);
            Assert.Equal(CraftPanelUIController.CraftStates.Recipie, Panel.State);
            Panel.Craft();                                       // no stone: refused
            Assert.Equal(3, CountOf(Wood));
            Give(Stone, 1);
            Panel.Craft();
            Assert.Equal((1, 0), (CountOf(Wood), CountOf(Stone)));
            // After 10 s the progress lies between 0.3 and 0.4, which fits a 30 s craft: 10 / 30
            // is about 0.33.
            Engine.RunFor(10);
            Assert.Equal(CraftPanelUIController.CraftStates.Progress, Panel.State);
            Assert.InRange(Panel.craftProgressController.Progress, 0.3f, 0.4f);

            Restart(save);
            OpenCraftTab();
            Engine.Frame();
            Assert.Equal(CraftPanelUIController.CraftStates.Progress, Panel.State);
            // 10 s ran before the restart, and 21 more pass the 30 s the craft takes, so the panel
            // offers Take.
            Engine.RunFor(21);
            Assert.Equal(CraftPanelUIController.CraftStates.Take, Panel.State);
            Panel.Take();
            Assert.Equal(1, CountOf(StoneAxe));
            Assert.Equal(CraftPanelUIController.CraftStates.Recipie, Panel.State);
            // Once the result is taken, the saved craft is gone, so a later restart brings no
            // craft back.
            Assert.False(SaveController.HasKey(CraftManager.SAVE_DATA_KEY, SaveController.GlobalSaveId));
        }

        [Fact]
        public void CancelRefundsAndSpeedUpSpendsSoftForTheTimeLeft()
        {
            Scene();
            Give(Wood, 4);
            Give(Stone, 2);
            OpenCraftTab();
            Choose(1);
            Panel.Craft();
            Engine.Frame();
            Singleton<CraftManager>.Instance.ChangeMultiplier(1);   // x2 once the x1 craft runs: the refund is the craft's own
            Panel.Cancel();
            Singleton<CraftManager>.Instance.ChangeMultiplier(-1);
            Assert.Equal((4, 2), (CountOf(Wood), CountOf(Stone)));
            Assert.Equal(CraftPanelUIController.CraftStates.Recipie, Panel.State);

            // A new x1 craft. After 10 s, 20 of its 30 s are left, which Accelerate prices below.
            Panel.Craft();
            Engine.RunFor(10);
            Panel.Accelerate();                                  // no SOFT: refused
            Engine.Frame();
            Assert.Equal(CraftPanelUIController.CraftStates.Progress, Panel.State);
            Wallet.AddCurrency("SOFT", 25);
            Panel.Accelerate();                                  // 20 s left cost 20 SOFT
            Engine.Frame();
            Assert.InRange(Wallet.GetCurrency("SOFT"), 5, 6);  // 20 s left (whole seconds), not all 25
            Assert.Equal(CraftPanelUIController.CraftStates.Take, Panel.State);
        }

        /// <summary>
        /// The bench is built inactive so its states and save handle are set before it wakes. Every
        /// call gives the same HandlerId, which lets the bench rebuilt in Restart match the craft
        /// saved for it.
        /// </summary>
        static GameWorkbench WorkTable()
        {
            var go = Inactive("WorkTable");
            var bench = go.AddComponent<GameWorkbench>();
            bench.WbStates = new[] { new WorkbenchState(1, GameItems.Workbench.WorkTable) };
            bench.InstanceSave.HandlerId = 4242;
            go.SetActive(true);
            return bench;
        }

        [Fact]
        public void WorkbenchOpensTheCraftTabForItsTypeAndKeepsItsCraft()
        {
            var save = Scene();
            // 10 wood: recipe 3 at x2 takes 8 of them, and the hand recipe the 2 left.
            Give(Wood, 10);
            OpenCraftTab();
            Choose(1);
            // Using the bench switches the craft tab to the bench's recipes, replacing the hand
            // list chosen just before.
            WorkTable().Use();
            Assert.True(Object.FindObjectOfType<CraftTabUIController>().gameObject.activeInHierarchy);
            Assert.Equal(new[] { 3, 4, 5 }, Recipes.Recipes.Select(r => r[0].RecepieId));

            Choose(5);                                           // level 3 recipe at level 1: refused
            Panel.Craft();
            Assert.Equal(10, CountOf(Wood));
            Choose(3);
            Singleton<CraftManager>.Instance.ChangeMultiplier(1);   // x2
            Panel.Craft();
            // 10 - 8 = 2, so recipe 3 takes 4 wood per item.
            Assert.Equal(2, CountOf(Wood));
            GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<InventoryTabUIController>();
            OpenCraftTab();                                      // the bag's craft tab, away from the bench
            Assert.Equal(new[] { 1, 2 }, Recipes.Recipes.Select(r => r[0].RecepieId));
            Singleton<CraftManager>.Instance.ChangeMultiplier(-1);
            Give(Stone, 1);
            Choose(1);
            Panel.Craft();                                       // a hand craft beside the bench's
            Assert.Equal((0, 0), (CountOf(Wood), CountOf(Stone)));

            Text results = null;
            // The bench is rebuilt with its old handle before the load, and a results Text is put
            // on the panel so the test can read what the bench's running craft will give.
            Restart(save, () => { WorkTable(); Set(Object.FindObjectOfType<CraftManager>().PanelUiController, "_resultsText", results = new GameObject("Results").AddComponent<Text>()); });
            Object.FindObjectOfType<GameWorkbench>().Use();
            Engine.Frame();
            // x2 of recipe 3 reads as two walls, and the bench's craft is still running after the
            // restart.
            Assert.Equal((CraftPanelUIController.CraftStates.Progress, "WoodenWall x2"), (Panel.State, results.text));
            Engine.RunFor(121);
            Panel.Take();
            Assert.Equal(2, CountOf(WoodenWall));
        }

        /// <summary>Construction prefabs as the editor makes them: a foundation with a wall dot one cell aside and up, and a wall.</summary>
        static void Constructions()
        {
            // Components go onto the loaded prefab asset itself, so every piece built from it
            // later carries them. Empty lists stand in for what the editor would fill.
            T Piece<T>(string path, BuildType type) where T : BuildObject
            {
                var piece = Resources.Load<GameObject>("BuildPrimitives/" + path).AddComponent<T>();
                piece.BuildType = type;
                Set(piece, "_colliders", new List<Collider>());
                Set(piece, "_activateBehaviours", new MonoBehaviour[0]);
                piece.combineDeactivate = new Extensions.GameObjectVector3Pair[0];
                return piece;
            }
            var carcass = ScriptableObject.CreateInstance<CarcassData>();
            // One dot: a wall may sit one cell aside and one up, at matrix cell (1, 1, 0) and 2 m
            // aside and 2 m up in the world.
            carcass.Dots = new[] { new CarcassDot { BuildType = BuildType.Wall, MatrixLocalDelta = new Vector3(1, 1, 0), WorldLocalDelta = new Vector3(2, 2, 0), WorldLocalRotation = Quaternion.identity } };
            var foundation = Piece<BuildData>("Wooden/WoodenFoundation", BuildType.Foundation);
            foundation.CarcassAsset = carcass;
            // The foundation shows this object at its dots while a wall is held.
            foundation.VisualDotPrefab = new GameObject("Dot");
            Piece<BuildObject>("Wooden/WoodenWall", BuildType.Wall);
        }

        /// <summary>
        /// Places a piece as the player does. A context menu offers the bag record's actions, and
        /// its first slot starts building. The build controller stands PlaceDistance behind the aim
        /// point along -z, one frame lets the held piece follow the aim, then AcceptPlaceItem fixes
        /// it.
        /// </summary>
        static BuildObject Build(int id, Vector3 aim)
        {
            var root = new GameObject("ActionRoot").transform;
            var button = Inactive("Action").AddComponent<SimpleUISlot>();
            button.SlotImage = button.gameObject.AddComponent<Image>();
            Set(button, "_button", button.gameObject.AddComponent<Button>());
            var menu = Inactive("ContextMenu").AddComponent<ContextMenuUIController>();
            Set(menu, "_buttonPrefab", button.gameObject); Set(menu, "_root", root); Set(menu, "_disableComponents", new Behaviour[0]);
            menu.gameObject.SetActive(true);

            var builder = Singleton<BuildController>.Instance;
            // The controller faces +z, so this puts the aim exactly PlaceDistance in front of it.
            builder.transform.position = aim - Vector3.forward * builder.PlaceDistance;
            menu.SpawnActionSlots(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id), root);
            root.GetComponentInChildren<SimpleUISlot>().Click();          // "Build"
            // Read before accepting, because accepting clears ActiveBuildObject.
            var piece = builder.ActiveBuildObject;
            Engine.Frame();
            builder.AcceptPlaceItem();
            // Each call builds its own menu, so it is removed and the next call does not find two.
            Object.Destroy(menu.gameObject);
            return piece;
        }

        [Fact]
        public void PlacedConstructionsJoinTheBuildingMatrixAndComeBackAfterARestart()
        {
            var save = Scene();
            Constructions();
            Give(WoodenFoundation, 1);
            Give(WoodenWall, 2);
            var foundation = Build(WoodenFoundation, new Vector3(10, 0, 10));
            // The foundation at (10, 0, 10) puts its wall dot at (12, 2, 10). The wall, aimed half
            // a metre off at z 10.5, snaps to it.
            var wall = Build(WoodenWall, new Vector3(12, 2, 10.5f));   // snaps to the foundation's wall dot
            Assert.Null(Singleton<BuildController>.Instance.ActiveBuildObject);
            // One foundation and one of the two walls are used.
            Assert.Equal((0, 1), (CountOf(WoodenFoundation), CountOf(WoodenWall)));
            Assert.Equal(new Vector3(12, 2, 10), wall.transform.position);
            var matrix = MatrixManager.Instance.FindMatrixById(foundation.MatrixId);
            Assert.Same(wall, matrix.Elements.GetElement(new Vector3(1, 1, 0)));

            save.SaveAll(SaveController.GlobalSaveId);             // the autosave leaves the buildings standing
            Assert.True(wall.gameObject.activeInHierarchy);
            // Constructions runs again before the load, because the reset scene needs the prefabs
            // set up once more for the saved pieces to come back as BuildObjects.
            Restart(save, Constructions);
            // Sorted by height, the foundation at y 0 comes before the wall at y 2.
            var pieces = Object.FindObjectsOfType<BuildObject>().OrderBy(x => x.transform.position.y).ToArray();
            Assert.Equal(new[] { BuildType.Foundation, BuildType.Wall }, pieces.Select(x => x.BuildType));
            Assert.Equal(new Vector3(12, 2, 10), pieces[1].transform.position);
            Assert.Same(pieces[1], MatrixManager.Instance.FindMatrixById(pieces[0].MatrixId).Elements.GetElement(new Vector3(1, 1, 0)));
        }

        [Fact]
        public void WallFallsWhenTheFoundationUnderItIsDestroyed()
        {
            Scene();
            Constructions();
            Give(WoodenFoundation, 1);
            Give(WoodenWall, 1);
            var foundation = Build(WoodenFoundation, Vector3.zero);
            // (2, 2, 0) is the wall dot of a foundation at the origin.
            var wall = Build(WoodenWall, new Vector3(2, 2, 0));
            var matrix = MatrixManager.Instance.FindMatrixById(foundation.MatrixId);

            // Removing the foundation with its dependents takes the wall on its dot out of the
            // matrix too, and the wall drops from y 2 to -2.
            MatrixManager.Instance.DeleteElementWithDependencies(foundation);
            Assert.Empty(matrix.Elements.FindPositions<BuildObject>(wall));
            Assert.Equal(-2f, wall.transform.position.y);
        }

        /// <summary>Building on the host: a foundation, then a wall, each built from its bag slot's context menu and placed with the build
        /// panel's Accept; the wall snaps onto the foundation's wall dot (the foundation marks the dot while the wall is held).</summary>
        [Fact]
        public void OnTheHostAWallSnapsOntoAPlacedFoundation()
        {
            HostContinuedGame();
            BuildObject Place(int id)
            {
                Give(id, 1);
                // The bag opens, its slot for the id opens the context menu, the menu's first
                // button starts the build, and the build panel's Accept places the piece, all by
                // button clicks.
                GameUIManager.Instance.SetActiveController(ControllerNames.Inventory);
                Object.FindObjectOfType<InventoryUIController>().GetSlot(s => ((InventoryRecord)s.OnClickData).Id == id).GetComponent<Button>().onClick.Invoke();
                Object.FindObjectOfType<ContextMenuUIController>().GetComponentInChildren<SimpleUISlot>().GetComponent<Button>().onClick.Invoke();   // "Build"
                var piece = Singleton<BuildController>.Instance.ActiveBuildObject;
                // One frame lets the held piece follow the aim and snap before Accept.
                Engine.Frame();
                Object.FindObjectOfType<BuildingUIController>().transform.Find("Accept").GetComponent<Button>().onClick.Invoke();
                return piece;
            }
            var foundation = Place(WoodenFoundation);
            var wall = Place(WoodenWall);
            Assert.Same(wall, MatrixManager.Instance.FindMatrixById(foundation.MatrixId).Elements.GetElement(new Vector3(1, 1, 0)));
        }

        [Fact]
        public void PlacedPiecesAndARockBreakUnderBlowsAndTheRockDropsStone()
        {
            Scene();
            Constructions();
            foreach (var path in new[] { "Wooden/WoodenFoundation", "Wooden/WoodenWall" })
                Resources.Load<GameObject>("BuildPrimitives/" + path).AddComponent<EnvironmentObject>();   // as the prefabs hold it
            Give(WoodenFoundation, 1);
            Give(WoodenWall, 1);
            var pieces = new[] { Build(WoodenFoundation, Vector3.zero), Build(WoodenWall, new Vector3(2, 2, 0)) }.Select(p => p.GetComponent<EnvironmentObject>());
            var rock = new GameObject("Rock");
            rock.AddComponent<BoxCollider>();
            // A rock with a plain collider is the third target, beside the two built pieces.
            var targets = pieces.Append(rock.AddComponent<EnvironmentObject>()).ToArray();
            // One frame so the new rock's component starts before it is hit.
            Engine.Frame();
            var player = new GameObject("Player").transform;
            // Blows go on until the target stops being hitable, with 100 as a cap.
            foreach (var target in targets)
                for (int i = 0; i < 100 && target.IsHitable; i++) target.GetDamage(10, 1, player);   // stone axe blows
            Assert.All(targets, eo => Assert.False(eo.gameObject.activeSelf));
            Assert.Equal(6, CountOf(Stone));   // 2 a 50 damage
        }

        /// <summary>The island's farm plot on the host: Use opens the farm panel with the bag's seeds, and the panel's slot plants one;
        /// the HUD's bag then shows the grid again; an hour on the clock later the plot gives its crop.</summary>
        [Fact]
        public void FarmPlotGrowsASeedInAnHourThenGivesItsCrop()
        {
            var farm = HostContinuedGame().GetRootGameObjects()[0].GetComponentInChildren<FarmInteractable>();
            // Two seeds, of which the panel should list only the seed.
            Give(16000002, 2);
            Give(16000001, 1);                                   // meat is no seed
            farm.Use();
            var panel = Object.FindObjectOfType<FarmUIController>();
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.Equal(new[] { 16000002 }, panel.Items.Select(x => x.Id));

            farm.Use();                                          // opened again: one plant only
            panel.transform.Find("FarmSlot").GetComponent<Button>().onClick.Invoke();
            // Planting takes one of the two seeds.
            Assert.Equal(1, CountOf(16000002));
            Assert.True(farm.IsGrowing);
            // The HUD's bag button hides the farm panel and shows the bag's grid.
            GameUIManager.Instance.transform.Find("GameCanvas/Hud/Bag").GetComponent<Button>().onClick.Invoke();
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(GameUIManager.Instance.GetControllerRecursive<InventoryUIController>().gameObject.activeInHierarchy);
            // Lowering setTime moves the game clock forward. 3540 s is 59 minutes, short of the
            // hour, so nothing is ready yet. 120 s more makes 61 minutes.
            TimeManager.setTime -= 3540;
            // Called directly so the plot checks the moved clock without running frames.
            PlayerStats.PlayerUpdate();
            Assert.False(farm.DropBase.IsPickupAble);
            TimeManager.setTime -= 120;
            PlayerStats.PlayerUpdate();
            Assert.True(farm.DropBase.IsPickupAble);
            farm.DropBase.Use();
            Assert.Equal(2, CountOf(14000004));                  // carrots
            // Entering its state again resets the plot, so it no longer grows.
            farm.OnStateEnter();
            Assert.False(farm.IsGrowing);
        }

        /// <summary>The island's Christmas tree on the host, used with the HUD's Use button: 24 hours on the clock later, with the bag full,
        /// the same button before its gift beside it puts the gift in a sack there, and once the bag has room takes the sack into it.</summary>
        [Fact]
        public void ChristmasTreeGivesItsLootAfter24Hours()
        {
            var tree = HostContinuedGame().GetRootGameObjects()[0].GetComponentInChildren<XMassInteractable>();
            var player = GALMEZA.Game.Person.PersonInput.Instance.transform;
            // 1.2 m south of the tree, on the player's own height, so the Use button acts on it.
            player.position = new Vector3(tree.transform.position.x, player.position.y, tree.transform.position.z - 1.2f);   // before it, facing it
            var use = Object.FindObjectOfType<Game.UI.PlayerControllsUIController>().UseButton.GetComponent<Button>();
            Engine.Frame(2);
            use.onClick.Invoke();
            Engine.RunFor(1);
            Assert.True(tree.IsGrowing);
            // 23 hours, short of the 24 the tree needs.
            TimeManager.setTime -= 23 * 3600;
            Engine.Frame(2);
            Assert.False(tree.DropBase.IsPickupAble);
            // 4200 s more brings the total to 23 h 70 min, past 24 hours.
            TimeManager.setTime -= 4200;
            // Sixty single records under distinct ids fill the bag, so the gift cannot go into it.
            DataBaseManager.Instance.AddInventoryRecords(Enumerable.Range(1, 60).Select(i => new InventoryRecord(19000100 + i, 1)).ToList());   // the bag full
            Engine.Frame(2);
            use.onClick.Invoke();
            Engine.RunFor(2);
            var sack = Object.FindObjectsOfType<DropBase>().Single(d => d.name.StartsWith("Sack"));
            // With no room in the bag, the gift is left as a sack at the tree's drop icon.
            Assert.Equal(tree.DropBase.IconPosition, sack.transform.position);
            // Removing one of the filler records frees one slot for the sack.
            DataBaseManager.Instance.RemoveInventoryRecord(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == 19000101));
            GALMEZA.Game.Person.PersonInput.Instance._controller._targetManager.LookAt(sack.transform.position, 1);   // the player looks at it
            Engine.Frame(2);
            use.onClick.Invoke();
            Engine.RunFor(2);
            Assert.False(sack.gameObject.activeSelf);
            Assert.Equal(1, CountOf(17000001));
            Assert.False(tree.IsGrowing);
        }

        /// <summary>A growing farm plot and Christmas tree whose save handle is on their object but not set on them come back growing, with their countdowns.</summary>
        [Fact]
        public void AGrowingPlotAndTreeComeBackWithTheSaveHandleOfTheirObject()
        {
            Scene();
            var countdown = new GameObject("WorldTimeCanvas").AddComponent<SimpleWorldCanvas>().gameObject;
            // Writes the grow end time under the key and the handle id, as a save would, hours
            // ahead of now. The handle sits only on the object's InstanceSave, not on the
            // component.
            GameObject Grower(string key, int handler, int hours)
            {
                var go = Inactive(key);
                go.AddComponent<InstanceSave>().HandlerId = handler;
                SaveController.WriteKey(key + handler, TimeManager.CurrentDateTime.AddHours(hours).ToString(), SaveController.GlobalSaveId);
                return go;
            }
            var plot = Grower(FarmInteractable.FARM_KEY, 71, 1);
            var farm = plot.AddComponent<FarmInteractable>();
            farm.worldTimeCanvas = countdown;
            // The plot's state machine switches between the plot and its drop.
            plot.AddComponent<GALMEZA.Game.Interact.InteractableStateMachine>().allInteractable = new GALMEZA.Game.Interact.InteractableBase[] { farm, farm.DropBase };
            var tree = Grower(XMassInteractable.XMAS_KEY, 72, 24);
            var xmas = tree.AddComponent<XMassInteractable>();
            xmas.worldTimeCanvas = countdown;
            xmas.MaterialLerp = new Material((Shader)null);
            plot.SetActive(true);
            tree.SetActive(true);
            Engine.Frame();
            PlayerStats.PlayerUpdate();
            // Each shows a countdown canvas as its child, so both read their end time through the
            // object's handle and came back growing.
            Assert.All(new[] { plot, tree }, go => Assert.NotNull(go.GetComponentInChildren<SimpleWorldCanvas>()));
        }

        [Fact]
        public void CastIntoWaterStartsFishingAndPullsLandTheCatch()
        {
            Scene();
            var water = new GameObject("Water");
            // The rod checks this tag and the DropBase on the hit object to tell water from other
            // ground.
            water.tag = "Water";
            water.AddComponent<BoxCollider>();
            var drop = water.AddComponent<DropBase>();
            drop.InitOnStart = true;
            var player = new GameObject("Player").AddComponent<PlayerAttack>();
            var rod = player.gameObject.AddComponent<FishingAttack>();
            player.GameAttackWeapon = rod;
            Engine.Frame();

            rod.ProcessThrow(water.transform);                   // the cork fell in the water
            Assert.Same(drop, rod.WaterFound);
            var fishing = Singleton<Game.Fishing.FishingSystem>.Instance;
            var pull = Inactive("FishingPull").AddComponent<Game.Fishing.FishingPullUIController>();
            var rotate = new GameObject("Rotate").AddComponent<RectTransform>();
            // The limits give x between 10 and 20 and y between 30 and 40 for the pull image, as
            // checked after the bite.
            Set(Set(Set(pull, "rotateImage", rotate), "tip", new GameObject("Tip")), "randomLimitsVector2", new Vector4(10, 20, 30, 40));
            Set(fishing, "_pullUI", pull);
            fishing.StartFishing();
            Assert.True(fishing.IsActive);
            // Just short of the earliest bite time, so no fish has bitten yet.
            Engine.RunFor(fishing.BiteTimeMin - 0.1f);
            Assert.False(fishing.IsBiting);
            while (!fishing.IsBiting) Engine.Frame();            // a bite
            Assert.InRange(rotate.anchoredPosition.x, 10f, 20f);   // the pull's image at a random place within its limits
            Assert.InRange(rotate.anchoredPosition.y, 30f, 40f);
            // Three pulls land the fish and end fishing.
            for (int i = 0; i < 3; i++) fishing.PullBtn();
            Engine.Frame();
            Assert.False(fishing.IsActive);
            Assert.Equal(1, CountOf(14000003));                  // a fish
            Assert.Equal(1 + 5, SingletonMonoBehaviour<PlayerLevelManager>.Instance.Experience);   // the drop and the catch
        }
    }
}
