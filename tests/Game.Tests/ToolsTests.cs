/*
 * Drives the debug panel, the frame counter and the editor tools on top of the GameTest harness.
 * Each test builds GameObjects, presses buttons or runs context-menu items, then checks scene,
 * screen, file, log and database state. Menu finds context-menu items by reflection, and Log
 * appends every message to _log once it is subscribed to Application.logMessageReceived, so a test
 * must subscribe before the action whose output it checks. Dispose puts back the global settings
 * the tests change before the base cleanup runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GALMEZA.Game.Person;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section K: the debug panel, the frame counter and the editor tools, pressed as a tester or the editor would.</summary>
    public class ToolsTests : GameTest
    {
        /// <summary>
        /// The GameObject is named on purpose: several tools under test read or rewrite the
        /// object's name.
        /// </summary>
        static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        /// <summary>Runs a [ContextMenu] item as the editor does.</summary>
        static void Menu(Component target, string item)
        {
            // Walks from the runtime type up through its base types, and DeclaredOnly lists each
            // level's methods once. The first method whose ContextMenu text equals item is invoked
            // with no arguments, so a derived type's item wins over a base item with the same
            // text. If nothing matches, a MissingMethodException naming the item is thrown.
            for (var t = target.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.GetCustomAttribute<ContextMenu>()?.menuItem == item) { m.Invoke(target, null); return; }
            throw new MissingMethodException(item);
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so the captured log starts empty every time;
        /// each message is followed by a newline.
        /// </summary>
        string _log = "";
        void Log(string text, string stack, LogType type) => _log += text + "\n";

        /// <summary>
        /// Resets static engine state shared across tests: the connection state, auto resolution,
        /// screen size and shader LOD cap.
        /// </summary>
        public override void Dispose()
        {
            Application.logMessageReceived -= Log;
            GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
            ResolutionManager.IsAutoEnabled = false;
            // 1280x720 is the baseline size the auto-resolution test scales from.
            Screen.SetResolution(1280, 720, true);
            // int.MaxValue removes the LOD cap that SetShaderLod lowers.
            Shader.globalMaximumLOD = int.MaxValue;
            base.Dispose();
        }

        [Fact]
        public void AdminPanelButtonsReachTheirServices()
        {
            // SetFly is checked through PersonInput.Instance._controller, so the player needs both
            // components.
            var player = new GameObject("Player");
            player.AddComponent<PersonController>();
            player.AddComponent<PersonInput>();
            var day = Add<DayCycleManager>("Day");
            Add<GoogleServicesManager>("GoogleServices");
            var resolution = Add<ResolutionManager>("Resolution");
            var panel = Add<AdminPanelUIContoller>("AdminPanel");
            // One frame lets the components start, and the panel is expected to hide itself then.
            Engine.Frame();
            Assert.False(panel.gameObject.activeSelf);   // starts closed

            var fly = Add<Toggle>("Fly");
            fly.isOn = true;
            panel.SetFly(fly);
            Assert.True(PersonInput.Instance._controller.flying.Enabled);
            var slider = Add<Slider>("Slider");
            slider.maxValue = 1;
            slider.value = 0.5f;
            // A slider at 0.5 of a maximum of 1 maps to a day-cycle Percents of 0.5, compared to
            // three decimal places.
            panel.SetTime(slider);
            Assert.Equal(0.5f, day.DayCycle.Percents, 3);
            slider.maxValue = 10;
            slider.value = 2.7f;
            // The assertion expects 2 from a value of 2.7, so the fraction is dropped rather than
            // rounded up.
            panel.SetShaderLod(slider);
            Assert.Equal(2, Shader.globalMaximumLOD);
            slider.maxValue = 2000;
            slider.value = 960;
            // A width of 960 gives a height of 540, which keeps 16:9 (960 * 9 / 16 = 540).
            panel.SetResolution(slider);
            Assert.Equal((960, 540), (Screen.width, Screen.height));

            GooglePlayManager.Instance.DeviceAccounts.Add("tester@example.com");
            // Subscribed only here, so the checks below see only messages logged from this point
            // on.
            Application.logMessageReceived += Log;
            panel.LoadAvalible();
            Assert.Contains("tester@example.com", _log);
            panel.ConnectShop();
            // With no billing service in the test engine, ConnectShop is expected to log its
            // failure message.
            Assert.Contains("[ShopManager] -> Failed to connect: Billing service not available", _log);

            // The scene must be registered in the build before the panel can load it, and it shows
            // as loaded only after the next frame.
            SceneManager.AddToBuild("GoogleFriends");
            panel.OpenGoogleSocial();
            Engine.Frame();
            Assert.True(SceneManager.GetSceneByName("GoogleFriends").isLoaded);

            // The cloud save is made in the connected state, which Dispose sets back to
            // disconnected.
            GooglePlayConnection.State = GPConnectionState.STATE_CONNECTED;
            panel.CloudSaveData();
            byte[] saved = null;
            // The assertion relies on the callback having already run by the time LoadData
            // returns.
            CloudServicesManager.Instance.LoadData(AdminPanelUIContoller.SAVE_KEY, r => saved = r.Snapshot.bytes);
            Assert.NotEmpty(saved);
        }

        [Fact]
        public void FrameCounterShowsTheRateAndAutoResolutionFollowsIt()
        {
            var label = new GameObject("Fps");
            var text = label.AddComponent<Text>();
            label.AddComponent<GALMEZA.Reusable.FramesCounterUIController>().display = text;
            ResolutionManager.IsAutoEnabled = true;
            Add<ResolutionManager>("Resolution");
            // At 20 frames per second, 7 seconds is 140 frames, enough for the counter and the
            // resolution manager to react.
            Engine.FrameTime = 1f / 20;   // a slow device
            Engine.RunFor(7f);
            Assert.Equal("FPS 20", text.text);
            // 1152x648 is 0.9 of the 1280x720 baseline.
            Assert.Equal((1152, 648), (Screen.width, Screen.height));   // a tenth narrower
        }

        [Fact]
        public void EditorToolsRenameDropAndCapture()
        {
            Application.logMessageReceived += Log;
            var palm = Add<AddNamePrefix>("Palm 12");
            // "Add" puts an underscore in front, and "Split" then cuts the name at the space:
            // "Palm 12" becomes "_Palm 12", then "_Palm".
            Menu(palm, "Add");
            Assert.Equal("_Palm 12", palm.name);
            Menu(palm, "Split");
            Assert.Equal("_Palm", palm.name);

            // The box is 2 high and centred at the origin, so its top is at y = 1, where the rock
            // dropped from y = 20 is expected to land and be parented.
            var ground = new GameObject("Ground") { layer = 31 };
            ground.AddComponent<BoxCollider>().size = new Vector3(10, 2, 10);
            var rock = Add<SetPhysicParent>("Rock");
            rock.transform.position = new Vector3(1, 20, 2);
            Menu(rock, "Set");
            Assert.Same(ground.transform, rock.transform.parent);
            Assert.Equal(new Vector3(1, 1, 2), rock.transform.position);

            var shooter = Add<ScreenShoter>("Shooter");
            Menu(shooter, "Take Screen");
            // The first screenshot is written as Screen0.PNG.
            Assert.True(File.Exists(Path.Combine(DataPath, "Screen0.PNG")));
            var boat = new GameObject("Boat");
            var raft = new GameObject("Raft");
            // The null entry is skipped. Each object is saved under its own name, and only the
            // last one captured is left active.
            shooter.ObjectsToCapture = new[] { boat, null, raft };
            Menu(shooter, "Start Capture");
            Engine.Frame(5);
            Assert.True(File.Exists(Path.Combine(DataPath, "Boat.PNG")) && File.Exists(Path.Combine(DataPath, "Raft.PNG")));
            Assert.Equal((false, true), (boat.activeSelf, raft.activeSelf));
            Menu(shooter, "Take CubeMap");
            Engine.RunFor(6.5f);
            // The cubemap is expected to write six files, one per face.
            Assert.Equal(6, Directory.GetFiles(DataPath, "*Cubemap*.PNG").Length);

            Add<GALMEZA.Tests.ActionTest>("Actions").Call();
            // The expected sequence is checked as one block inside the captured log.
            Assert.Contains("|ACT 1|\nact2\n|ACT 2|\nact2\nact3", _log);

            Add<GALMEZA.Plugins.Splunk.SplunkController>("Splunk");
            var splunk = Add<GALMEZA.Plugins.Splunk.Tests.SplunkTest>("SplunkTest");
            // The SplunkController is added first, and one frame lets SplunkTest start before an
            // error is logged.
            Engine.Frame();
            Debug.LogError("boom");
            // SplunkTest keeps the formatted message in its private logMsg, so the message is read
            // by reflection.
            Assert.Contains("CONDITION:boom", (string)typeof(GALMEZA.Plugins.Splunk.Tests.SplunkTest).GetField("logMsg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(splunk));

            Assert.False(CheckFile.CheckFile.AdsFileExist);   // no test file on this machine's storage
        }

        [Fact]
        public void ContextMenusSetUpTheirObjects()
        {
            new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            var bow = Add<GameItems.DropBase>("Bow (3)");   // "Bow" names one item alone, not the arrow's attack type
            Menu(bow, "WeaponFromName");
            // The item record, durability, pickup flag and pickup time are all checked together as
            // one tuple.
            Assert.Equal((13000005, 50, true, 3f), (bow.items[0].record.Id, bow.items[0].record.Durability, bow.IsPickupAble, bow.PickupTime));
            var meat = Add<GameItems.DropBase>("Meat");
            Menu(meat, "ObjectFromName");
            Assert.Equal((16000001, 0), (meat.items[0].record.Id, meat.items[0].record.Durability));
            var tree = Add<GameItems.DropBase>("Tree");
            Menu(tree, "Init Respawn");
            // "Init Respawn" is expected to attach a RespawnModule with a 60-second respawn time.
            Assert.Equal(60f, tree.GetComponent<GALMEZA.Game.SaveLoadModule.RespawnModule>().RespawnTime);

            var save = Add<GALMEZA.Game.SaveLoadModule.InstanceSave>("Saved");
            Menu(save, "Initialize In Editor");
            // The handler id is expected to equal the component's instance id, and Scene the
            // owning scene's name.
            Assert.Equal((save.GetInstanceID(), save.gameObject.scene.name), (save._handlerId, save.Scene));

            var chest = Add<GALMEZA.Game.Chests.ChestBase>("SmallPack");
            Menu(chest, "Initialize Chest");
            // The name "SmallPack" is expected to give a capacity of 5 on layer 29.
            Assert.Equal((5, 29), (chest.capacity, chest.gameObject.layer));

            var attack = Add<PlayerAttack>("Player");
            var melee = attack.gameObject.AddComponent<AttackWeapon>();
            Menu(attack, "Initialize");
            // "Initialize" gathers the AttackWeapon components on the same object into the private
            // attacks array.
            Assert.Equal(new[] { melee }, (AttackWeapon[])typeof(PlayerAttack).GetField("attacks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(attack));

            var image = new GameObject("Flash").AddComponent<Image>();
            var tint = image.gameObject.AddComponent<GraphicTint>();
            // Init is non-public, so it is invoked by reflection, and it should pick up the Image
            // on the same object.
            typeof(GraphicTint).GetMethod("Init", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tint, null);
            Assert.Same(image, tint.TargetGraphic);

            var group = new GameObject("Tabs");
            // Each tab has an Image set as its Button's target graphic. Each tab runs Init before
            // the group is added.
            var tabs = Enumerable.Range(0, 3).Select(i => { var b = new GameObject("Tab" + i); b.transform.SetParent(group.transform); b.AddComponent<Image>(); b.AddComponent<Button>().targetGraphic = b.GetComponent<Image>(); return b.AddComponent<GameButtonTint>(); }).ToArray();
            foreach (var tab in tabs) Menu(tab, "Init");
            group.AddComponent<GameButtonGroup>();
            tabs[1].OnClick();
            // After the middle tab is clicked, only that tab is white and the other two are clear.
            Assert.Equal(new[] { Color.clear, Color.white, Color.clear }, tabs.Select(t => t.GetComponent<Image>().color));

            var boat = Add<BoatManager>("Boats");
            boat.BoatController = Add<BoatController>("Boat");
            boat.BoatController._agent = boat.BoatController.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
            Menu(Add<GALMEZA.Game.GlobalMap.PathManager>("Path"), "Nav mesh Move");
            // The path manager's menu item is expected to move the boat controller to Vector3.one.
            Assert.Equal(Vector3.one, boat.BoatController.transform.position);

            Application.logMessageReceived += Log;
            var db = DataBaseManager.Instance;
            Menu(db, "Weapon");
            Menu(db, "Food");
            Assert.Contains("1 Stopwatch", _log);
            Menu(db, "DropDataService");
            // "DropDataService" clears the static balance database field.
            Assert.Null(typeof(DataBaseManager).GetField("_balanceDataBase", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));

            var savage = Add<GALMEZA.Game.AI.SmartAI>("Savage");
            var visual = savage.gameObject.AddComponent<EquipVisualController>();
            var equip = savage.gameObject.AddComponent<PresetedEquipManager>();
            Menu(equip, "Init");
            Assert.Equal((visual, savage), (equip._VisualController, equip._aiToSetup));
            Assert.Equal(new[] { "StoneAxe", "Spear", "Bucket", "FishingRod", "Bow" }, equip.allWeapons.Select(w => w.Name));

            // Read again after the drop, and kept so its connection can be inspected.
            var balance = DataBaseManager.BalanceDataBase;
            Menu(db, "Close Connection");
            Assert.Null(typeof(UltimateDataService).GetField("_connection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(balance));
            Menu(db, "Create Connection");
            // A table of five pivots read back shows that "Create Connection" reopened the
            // connection.
            var pivots = balance.GetCachedTableOrCreate<Game.DataBase.CraftPivot>();   // read through the new connection
            Assert.Equal(5, pivots.Count);
            pivots.Add(new Game.DataBase.CraftPivot { RecepieId = 6, ResultId = 19000001 });
            pivots.Add(new Game.DataBase.CraftPivot { RecepieId = 7, ResultId = 99000001 });   // no such item
            // Pivot 6 points at an existing item and pivot 7 does not. The read-only file query
            // then shows that only pivot 6 was written.
            Menu(db, "Check Craft Results");
            // A separate read-only connection checks the file itself rather than the cache, and it
            // is closed afterwards.
            var file = new SQLite4Unity3d.SQLiteConnection(balance.dbPath, SQLite4Unity3d.SQLiteOpenFlags.ReadOnly);
            Assert.Equal(new[] { 6 }, file.Table<Game.DataBase.CraftPivot>().Where(p => p.RecepieId > 5).Select(p => p.RecepieId));
            file.Close();

            // Only output produced after this point is compared; a single "\n" means the item
            // logged one empty message.
            int before = _log.Length;
            Menu(db, "List Lost Sprites");
            Assert.Equal("\n", _log.Substring(before));   // each icon has its placeholder: an empty list

            Menu(db, "IncertOrReplaceInventoryRecord");
            Assert.Equal(19, balance.GetRecord<Game.DataBase.InventoryRecord>(r => r.Id == 13000001).Count);
            Menu(db, "AddInventoryRecordLimitedContext");   // not yet in the bag: the record put in holds the 19, not the drop
            Menu(db, "AddInventoryRecord");
            Menu(db, "AddInventoryRecordLimitedContext");
            Menu(db, "Write");
            DataBaseManager.DropGamaDataCache();   // read back from the file
            // The count is read from the file after Write and a cache drop, so only persisted
            // changes count. 57 is three times 19.
            Assert.Equal(57, DataBaseManager.GameDataBase.GetRecord<Game.DataBase.InventoryRecord>(r => r.Id == 13000001).Count);
        }
    }
}
