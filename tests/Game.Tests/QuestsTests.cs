/*
 * Tests for the quest system and the event history behind it. Each test builds the game scene's
 * dependency container, either bare with only the aggregator and its signals (GameSceneContainer)
 * or through the real installers under a SceneContext started by one engine frame (GameScene).
 * Quests are handed out through QuestTracker and QuestGameManager (Give). Gameplay is then driven
 * through inventory records, context-menu clicks, signals and UI components, and the tests assert
 * quest states, progress strings and inventory counts. The Set and Get helpers use reflection to
 * fill private fields a scene would normally supply. Most helpers read the static DataBaseManager,
 * so GameScene must run before Give, GetItem or CountOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CnControls;
using Core.QuestSystem;
using Core.QuestSystem.Data;
using Core.QuestSystem.Rewards;
using Core.QuestSystem.Tests;
using GALMEZA.Game;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using Game.UI;
using GameUI;
using GameUI.Quest;
using Newtonsoft.Json;
using SaveSystem.Observers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Section G: quests (data, givers, conditions, window, saves, tester) and the event history behind them.</summary>
    public class QuestsTests : GameTest
    {
        // The bindings of the game scene's installer (GameSceneInstaller): the aggregator and its five signals.
        static DiContainer GameSceneContainer()
        {
            // A plain container with no SceneContext, so no installers run; it holds only the
            // aggregator as a single instance and the five signal types.
            var c = new DiContainer();
            c.Bind<EventAggregator>().AsSingle().NonLazy();
            c.DeclareSignal<CraftSignal>();
            c.DeclareSignal<PlayerSignal>();
            c.DeclareSignal<EventAggregatorSignal>();
            c.DeclareSignal<InventorySignal>();
            c.DeclareSignal<AttackSignal>();
            return c;
        }

        [Fact]
        public void AggregatorKeepsLatestValuePerEventAndRefiresIt()
        {
            var c = GameSceneContainer();
            // The aggregator is resolved before any signal fires, so the single instance exists
            // before the events it is asserted to have recorded.
            var aggr = c.Resolve<EventAggregator>();
            var fired = new List<string>();
            // The listener collects every name the aggregator refires, in order, so duplicates
            // show up here even though the history keeps one entry per name.
            c.Resolve<EventAggregatorSignal>().Listen(fired.Add);

            // The same craft event is fired with "1" and then "3". The list gets CompleteCraft12
            // twice, but GetEventValue returns only the latest value, "3".
            c.Resolve<CraftSignal>().Fire(EventConstants.Craft.CRAFT_OBJECT, "12", "1");
            c.Resolve<CraftSignal>().Fire(EventConstants.Craft.CRAFT_OBJECT, "12", "3");
            c.Resolve<AttackSignal>().Fire(EventConstants.Attack.ATTACK, "5", "9");
            c.Resolve<InventorySignal>().Fire(EventConstants.Inventory.GET_ITEM, "7", "2");
            c.Resolve<PlayerSignal>().Fire(EventConstants.Player.SLEEP, "8");
            // No value is passed here. The test still expects IsEventRecived to be true for
            // OpenMenu, while Eat, which was never reported, reads as not received with the value
            // "0".
            aggr.ReportEvent(EventConstants.UI.OPEN_MENU);

            // Craft, attack and inventory signals append their first argument to the event name
            // and keep the second as the value (CRAFT_OBJECT with "12", "3" gives CompleteCraft12
            // = "3"). The player signal's single argument becomes the value of a plain Sleep.
            Assert.Equal(new[] { "CompleteCraft12", "CompleteCraft12", "Attack5", "GetItem7", "Sleep", "OpenMenu" }, fired);
            Assert.Equal("3", aggr.GetEventValue("CompleteCraft12"));
            Assert.Equal("9", aggr.GetEventValue("Attack5"));
            Assert.Equal("2", aggr.GetEventValue("GetItem7"));
            Assert.Equal("8", aggr.GetEventValue("Sleep"));
            Assert.True(aggr.IsEventRecived("OpenMenu"));
            Assert.False(aggr.IsEventRecived("Eat"));
            Assert.Equal("0", aggr.GetEventValue("Eat"));
        }

        [Fact]
        public void AggregatorHistoryComesBackFromItsSnapshot()
        {
            var c = GameSceneContainer();
            var aggr = c.Resolve<EventAggregator>();
            c.Resolve<CraftSignal>().Fire(EventConstants.Craft.CRAFT_OBJECT, "12", "3");
            aggr.ReportEvent(EventConstants.Player.TAME, "4");

            // What EventAggregatorObserver writes under "EAGGR" and reads back in a later session.
            string save = new EventAggregatorSnapshot(aggr).GetData();
            // A second container supplies a fresh aggregator. SetRecievedEvents replaces its
            // history with the deserialized one, so exactly the two saved entries come back:
            // CompleteCraft12 = "3" and Tame = "4".
            var restored = GameSceneContainer().Resolve<EventAggregator>();
            restored.SetRecievedEvents(JsonConvert.DeserializeObject<EventAggregatorSnapshot>(save).RecievedEvents);

            Assert.Equal("3", restored.GetEventValue("CompleteCraft12"));
            Assert.Equal("4", restored.GetEventValue("Tame"));
            Assert.Equal(2, restored.GetRecievedEvents().Count);
        }

        [Fact]
        public void QuestButtonOpensTheQuestWindow()
        {
            var button = new GameObject("QuestButton").AddComponent<QuestButton>();
            button.BtnShowUI();   // no quest panel loaded yet: nothing to open

            // The root starts inactive, so activeSelf can only turn true through the button's
            // second call.
            var root = new GameObject("QuestRoot");
            root.SetActive(false);
            var proxy = new GameObject("QuestPanel").AddComponent<QuestUIProxy>();
            // _questRoot is private, so reflection assigns the root object. With this proxy
            // present, the next BtnShowUI is expected to activate that root.
            typeof(QuestUIProxy).GetField("_questRoot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(proxy, root);

            button.BtnShowUI();
            Assert.True(root.activeSelf);
        }

        /// <summary>
        /// Writes a field, public or not, looked up on the target's runtime type. A private field
        /// declared on a base type is not found, and any missing name makes GetField return null,
        /// so SetValue throws. The target is returned so calls chain, as in Set(Set(x, "a", ..),
        /// "b", ..).
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>The game scene's installers (events, then quests) under one SceneContext, started by one frame.</summary>
        static DiContainer GameScene(bool installSave = false, bool loadPanel = false)
        {
            // This is static state, set before the frame that starts the context so anything
            // started in that frame sees false.
            GlobalGameManager.IsNewGame = false;
            // Created first because CountOf, GetItem and ContextMenuAction all reach it through
            // its static GameDataBase and Instance.
            new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            var go = new GameObject("GameSceneContext");
            // Both flags are private installer fields and are set before the context exists. The
            // installers are added in this order, events then quests, and Engine.Frame below
            // starts the context that runs them.
            Set(go.AddComponent<GameSceneInstaller>(), "_installSave", installSave);
            Set(go.AddComponent<QuestInstaller>(), "_loadUIScene", loadPanel);
            var container = go.AddComponent<SceneContext>().Container;
            Engine.Frame();
            return container;
        }

        static QuestUnit Give(DiContainer c, int id)
        {
            // GetQuest returns the tracker's one instance for an id, as
            // InstallersBindAndLoadTheQuestData asserts with Same. The returned unit is therefore
            // the one the manager tracks, and its State follows later events.
            var quest = c.Resolve<QuestTracker>().GetQuest(id);
            c.Resolve<QuestGameManager>().AddQuest(quest);
            return quest;
        }

        static int CountOf(int id)
        {
            // An id with no record counts as 0, so tests can check items never received without a
            // null check.
            var record = DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id);
            return record == null ? 0 : record.Count;
        }

        /// <summary>
        /// Adds past the inventory limit and names the record from its id. The tests rely on this
        /// going through the same inventory path that quest conditions and givers count.
        /// </summary>
        static void GetItem(int id, int count) =>
            DataBaseManager.Instance.AddInventoryRecordNoLimit(new InventoryRecord(id, count) { Name = DataBaseManager.IdToName(id) });

        [Fact]
        public void InstallersBindAndLoadTheQuestData()
        {
            var c = GameScene();
            var data = c.Resolve<QuestDataController>();
            // Quests 1 through 16 are loaded in id order, and only quests 1 and 8 have givers.
            Assert.Equal(Enumerable.Range(1, 16), data.Configuration.Select(q => q.ID));
            Assert.Equal(new[] { 1, 8 }, data.QuestGivers.Select(g => g.QuestID));
            // A breadth-first walk. The list grows while the loop reads it, and each quest's
            // QuestReward ids are added unless already listed, so the loop stops when no new id
            // appears. For example, quest 3's reward adds 6. ToList materializes the ids before
            // AddRange, because enumerating Except over the list while adding to it would throw.
            var given = data.QuestGivers.Select(g => g.QuestID).ToList();   // and each quest the rewards of a given one give
            for (int i = 0; i < given.Count; i++)
                given.AddRange(c.Resolve<QuestTracker>().GetQuest(given[i]).Rewards.OfType<QuestReward>().Select(r => (int)r.GetValue()).Except(given).ToList());
            // Once sorted, the walk must equal 1..16: every quest is reachable from the two givers
            // through reward chains.
            Assert.Equal(Enumerable.Range(1, 16), given.OrderBy(id => id));

            var quest = c.Resolve<QuestTracker>().GetQuest(1);
            Assert.Same(quest, c.Resolve<QuestTracker>().GetQuest(1));
            // Quest 1's rewards parse to an ItemReward followed by a QuestReward, in that order.
            Assert.Equal(new[] { typeof(ItemReward), typeof(QuestReward) }, quest.Rewards.Select(r => r.GetType()));
            Assert.Equal("QUEST_CRAFT_TITLE", quest.GetTitle());
            // Same, not Equal: the parsed reward list is stored back on the loaded config object.
            Assert.Same(quest.Rewards, data.Configuration[0].Rewards);   // the loaded config holds the parsed rewards
            // An unknown id yields null rather than throwing.
            Assert.Null(c.Resolve<QuestTracker>().GetQuest(99));
        }

        [Fact]
        public void ARewardOfAnUnknownTypeIsSkippedAndTheOthersApplied()
        {
            var c = GameScene();
            // The JSON uses single quotes, which Newtonsoft accepts. The first reward's type is
            // the one the test name calls unknown; only the item reward of 2 is expected to apply.
            var quest = c.Resolve<QuestBuilder>().GetQuest(JsonConvert.DeserializeObject<Core.QuestSystem.Configuration.QuestConfig>(
                "{'ID': 99, 'Rewards': [{'RewardType': 'Skin', '_value': 1}, {'RewardType': 'Item', '_value': {'Id': 19000001, 'Count': 2}}], 'Conditions': [{'QuestAction': 'Sleep'}]}"));
            c.Resolve<QuestGameManager>().AddQuest(quest);
            // A SLEEP fire with an empty argument meets the quest's only condition, so ApplyReward
            // finds it complete.
            c.Resolve<PlayerSignal>().Fire(EventConstants.Player.SLEEP, string.Empty);
            c.Resolve<QuestGameManager>().ApplyReward(quest);
            // The tuple compares both results at once: state RewardApplied and 2 of item 19000001
            // held.
            Assert.Equal((QuestState.RewardApplied, 2), (quest.State, CountOf(19000001)));
        }

        [Fact]
        public void GiverGivesItsQuestOnceItsTriggersHold()
        {
            var c = GameScene();
            var manager = c.Resolve<QuestGameManager>();
            // Sleep is reported and a different item is received first, and neither hands out a
            // quest. Quest 1's trigger is another item, and quest 8's giver is already blocked by
            // the Sleep it has seen.
            c.Resolve<EventAggregator>().ReportEvent("Sleep");
            GetItem(19000002, 1);
            Assert.Empty(manager.ActiveQuests);

            GetItem(19000001, 1);   // quest 1 wants wood
            c.Resolve<EventAggregator>().ReportEvent("OpenMenu", "PLAYER_CANVAS");   // quest 8 also wants no sleep yet
            // Only quest 1 is active, even though the OpenMenu event quest 8 waits for was
            // reported after Sleep.
            Assert.Equal(new[] { 1 }, manager.ActiveQuests.Select(q => q.ID));
        }

        [Fact]
        public void GettingAndHavingItemsCompleteTheirQuests()
        {
            var c = GameScene();
            // One item is already held before quest 5 arrives, which is what its set-up count
            // picks up.
            GetItem(19000002, 1);
            var get = Give(c, 4);
            var has = Give(c, 5);
            Assert.Equal("1/2", has.Conditions[0].GetProgress());   // counted at set-up
            // The whole record is removed, dropping the count to zero, and then one item is added
            // back, so one is held again.
            DataBaseManager.Instance.RemoveInventoryRecord(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == 19000002));
            GetItem(19000002, 1);
            Assert.Equal("1/2", has.Conditions[0].GetProgress());   // what is in the inventory now, not a sum
            // A second item makes two held, meeting the two the condition asks for, so quest 5
            // completes.
            GetItem(19000002, 1);
            Assert.Equal(QuestState.Complete, has.State);
            // Quest 4 counts items received since it was given: 2 of 3, so the condition shows
            // "2/3" and the quest's progress is about 0.667, compared to 3 decimals.
            GetItem(19000001, 2);
            Assert.Equal("2/3", get.Conditions[0].GetProgress());
            Assert.Equal(2f / 3, get.GetProgress(), 3);
            // Five more would make seven received, but the condition shows "3/3": the displayed
            // count stops at the target.
            GetItem(19000001, 5);
            Assert.Equal("3/3", get.Conditions[0].GetProgress());
            Assert.Equal(QuestState.Complete, get.State);
        }

        [Fact]
        public void EatingEquippingAndSleepingCompleteTheirQuests()
        {
            var c = GameScene();
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            var player = new GameObject("Player");
            player.transform.position = new Vector3(5, 0, 5);
            // The player gets the components that eating and equipping act on: input, stats, and
            // an equip manager wired to its visual controller.
            player.AddComponent<PersonInput>();
            player.AddComponent<PlayerStats>();
            player.AddComponent<PlayerEquipManager>().EquipVisualManager = player.AddComponent<EquipVisualController>();
            new GameObject("GameOverManager").AddComponent<GameOverManager>();
            GetItem(14000002, 3);
            GetItem(13000001, 1);
            // Quests 2, 3 and 8 are given together through tuple deconstruction.
            var (eat, equip, sleep) = (Give(c, 2), Give(c, 3), Give(c, 8));

            ContextMenuAction(14000002);   // "Eat / Drink"
            // Quest 2 needs two uses, so one eat shows "1/2".
            Assert.Equal("1/2", eat.Conditions[0].GetProgress());
            ContextMenuAction(14000002);
            ContextMenuAction(13000001);   // "Equip Weapon"
            // Using the bed is what meets quest 8's sleep condition.
            new GameObject("Bed").AddComponent<SleepingPlaceInteractable>().Use();
            Assert.Equal(new[] { QuestState.Complete, QuestState.Complete, QuestState.Complete }, new[] { eat.State, equip.State, sleep.State });
        }

        static GameObject Inactive(string name, Transform parent = null)
        {
            // The object is deactivated right after creation, so components added to it don't wake
            // until a test activates it. This lets private fields be filled first.
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(false);
            return go;
        }

        static T Tab<T>(Transform canvas) where T : UIController
        {
            // The tab starts inactive under the canvas. Its ButtonIndicator is a badge whose
            // private background and Text fields are filled, so the tab has somewhere to show
            // counts.
            var tab = Inactive(typeof(T).Name, canvas).AddComponent<T>();
            var badge = new GameObject("Badge").AddComponent<GameButtonIndicator>();
            Set(Set(badge, "IndicatorBackground", new GameObject("BadgeBackground")), "IndicatorField", badge.gameObject.AddComponent<Text>());
            Set(tab, "ButtonIndicator", badge);
            return tab;
        }

        /// <summary>The inventory's context menu for an item, its action button clicked (needs the scene's SmartPool).</summary>
        static void ContextMenuAction(int id)
        {
            // The menu and its button prototype both start inactive, so their private fields are
            // set before either wakes.
            var menu = Inactive("ContextMenu").AddComponent<ContextMenuUIController>();
            var button = Inactive("Action").AddComponent<SimpleUISlot>();
            button.SlotImage = button.gameObject.AddComponent<Image>();
            Set(button, "_button", button.gameObject.AddComponent<Button>());
            // Three chained writes fill the menu's button prefab, its root (the menu's own
            // transform) and an empty list of components to disable. The menu is activated only
            // after that.
            Set(Set(Set(menu, "_buttonPrefab", button.gameObject), "_root", menu.transform), "_disableComponents", new Behaviour[0]).gameObject.SetActive(true);
            // The slots are spawned under the menu's transform. The prototype has no parent and is
            // inactive, so GetComponentInChildren can only find a spawned slot; the first one
            // found is the one clicked.
            menu.SpawnActionSlots(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id), menu.transform);
            menu.GetComponentInChildren<SimpleUISlot>().Click();
        }

        [Fact]
        public void LevellingUsingAndHarvestingCompleteTheirQuests()
        {
            var c = GameScene();
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            // Quests 12, 13 and 14 are given together.
            var (level, use, harvest) = (Give(c, 12), Give(c, 13), Give(c, 14));
            new GameObject("PlayerLevel").AddComponent<PlayerLevelManager>().AddExperience(10);   // level 2
            GetItem(14000001, 1);
            // Using item 14000001 through its menu action is what meets quest 13.
            ContextMenuAction(14000001);   // "Eat / Drink"
            GetItem(14000002, 1);
            // Quest 14 counts receipts of item 14000002: one so far of the two needed.
            Assert.Equal("1/2", harvest.Conditions[0].GetProgress());
            GetItem(14000002, 1);
            Assert.Equal(new[] { QuestState.Complete, QuestState.Complete, QuestState.Complete }, new[] { level.State, use.State, harvest.State });
        }

        [Fact]
        public void CraftingAndPlacingCompleteTheirQuests()
        {
            var c = GameScene();
            // The craft tab and the building parts of the game scene, laid out as CraftTests does.
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            // A canvas with inventory and craft tabs, held by a GameUIManager, so
            // SetActiveController can reach the craft tab later.
            var canvas = Inactive("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            var craftTab = Tab<CraftTabUIController>(canvas.transform);
            canvas.UIControllers = new UIController[] { Tab<InventoryTabUIController>(canvas.transform), craftTab };
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new UIController[] { canvas };
            var panel = Inactive("CraftPanel", craftTab.transform).AddComponent<CraftPanelUIController>();
            panel.gameObject.SetActive(true);
            panel.craftProgressController = panel.gameObject.AddComponent<CraftProgressUIController>();
            panel.craftCheckController = panel.gameObject.AddComponent<Game.UI.Craft.CraftCheckUIController>();
            new GameObject("PlayerLevel").AddComponent<PlayerLevelManager>();
            // CraftManager starts inactive, so its panel and recipe controllers are assigned
            // before it wakes. Engine.Frame then starts it with them in place.
            var manager = Inactive("CraftManager").AddComponent<CraftManager>();
            manager.PanelUiController = panel;
            var recipes = manager.RecepiesUiController = new GameObject("Recipes").AddComponent<CraftRecepiesUIController>();
            manager.gameObject.SetActive(true);
            Engine.Frame();
            // Quests 1 and 7 are given after the craft set-up frame has run.
            var (craft, place) = (Give(c, 1), Give(c, 7));

            // Two of 19000001 and one of 19000002 are the materials this test supplies before
            // crafting recipe 1.
            GetItem(19000001, 2);
            GetItem(19000002, 1);
            GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<CraftTabUIController>();
            // Picks the recipe entry whose first element has RecepieId 1; Single throws if there
            // isn't exactly one.
            recipes.Select(recipes.Recipes.Single(r => r[0].RecepieId == 1));
            panel.Craft();
            // The craft runs over time. Advancing the engine lets it finish before Take collects
            // the result, which completes quest 1.
            Engine.RunFor(31);
            panel.Take();
            Assert.Equal(QuestState.Complete, craft.State);

            // The loaded wall prefab gets a BuildObject with its private collider and behaviour
            // lists filled empty, presumably so placing it doesn't hit unset fields.
            var wall = Resources.Load<GameObject>("BuildPrimitives/Wooden/WoodenWall").AddComponent<BuildObject>();
            wall.BuildType = BuildType.Wall;
            Set(Set(wall, "_colliders", new List<Collider>()), "_activateBehaviours", new MonoBehaviour[0]).combineDeactivate = new Extensions.GameObjectVector3Pair[0];
            GetItem(15000001, 1);
            new GameObject("SaveController").AddComponent<SaveController>();   // keeps the placed pieces
            // The builder singleton is fetched so the test can accept the placement after the
            // Build action.
            var builder = GALMEZA.Patterns.Singleton<BuildController>.Instance;
            ContextMenuAction(15000001);   // "Build"
            Engine.Frame();
            // After the frame the piece is only being placed, so quest 7 is still in progress; it
            // completes only when the placement is accepted.
            Assert.Equal(QuestState.InProgress, place.State);
            builder.AcceptPlaceItem();
            Assert.Equal(QuestState.Complete, place.State);
        }

        [Fact]
        public void TamingFeedingAndAttackingCompleteTheirQuests()
        {
            var c = GameScene();
            // Quests 9, 15 and 6 are given before any of the scene is built.
            var (tame, feed, attack) = (Give(c, 9), Give(c, 15), Give(c, 6));
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            var canvas = new GameObject("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            canvas.UIControllers = new UIController[] { Tab<InventoryTabUIController>(canvas.transform) };   // its badge counts the dropped wood
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new UIController[] { canvas };
            Resources.Load<GameObject>("TameCanvas").AddComponent<SmartAITameUIController>();   // what the prefab holds
            // The main camera sits at height 1.6, level with the tree placed at y 1.6, 1.5 ahead
            // along z.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>().transform.position = Vector3.up * 1.6f;
            // The player stays inactive until its equip manager, weapon and attack are added and
            // the attack initialized, then wakes with all of them present.
            var player = Inactive("Player");
            player.AddComponent<PlayerEquipManager>().EquipVisualManager = player.AddComponent<EquipVisualController>();
            var melee = player.AddComponent<AttackWeapon>();
            player.AddComponent<PlayerAttack>().Initialize();
            player.SetActive(true);
            var crossHair = new GameObject("CrossHair").AddComponent<CrossHairUIController>();
            var image = crossHair.gameObject.AddComponent<Image>();
            Set(Set(Set(crossHair, "_image", image), "_damageIndicator", image), "root", crossHair.transform).arrayAttackTypes = new CrossHairUIController.PairSpriteAttackType[0];
            var info = Inactive("TargetInfo").AddComponent<TargetInfoUIController>();
            foreach (var field in new[] { "backGroung", "fillBar" }) Set(info, field, new GameObject(field).AddComponent<Image>());
            Set(info, "targetName", info.gameObject.AddComponent<Text>()).gameObject.SetActive(true);

            var wolf = new GameObject("Wolf");
            wolf.AddComponent<CapsuleCollider>();
            wolf.AddComponent<Animator>();
            wolf.AddComponent<UnityEngine.AI.NavMeshAgent>();
            wolf.AddComponent<GALMEZA.Game.AI.AnimalBehaviour>();
            wolf.AddComponent<GALMEZA.Game.AI.SmartAI>().SourceId = 400000001;   // its balance row's id
            wolf.AddComponent<SmartAITame>();
            var tree = new GameObject("Tree");
            tree.transform.position = new Vector3(0, 1.6f, 1.5f);
            tree.AddComponent<BoxCollider>();
            tree.AddComponent<EnvironmentObject>().SourceId = 300000001;
            // Two frames let the wolf's and the tree's components start before they are used.
            Engine.Frame(2);

            wolf.GetComponent<SmartAITame>().Tame();   // the feed dropped into its farm slot
            Assert.Equal(QuestState.Complete, tame.State);
            // Hunger is set before Use so the wolf counts as hungry and Use feeds it.
            wolf.GetComponent<SmartAITame>().Hunger.CurrentValue = 10;
            wolf.GetComponent<SmartAITame>().Use();   // hungry: fed
            Assert.Equal(QuestState.Complete, feed.State);
            GetItem(13000001, 1);
            ContextMenuAction(13000001);
            melee._attack = player.GetComponent<PlayerAttack>();
            // A single MoveNext runs the coroutine only up to its first yield. The hit that
            // completes quest 6 must happen in that first step.
            melee.OnPeak().MoveNext();                  // the swing's peak, as PlayerAttack.SetAction runs it
            Assert.Equal(QuestState.Complete, attack.State);
        }

        /// <summary>Quest 6 of the chain (hit a tree with the axe), on the host: a swing at the island's tree completes it, and its Claim in
        /// the quest window gives quest 4.</summary>
        [Fact]
        public void HittingTheIslandsTreeCompletesItsQuestAndTheChainGoesOn()
        {
            // The first root object of the returned scene is expected to hold a child named Tree.
            var tree = HostContinuedGame().GetRootGameObjects()[0].transform.Find("Tree");
            // Quests are read from the container of the SceneContext that sits next to the
            // QuestInstaller.
            var c = UnityEngine.Object.FindObjectOfType<QuestInstaller>().GetComponent<SceneContext>().Container;
            var quest = Give(c, 6);   // quest 3's reward
            GetItem(13000001, 1);
            PlayerEquipManager.Instance.Equip(DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == 13000001));
            // One unit up and 1.5 back along z puts the player before the tree, looking toward +z.
            PersonInput.Instance.transform.position = tree.position + new Vector3(0, 1, -1.5f);   // before it, facing it
            Engine.Frame(2);
            // The touch is pressed for one frame and released: a single tap, which starts one
            // swing.
            CnInputManager.SetButton(UserControl.SCREEN_TOUCH, true);
            Engine.Frame();
            CnInputManager.SetButton(UserControl.SCREEN_TOUCH, false);
            // Thirty frames give the swing time to land on the tree.
            Engine.Frame(30);
            Assert.Equal(QuestState.Complete, quest.State);

            // Opening the window, selecting the quest's view and pressing Claim is the same path a
            // player's taps take.
            UnityEngine.Object.FindObjectOfType<QuestButton>().GetComponent<Button>().onClick.Invoke();
            UnityEngine.Object.FindObjectsOfType<QuestUIView>().Single(v => v.TrackedQuest == quest).GetComponent<Button>().onClick.Invoke();
            UnityEngine.Object.FindObjectOfType<QuestUIInfo>().transform.Find("Claim").GetComponent<Button>().onClick.Invoke();
            Assert.Contains(c.Resolve<QuestGameManager>().ActiveQuests, q => q.ID == 4);
        }

        [Fact]
        public void OpeningAMenuCompletesItsQuest()
        {
            var c = GameScene();
            var quest = Give(c, 10);
            var canvas = new GameObject("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            var tab = new GameObject("InventoryTab").AddComponent<InventoryTabUIController>();   // where the bag opens
            // An empty child list gives the inventory tab nothing further to activate.
            tab.UIControllers = new GALMEZA.Game.UIController[0];
            canvas.UIControllers = new GALMEZA.Game.UIController[] { tab };
            var ui = new GameObject("UI").AddComponent<Game.UI.GameUIManager>();
            ui.UIControllers = new GALMEZA.Game.UIController[] { canvas };
            // Opening the map first leaves quest 10 in progress: only the inventory opening meets
            // it.
            ui.SetActiveController(Game.UI.ControllerNames.GlobalMapController);
            Assert.Equal(QuestState.InProgress, quest.State);
            ui.SetActiveController(Game.UI.ControllerNames.Inventory);
            Assert.Equal(QuestState.Complete, quest.State);
        }

        [Fact]
        public void OwningAWorkbenchCompletesItsQuest()
        {
            var c = GameScene();
            // The workbench's private state list is filled before Engine.Frame starts it, so the
            // workbench event is reported before quest 11 exists.
            Set(new GameObject("Workbench").AddComponent<GameWorkbench>(), "_wbStates", new[] { new WorkbenchState(1, (GameItems.Workbench)1) });
            Engine.Frame();
            var quest = Give(c, 11);   // built before the quest came: the event history counts
            Assert.Equal(QuestState.Complete, quest.State);
        }

        /// <summary>The quest panel scene as it is laid out: the installer with the view prototype and the info panel, the tabs' controller.</summary>
        static (QuestUIController, QuestUIInfo, Transform) QuestPanel()
        {
            // The panel objects are moved into the QuestPanel scene while inactive and have their
            // private fields filled. They are activated only at the end.
            var scene = SceneManager.GetSceneByName("QuestPanel");
            var root = new GameObject("QuestPanel");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            var prototype = new GameObject("QuestView");
            prototype.SetActive(false);
            var view = prototype.AddComponent<QuestUIView>();
            Set(view, "_headerLabel", prototype.AddComponent<Text>());
            Set(view, "_progressBars", new[] { prototype.AddComponent<Slider>() });
            // _states is typed only by its field. Activator creates an empty instance of that type
            // so the view doesn't hold null.
            var states = typeof(QuestUIView).GetField("_states", BindingFlags.Instance | BindingFlags.NonPublic);
            states.SetValue(view, Activator.CreateInstance(states.FieldType));
            // Each slot carries its Image and Text on its own object. The tests read a condition
            // slot's text through GetComponent<Text>.
            QuestInfoSlot Slot()
            {
                var slot = new GameObject("Slot").AddComponent<QuestInfoSlot>();
                Set(slot, "_image", slot.gameObject.AddComponent<Image>());
                return Set(slot, "_countText", slot.gameObject.AddComponent<Text>());
            }
            var info = new GameObject("Info").AddComponent<QuestUIInfo>();
            info.transform.SetParent(root.transform);
            Set(info, "_rewardSlots", new[] { Slot(), Slot() });
            Set(info, "_conditionSlots", new[] { Slot() });
            Set(info, "_questInfo", new GameObject("Phrase").AddComponent<Text>());
            Set(info, "_questName", new GameObject("Name").AddComponent<Text>());
            Set(info, "_enabledContent", new GameObject("Enabled"));
            Set(info, "_disabledContent", new GameObject("Disabled"));
            Set(info, "_rewardButton", new GameObject("Claim").AddComponent<Button>());
            var content = new GameObject("Content").transform;
            content.SetParent(root.transform);
            var controller = new GameObject("Tabs").AddComponent<QuestUIController>();
            controller.transform.SetParent(root.transform);
            Set(controller, "_questViewsContent", content);
            var context = new GameObject("QuestPanelContext");
            SceneManager.MoveGameObjectToScene(context, scene);
            // The installer gets the view prototype and the info panel before SceneContext is
            // added next to it.
            Set(Set(context.AddComponent<QuestUIInstaller>(), "_questViewPrototype", prototype), "_questInfo", info);
            context.AddComponent<SceneContext>();
            // The root is activated last, so the controller and info panel wake with their content
            // already wired.
            root.SetActive(true);
            return (controller, info, content);
        }

        /// <summary>
        /// The ids are sorted so the assertions don't depend on the order the views are created in.
        /// </summary>
        static int[] Listed(Transform content) =>
            content.GetComponentsInChildren<QuestUIView>().Select(v => v.TrackedQuest.ID).OrderBy(id => id).ToArray();

        [Fact]
        public void QuestWindowListsShowsAndClaimsQuests()
        {
            // The panel scene is added to the build before GameScene is asked to load it.
            SceneManager.AddToBuild("QuestPanel");
            var c = GameScene(loadPanel: true);
            var (tabs, info, content) = QuestPanel();
            // Quest 8 is given first and becomes the quest the info panel shows.
            var sleep = Give(c, 8);
            var menu = Give(c, 10);
            Assert.Equal(new[] { 8, 10 }, Listed(content));
            Assert.Same(sleep, info.Quest);
            Assert.Equal("Rest", Get<Text>(info, "_questName").text);
            // The condition slot shows "0/1" because no sleep has happened yet.
            Assert.Equal("0/1", Get<QuestInfoSlot[]>(info, "_conditionSlots")[0].GetComponent<Text>().text);

            content.GetComponentsInChildren<QuestUIView>().Single(v => v.TrackedQuest == menu).BtnShowInfo();
            Assert.Equal("Open your backpack.", Get<Text>(info, "_questInfo").text);
            // Claim stays non-interactable until the quest's condition holds.
            Assert.False(Get<Button>(info, "_rewardButton").interactable);
            c.Resolve<EventAggregator>().ReportEvent("OpenMenu", "PLAYER_CANVAS");
            Assert.True(Get<Button>(info, "_rewardButton").interactable);
            // The menu quest's slider reads 1 once its one condition is met.
            Assert.Equal(1f, content.GetComponentsInChildren<QuestUIView>().Single(v => v.TrackedQuest == menu).GetComponent<Slider>().value);

            // Claiming pays one of item 19000001 and marks quest 10 RewardApplied. Quest 10 drops
            // out of the list, quest 1 appears, and the info panel stays on quest 8.
            info.BtnApplyReward();
            Assert.Equal(1, CountOf(19000001));
            Assert.Equal(QuestState.RewardApplied, menu.State);
            Assert.Equal(new[] { 1, 8 }, Listed(content));   // the wood also started quest 1
            Assert.Same(sleep, info.Quest);
            // Content index 1 lists the claimed quest, 10, alone.
            tabs.SetContent(1);
            Assert.Equal(new[] { 10 }, Listed(content));
        }

        /// <summary>
        /// Reads only non-public instance fields of the runtime type. A missing name gives a null
        /// FieldInfo, which throws on GetValue.
        /// </summary>
        static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void QuestStateAndEventsSurviveSaveAndLoadOnce()
        {
            var c = GameScene(installSave: true);
            new GameObject("~CloudServicesManager").AddComponent<CloudServicesManager>();
            var wood = Give(c, 4);
            GetItem(19000001, 2);
            var done = Give(c, 10);
            c.Resolve<EventAggregator>().ReportEvent("OpenMenu", "PLAYER_CANVAS");
            // Quest 10 is claimed and then removed, so after loading it should appear only in the
            // tracker's completed list.
            c.Resolve<QuestGameManager>().ApplyReward(done);
            c.Resolve<QuestGameManager>().RemoveQuest(done);
            var save = new GameObject("SaveController").AddComponent<SaveController>();
            save.SaveAll(SaveController.GlobalSaveId);

            // Engine.Reset clears the first session before a second GameScene and SaveController
            // load what was saved.
            Engine.Reset();
            SaveController.GlobalSaveId = 99;
            c = GameScene(installSave: true);
            new GameObject("SaveController").AddComponent<SaveController>().LoadAll();   // loads a second time

            var manager = c.Resolve<QuestGameManager>();
            var tracker = c.Resolve<QuestTracker>();
            // The saved quest 4 comes back first, followed by the quests the givers hand out.
            Assert.Equal(new[] { 4, 1, 8 }, manager.ActiveQuests.Select(q => q.ID));   // 1 and 8 came from their givers
            Assert.Equal(new[] { 10 }, tracker.CompletedQuests);
            Assert.Equal(QuestState.RewardApplied, tracker.GetQuest(10).State);
            Assert.True(c.Resolve<EventAggregator>().IsEventRecived("GetItem19000001"));
            GetItem(19000001, 1);
            // Quest 4 was saved at 2 of 3, so one more item completes it. Its count survived the
            // load rather than restarting.
            Assert.Equal(QuestState.Complete, manager.ActiveQuests[0].State);
        }

        [Fact]
        public void QuestTesterActionsDoWhatTheirNamesSay()
        {
            var c = GameScene();
            var tester = new GameObject("QuestTester").AddComponent<QuestTester>();
            c.Inject(tester);
            var manager = c.Resolve<QuestGameManager>();
            var tracker = c.Resolve<QuestTracker>();
            // Sets _questID and invokes the one non-public method whose ContextMenu label matches.
            // Single throws if no label or several labels match.
            void Run(string menu, int id)
            {
                Set(tester, "_questID", id);
                typeof(QuestTester).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == menu).Invoke(tester, null);
            }

            Run("Check giver fail", 8);   // reports Sleep, which quest 8's giver must not have seen
            c.Resolve<EventAggregator>().ReportEvent("OpenMenu", "PLAYER_CANVAS");
            Assert.Empty(manager.ActiveQuests);

            Run("Check giver success", 1);   // quest 1, then those its rewards give, up to 12: a level the tester can't report
            Assert.Empty(manager.ActiveQuests);
            Assert.True(new[] { 1, 3, 6, 4, 2, 14, 5, 11, 7, 16 }.All(tracker.IsComplete));   // 16: any weapon crafted
            Assert.Equal(QuestState.InProgress, tracker.GetQuest(12).State);
            // After the chain from quest 1, the test expects 4 of 19000002, 3 of 19000001 and 55
            // SOFT currency.
            Assert.Equal((4, 3, 55), (CountOf(19000002), CountOf(19000001), Wallet.GetCurrency("SOFT")));

            Run("Check quest", 9);   // tame, then the feeding it gives
            // The tame and feeding chain raises SOFT from 55 to 75 and leaves 4 of item 14000002.
            Assert.Equal((75, 4), (Wallet.GetCurrency("SOFT"), CountOf(14000002)));

            Run("Put quest to active and complete it", 8);
            Assert.Equal(QuestState.Complete, tracker.GetQuest(8).State);

            Give(c, 10);
            // _questID is 0 here. Quest 10, given just before, is the one expected to end up
            // Complete.
            Run("Complete active quests", 0);
            Assert.Equal(QuestState.Complete, tracker.GetQuest(10).State);
        }
    }
}
