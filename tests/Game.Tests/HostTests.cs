using System.Linq;
using CnControls;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using Game.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: the host's GameScene set-up begins a new game with the cutscene, and continues a saved one.</summary>
    public class HostTests : GameTest
    {
        [Fact]
        public void NewGameLoadsTheCutsceneAndASavedGameSpawnsThePlayer()
        {
            using var clock = new LoopbackSite();
            Host.GameScenes.Load();
            Engine.Frame(10);
            FramesUntil(() => TimeManager.IsInited);
            Assert.True(TimeManager.IsInited);
            Assert.True(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Null(Object.FindObjectOfType<PlayerStats>());
            Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);

            Engine.Reset();
            Host.GameScenes.Load();
            Engine.Frame(10);
            Assert.False(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Equal("Player(Clone)", PersonInput.Instance.name);
            Assert.Same(PersonInput.Instance.gameObject, PlayerStats.Instance.gameObject);
        }

        /// <summary>What the player reaches in a continued game: the island near the spawn with its world objects where Use finds them;
        /// the HUD's bag and the canvas's tabs and craft buttons craft an axe; a slot chosen in the inventory grid opens the context menu,
        /// whose button equips the axe or opens a pack, spun and taken with the pack panel's buttons; the crosshair takes its attack colour
        /// on a tree, where a tap swings it to its peak, and its rest colour on the sky; the game-over panel's button respawns; the HUD opens
        /// the quests; boarding the boat opens the map.</summary>
        [Fact]
        public void TheScenesHoldWhatThePlayerReaches()
        {
            using var clock = new LoopbackSite();   // the wreck events' clock
            Host.GameScenes.Load();
            Engine.Frame(10);
            FramesUntil(() => TimeManager.IsInited);   // known before the player starts them
            Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);
            Engine.Reset();
            Host.GameScenes.Load();   // a saved game: the player spawns at once, and LocationManager_v2 streams the island in
            Engine.Frame(30);
            var island = SceneManager.GetSceneByName("PalmIsland");
            Assert.True(island.isLoaded);
            var things = island.GetRootGameObjects()[0].GetComponentsInChildren<InteractableBase>().Where(x => !x.CompareTag("Water")).ToArray();
            Assert.Equal(10, things.Length);
            Assert.All(things, x => Assert.Equal(29, x.gameObject.layer));   // where InteractionTrigger looks
            Assert.All(things, x => Assert.InRange(Vector3.Distance(x.transform.position, PersonInput.Instance.transform.position), 0f, 40f));

            foreach (var (id, count) in new[] { (19000001, 2), (19000002, 1), (17000001, 1) })   // wood and stone for an axe, a pack
                DataBaseManager.Instance.AddInventoryRecordNoLimit(new InventoryRecord(id, count) { Name = DataBaseManager.IdToName(id) });
            void Press(string path) => GameUIManager.Instance.transform.Find(path).GetComponent<Button>().onClick.Invoke();
            void Choose(int id) => Object.FindObjectOfType<InventoryUIController>().GetSlot(s => ((InventoryRecord)s.OnClickData).Id == id).GetComponent<Button>().onClick.Invoke();
            Press("GameCanvas/Hud/Bag");
            Press("PlayerCanvas/Tabs/CraftTab");
            Object.FindObjectOfType<CraftRecepiesUIController>().GetComponentInChildren<Button>().onClick.Invoke();   // the stone axe
            Press("PlayerCanvas/CraftTab/CraftPanel/recipiePanel/Craft");
            Wallet.AddCurrency("SOFT", 100);
            Press("PlayerCanvas/CraftTab/CraftPanel/progressPanel/SpeedUp");
            Engine.Frame();
            Press("PlayerCanvas/CraftTab/CraftPanel/takePanel/Take");
            Press("PlayerCanvas/Tabs/InventoryTab");
            Choose(13000001);
            var menu = Object.FindObjectOfType<ContextMenuUIController>();
            Assert.Equal(13000001, ContextMenuUIController.ActiveInventoryRecord.Id);
            menu.GetComponentInChildren<SimpleUISlot>().GetComponent<Button>().onClick.Invoke();   // "Equip Weapon"
            Assert.Equal(13000001, PlayerAttack.Instance.EquipedWeapon.Id);
            Choose(17000001);
            menu.GetComponentInChildren<SimpleUISlot>().GetComponent<Button>().onClick.Invoke();   // "Open"
            Press("OpenPack/Panel/Open");
            Engine.RunFor(10);
            Press("OpenPack/Panel/Take");
            Assert.NotNull(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == 14000002));   // the pack's berries
            Press("PlayerCanvas/Close");

            GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay);
            var crossHair = CrossHairUIController.Instance.transform.Find("Root/Image").GetComponent<Image>();
            var rest = crossHair.color;
            Assert.Equal(1f, rest.a);
            var wood = island.GetRootGameObjects()[0].transform.Find("Tree").GetComponent<EnvironmentObject>();
            PersonInput.Instance.transform.position = wood.transform.position + new Vector3(0, 1, -1.5f);   // before it, facing it
            Engine.Frame(2);
            Assert.Equal(1f, crossHair.color.a);   // the attack colour on the aimed tree
            Assert.NotEqual(rest, crossHair.color);
            CnInputManager.SetButton(UserControl.SCREEN_TOUCH, true);
            Engine.Frame();
            CnInputManager.SetButton(UserControl.SCREEN_TOUCH, false);
            Engine.Frame(30);
            Assert.True(wood.Health.Percents < 1);   // the swing's peak (AttackWeapon.OnPeak) hit it
            PersonInput.Instance._controller._targetManager.LookAt(wood.transform.position + Vector3.up * 100, 1);   // the sky
            Engine.Frame(2);
            Assert.Equal(rest, crossHair.color);

            PlayerStats.Instance.Health.CurrentValue = 0;
            var gameOver = GameUIManager.Instance.GetController<GameOverUIConroller>();
            Assert.True(gameOver.gameObject.activeSelf);
            Wallet.AddCurrency("SOFT", 100);
            gameOver.transform.Find("Respawn").GetComponent<Button>().onClick.Invoke();
            Assert.False(gameOver.gameObject.activeSelf);
            Assert.True(PlayerStats.Instance.Health.CurrentValue > 0);

            Object.FindObjectOfType<GameUI.Quest.QuestButton>().GetComponent<Button>().onClick.Invoke();
            Assert.NotNull(Object.FindObjectOfType<GameUI.Quest.QuestUIController>());

            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text + trace); };
            bool opened = false;
            System.Action open = () => opened = true;
            Application.logMessageReceived += log;
            GlobalMapUIController.OnMapOpen += open;
            Assert.NotEmpty(Object.FindObjectOfType<WreckManager>().Active);   // started as the player started
            Object.FindObjectOfType<BoatController>().Use();   // GameScene's boat
            Engine.Frame(10);
            Application.logMessageReceived -= log;
            GlobalMapUIController.OnMapOpen -= open;
            Assert.Empty(exceptions);
            Assert.True(opened);
            Assert.True(Object.FindObjectOfType<GlobalMapUIController>().gameObject.activeSelf);
            Assert.True(GlobalMapController.Instance.camera.gameObject.activeSelf);
        }

        /// <summary>In a continued game: the HUD's AutoAttack toggle sets PlayerAttack's, a falling stat flashes its bar, the settings
        /// open with hints as saved and keep the hint events not yet shown, the Hints, Run and Crouch toggles swap their sprites,
        /// the craft panel's buttons change the multiplier that its results show, and the error dialog's store button opens the shop.</summary>
        [Fact]
        public void TheHudsTogglesAndTheSettingsDoWhatTheyShow()
        {
            HostContinuedGame();
            var ui = GameUIManager.Instance.transform;
            void Press(string path) => ui.Find(path).GetComponent<Button>().onClick.Invoke();
            var autoAttack = ui.Find("GameCanvas/UserControlls/AutoAttack").GetComponent<Toggle>();
            autoAttack.isOn = true;
            Assert.True(PlayerAttack.AutoAttack);
            autoAttack.isOn = false;
            Assert.False(PlayerAttack.AutoAttack);

            PlayerStats.Instance.Health.CurrentValue -= 100;
            PlayerStats.Instance.UpdateUI();
            Assert.InRange(ui.Find("GameCanvas/Hud/Stats/healthImage").GetComponent<Image>().color.g, 0f, 0.1f);   // flashing red

            var helper = AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance;
            helper.EventListener.ReportEvent(HelperSystem.HelperEventType.Crouch);
            Press("GameCanvas/Hud/SettingsButton");
            Assert.True(ui.Find("Settings/Hints").GetComponent<Toggle>().isOn && helper.IsHelperEnabled);
            Assert.True(helper.EventListener.IsRecieved(HelperSystem.HelperEventType.Crouch));
            foreach (var path in new[] { "Settings/Hints", "GameCanvas/Hud/Run", "GameCanvas/Hud/Crouch" })
            {
                var toggle = ui.Find(path).GetComponent<Toggle>();
                toggle.isOn = !toggle.isOn;
                var first = toggle.GetComponent<Image>().sprite;
                toggle.isOn = !toggle.isOn;
                Assert.NotNull(first);
                Assert.NotNull(toggle.GetComponent<Image>().sprite);
                Assert.NotSame(first, toggle.GetComponent<Image>().sprite);
            }

            Press("GameCanvas/Hud/Bag");
            Press("PlayerCanvas/Tabs/CraftTab");
            Object.FindObjectOfType<CraftRecepiesUIController>().GetComponentInChildren<Button>().onClick.Invoke();   // the stone axe
            Press("PlayerCanvas/CraftTab/CraftPanel/recipiePanel/MultiplierUp");
            Press("PlayerCanvas/CraftTab/CraftPanel/recipiePanel/MultiplierUp");
            Press("PlayerCanvas/CraftTab/CraftPanel/recipiePanel/MultiplierDown");
            Assert.Equal(2, CraftManager.Instance.CurrentMultiplier);
            Assert.Equal("StoneAxe x2", ui.Find("PlayerCanvas/CraftTab/CraftPanel/Results").GetComponent<Text>().text);

            ErrorDialog.CreateInstance(GameUIManager.Instance);   // its scene loads
            Engine.Frame(2);
            ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
            var dialog = ErrorDialog.Instance.transform.Find("Panel");
            dialog.Find("StoreButton").GetComponent<Button>().onClick.Invoke();
            Assert.False(dialog.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<GameUI.Shop.GameShopUIController>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void ANewGameAfterTheTutorialWasPlayedSpawnsThePlayerWithoutTheCutscene()
        {
            Cutscenes.NewGameCutscene.IsDone = true;   // played on another slot
            Host.GameScenes.Load();
            Engine.Frame(10);
            Assert.True(GlobalGameManager.IsNewGame);
            Assert.False(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Single(Object.FindObjectsOfType<PersonInput>());
        }
    }
}
