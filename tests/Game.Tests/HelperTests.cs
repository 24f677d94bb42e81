/*
 * Drives the hint system and the new-game tutorial through the game's own UI on the host's
 * GameScene set-up. Tests feed touch and axis input, tap the Use and close buttons, and run frames
 * until the hint window shows the localized text of the awaited message type. PlayTutorial walks
 * the cutscene phase by phase, and NewGame also closes the last tutorial hint, so later tests
 * start from a finished tutorial. The input helpers write static touch and axis state, which
 * Dispose clears before the base cleanup.
 */
using System;
using System.Linq;
using CnControls;
using Cutscenes;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using Game.UI;
using GameUI.Helper;
using HelperSystem;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Hints, the tutorial and the new-game cutscene, on the host's GameScene set-up.</summary>
    public class HelperTests : GameTest
    {
        static HelperController Helper => AutoSingletonMonoBehaviour<HelperController>.Instance;

        /// <summary>The text of the hint window, once typed; null while it is closed.</summary>
        static string Hint() => UnityEngine.Object.FindObjectOfType<HelperUIController>()?.GetComponentInChildren<Text>()?.text;

        /// <summary>
        /// Expected texts come from the localization table, so TutorialPhase2 looks up
        /// "Helper.TutorialPhase2" and a test compares with what the window should type rather than
        /// with a literal.
        /// </summary>
        static string Text(HelperMessageType type) => LanguageManager.Instance.GetTextValue("Helper." + type);

        static void RunUntil(Func<bool> done, string what = null)
        {
            // Bounded by thirty seconds of game time: at the base class's 1/60 frame time that is
            // at most 1800 frames. The condition is checked before each frame, so one that already
            // holds runs none.
            for (int i = 0; i < 30f / Engine.FrameTime && !done(); i++) Engine.Frame();
            // Checked again after the loop, so a timeout fails with the optional description, such
            // as the awaited hint's name.
            Assert.True(done(), what);
        }

        static void Input(float touchX, float vertical)
        {
            // The touch count is one while either value is non-zero, so Input(0, 0) also lifts the
            // finger.
            UnityEngine.Input.SetTouchCount(touchX != 0 || vertical != 0 ? 1 : 0);
            CnInputManager.SetAxis("Screen Touch X", touchX);
            CnInputManager.SetAxis("Vertical", vertical);
        }

        static void TapUse() => UnityEngine.Object.FindObjectOfType<PlayerControllsUIController>().UseButton.GetComponent<Button>().onClick.Invoke();

        static void Close() => UnityEngine.Object.FindObjectOfType<HelperUIController>().GetComponentInChildren<Button>().onClick.Invoke();

        public HelperTests()
        {
            // the tutorial's Use taps are kept in statics, as for the one new game of a process
            HelperSystem.Actions.ActionTutorialPhase3._isUseClicked = false;
            HelperSystem.Actions.ActionTutorialPhase4._isUseClicked = false;
        }

        /// <summary>
        /// One loopback site per test, closed in Dispose before the base cleanup.
        /// </summary>
        readonly LoopbackSite _clock = new LoopbackSite();   // the game clock's server

        public override void Dispose()
        {
            _clock.Dispose();
            // Clears the static touch and axes, so input held at the end of one test does not
            // reach the next.
            Input(0, 0);
            // Runs last, after the site and input are cleared, then resets the engine and deletes
            // the data folder.
            base.Dispose();
        }

        /// <summary>A new game: the cutscene waits at each phase, with its hint shown, for the input that phase asks for.</summary>
        static void PlayTutorial()
        {
            Host.GameScenes.Load();
            RunUntil(() => Hint() == Text(HelperMessageType.TutorialPhase2));      // look around
            // Two seconds with no input: the hint must still be the look-around one, so the phase
            // waits rather than moving on by itself.
            Engine.RunFor(2f);
            Assert.Equal(Text(HelperMessageType.TutorialPhase2), Hint());
            // A horizontal swipe on Screen Touch X answers the look-around phase.
            Input(1f, 0);
            RunUntil(() => Hint() == Text(HelperMessageType.TutorialPhase1));      // walk to the chest
            Input(0, 0);
            var character = UnityEngine.Object.FindObjectOfType<NewGameCutscene>().PersonController.transform;
            var start = character.position;
            // With no input during the walk phase, the character must stay where it was.
            Engine.RunFor(2f);
            Assert.Equal(start, character.position);
            // Forward on the Vertical axis walks the character to the chest.
            Input(0, 1f);
            RunUntil(() => Hint() == Text(HelperMessageType.TutorialPhase3));      // open it
            Input(0, 0);
            Engine.RunFor(2f);
            // Two idle seconds at the open-it phase must not finish the cutscene; only the Use tap
            // does.
            Assert.False(NewGameCutscene.IsDone);
            TapUse();
            RunUntil(() => NewGameCutscene.IsDone);
        }

        [Fact]
        public void NewGameCutsceneTeachesEachPhaseWithItsHintThenSpawnsThePlayer()
        {
            PlayTutorial();
            GALMEZA.Patterns.Singleton<DataBaseManager>.Instance.AddInventoryRecords(new System.Collections.Generic.List<InventoryRecord> { new InventoryRecord(19000001, 2) });   // loot, as the real player starts
            // Read after the loot is added; asserted positive and unchanged five frames later, so
            // no save slot was loaded over the new game.
            float experience = PlayerLevelManager.Instance.Experience;
            Engine.Frame(5);
            Assert.Equal("Player(Clone)", PersonInput.Instance.name);
            Assert.Equal((true, experience), (experience > 0, PlayerLevelManager.Instance.Experience));   // a new game: no slot is loaded over it
            // Compared with Unity's == operator, which also treats a destroyed object as null.
            Assert.True(UnityEngine.Object.FindObjectOfType<NewGameCutscene>().character == null);
            Assert.True(PlayerPrefs.HasKey(NewGameCutscene.TUTORIAL_KEY));
            RunUntil(() => Hint() == Text(HelperMessageType.TutorialPhase4));
            TapUse();
            Engine.Frame();
            // After the Use tap the tutorial counts as complete and its phase 4 hint has left the
            // window.
            Assert.True(Helper.IsTutorialComplete());
            Assert.NotEqual(Text(HelperMessageType.TutorialPhase4), Hint());

            // With the cutscene gone, phase 1 is run on its own; its callback sets done, and
            // forward input is expected to end it.
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<NewGameCutscene>().gameObject);   // phase 1 where no cutscene is
            bool done = false;
            new HelperSystem.Actions.ActionTutorialPhase1(_ => done = true).Execute();
            Input(0, 1f);
            RunUntil(() => done);
        }

        /// <summary>The tutorial played and its last hint closed with a tap on Use, as the player does.</summary>
        static HelperController NewGame()
        {
            PlayTutorial();
            RunUntil(() => Hint() == Text(HelperMessageType.TutorialPhase4));
            TapUse();
            // One frame lets the tap take effect before the controller is returned.
            Engine.Frame();
            return Helper;
        }

        /// <summary>Closes the other hints until the given one shows its text.</summary>
        static void Await(HelperMessageType hint)
        {
            // Closes any hint that is showing until the awaited type counts as complete; the
            // second loop then waits for its text to appear. Both fail with the type's name.
            RunUntil(() => { if (Helper.IsComplete(hint)) return true; if (Helper.IsShowing) Close(); return false; }, hint.ToString());
            RunUntil(() => Hint() == Text(hint), hint.ToString());
        }

        /// <summary>
        /// Writes a private instance field found on the target's runtime type.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void ContextualHintsShowOnceAndNotAgainAfterSaveAndLoad()
        {
            var helper = NewGame();
            var player = PersonInput.Instance.gameObject;
            // A water volume on the water layer, placed 100 units down and out of reach until the
            // PlayerUnderwater trigger moves it onto the player.
            var water = new GameObject("Water") { layer = Swiming.WATER_LAYER };
            water.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            water.transform.position = new Vector3(0, -100, 0);
            var bed = Resources.Load<GameObject>("BuildPrimitives/" + DataBaseManager.GetResourcesPath("WoodenWall"));   // a construction that is a bed
            bed.AddComponent<BuildObject>().combineDeactivate = new Extensions.GameObjectVector3Pair[0];
            bed.AddComponent<SleepingPlaceInteractable>();
            PlayerCanvasUIController Menu() => GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>();
            // Each pair is something the player does and the hint it should raise; they run in
            // this order, each trigger followed by waiting for its hint and closing it.
            var hints = new (HelperMessageType hint, Action trigger)[]
            {
                (HelperMessageType.OpenHud, () => GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay)),
                (HelperMessageType.RunButton, () => SingletonMonoBehaviour<UserControl>.Instance.OnSetRun(true)),
                (HelperMessageType.CrouchButton, () => SingletonMonoBehaviour<UserControl>.Instance.OnSetCrouch(true)),
                (HelperMessageType.PlayerLevelUp, () => SingletonMonoBehaviour<PlayerLevelManager>.Instance.AddExperience(1000)),
                (HelperMessageType.StatsLowWarm, () => PlayerStats.Instance.Energy.Percents = 0.1f),
                (HelperMessageType.EquipMeleeWeapon, () => player.GetComponent<PlayerEquipManager>().Equip(new InventoryRecord(13000001, 1))),
                (HelperMessageType.EquipBow, () => player.GetComponent<PlayerEquipManager>().Equip(new InventoryRecord(13000005, 1))),
                (HelperMessageType.EquipFishingRod, () => player.GetComponent<PlayerEquipManager>().Equip(new InventoryRecord(13000004, 1))),
                (HelperMessageType.FishingTap, () => Game.Fishing.FishingSystem.Instance.StartFishing()),
                (HelperMessageType.FishingSwipe, () => Game.Fishing.FishingSystem.Instance.PullBtn()),
                (HelperMessageType.EquipBucket, () => player.GetComponent<PlayerEquipManager>().Equip(new InventoryRecord(13000003, 1))),
                (HelperMessageType.PlayerUnderwater, () => water.transform.position = player.transform.position),
                (HelperMessageType.DetectResource, () => Bed(InteractionTrigger.Instance.transform.position)),
                (HelperMessageType.BedPicked, () => GALMEZA.Patterns.Singleton<BuildController>.Instance.StartPlacing(new InventoryRecord(15000001, 1))),
                (HelperMessageType.CraftItemSelected, () => new GameObject("Check").AddComponent<Game.UI.Craft.CraftCheckUIController>().SetInfo(new CraftRecord[0])),
                (HelperMessageType.InventoryOpened, () => Menu().SetActiveController<InventoryTabUIController>()),
                (HelperMessageType.PlayerMenuOpened, () => Menu()),
                (HelperMessageType.CraftOpened, () => Menu().SetActiveController<CraftTabUIController>()),
                (HelperMessageType.StoreOpened, () => Menu().SetActiveController<GameUI.Shop.GameShopUIController>()),
            };
            foreach (var (hint, trigger) in hints)
            {
                trigger();
                Await(hint);
                Close();
            }
            // Back to gameplay, so no menu is open when the slot is saved.
            GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay);
            var save = UnityEngine.Object.FindObjectOfType<SaveController>();
            save.SaveAll(SaveController.GlobalSaveId);
            // Saved and loaded in the same process: the shown hints must come back from the slot
            // as complete.
            save.LoadAll();

            var again = new System.Collections.Generic.List<HelperMessageType>();
            // Collects every hint type whose condition completes again after the load.
            helper.OnCompleteCondition += again.Add;
            foreach (var (hint, trigger) in hints)
            {
                trigger();
                // Thirty frames per trigger, closing whatever shows, so any hint it raises would
                // be recorded.
                for (int i = 0; i < 30; i++) { if (Helper.IsShowing) Close(); Engine.Frame(); }
            }
            // None of the listed types may complete again; other types are not checked.
            Assert.Empty(again.Intersect(hints.Select(h => h.hint)));
        }

        /// <summary>A bed (a sleeping place) at the position, where the player's interaction sphere finds it.</summary>
        static void Bed(Vector3 position)
        {
            var bed = new GameObject("Bed");
            // Built inactive and activated only once placed, so its components come alive at the
            // final position.
            bed.SetActive(false);
            bed.AddComponent<BoxCollider>();
            bed.AddComponent<SleepingPlaceInteractable>();
            bed.transform.position = position;
            bed.SetActive(true);
        }

        [Fact]
        public void HintsSwitchedOffShowNothingAndTheChoiceIsKept()
        {
            var helper = NewGame();
            // Builds a HelperToggle inactive and puts a Toggle into its private _toggle before
            // activation, so the toggle is in place when it starts.
            HelperToggle Toggle()
            {
                var go = new GameObject("HelperToggle");
                go.SetActive(false);
                var toggle = go.AddComponent<HelperToggle>();
                Set(toggle, "_toggle", go.AddComponent<Toggle>());
                go.SetActive(true);
                return toggle;
            }
            var settings = Toggle();
            // Hints start switched on.
            Assert.True(settings.GetComponent<Toggle>().isOn);
            settings.GetComponent<Toggle>().isOn = false;
            // The toggle is set off and its click handler is called, as a tap does both.
            settings.OnToggleClick();
            for (int i = 0; i < 30; i++) { if (helper.IsShowing) Close(); Engine.Frame(); }   // the hint of the HUD, shown before
            SingletonMonoBehaviour<UserControl>.Instance.OnSetRun(true);
            Engine.RunFor(1f);
            // Running no longer completes its hint, and no hint window is open.
            Assert.False(helper.IsComplete(HelperMessageType.RunButton));
            Assert.Null(Hint());

            Engine.Reset();   // the game starts again
            // The engine reset destroyed the HelperController auto-singleton; clearing its flag
            // lets the new toggle reach a fresh one, which must read the kept choice as off.
            typeof(AutoSingletonMonoBehaviour<HelperController>).GetField("_isDestroyed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            Assert.False(Toggle().GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void ItemToEquipHintPointsTheGestureHandAtTheItemsSlot()
        {
            NewGame();
            foreach (var id in new[] { 19000001, 13000001 })   // wood, and a stone axe
                DataBaseManager.GameDataBase.AddRecord(new InventoryRecord(id, 1), rec => rec.Id == id, (a, b) => a + b);
            GameUIManager.Instance.transform.Find("GameCanvas/Hud/Bag").GetComponent<Button>().onClick.Invoke();   // the grid, laid out
            Await(HelperMessageType.HasItemToEquip);
            var slots = GameUIManager.Instance.GetControllerRecursive<InventoryUIController>().GetComponentsInChildren<SimpleUISlot>();
            // Exactly one slot holds the axe; its position is the target.
            var axe = slots.Single(x => ((InventoryRecord)x.OnClickData).Id == 13000001).transform.position;
            // No other slot shares that position, so the grid really is laid out.
            Assert.Single(slots, x => x.transform.position == axe);
            var ui = UnityEngine.Object.FindObjectOfType<HelperUIController>();
            Assert.True(ui.HighlightBG.gameObject.activeSelf);
            // The highlight and the gesture hand both sit on the axe's slot.
            Assert.Equal(axe, ui.HighlightBG.position);
            Assert.Equal(axe, ui.GestureRoot.position);
            var hand = ui.GestureRoot.GetComponentInChildren<Animator>();
            // The hand's animator is set to play the tap gesture.
            Assert.True(hand.GetBool("UseAction"));
            Assert.Equal((int)GameUI.Gestures.GestureManager.GestureType.Tap, hand.GetInteger("ActionID"));
        }
    }
}
