using System.Collections.Generic;
using System.Reflection;
using GameUI;
using GameUI.Quest;
using Newtonsoft.Json;
using SaveSystem.Observers;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Section G: the event history behind the quest conditions and the quest window button.</summary>
    public class QuestsTests : GameTest
    {
        // The bindings of the game scene's installer (GameSceneInstaller): the aggregator and its five signals.
        static DiContainer GameSceneContainer()
        {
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
            var aggr = c.Resolve<EventAggregator>();
            var fired = new List<string>();
            c.Resolve<EventAggregatorSignal>().Listen(fired.Add);

            c.Resolve<CraftSignal>().Fire(EventConstants.Craft.CRAFT_OBJECT, "12", "1");
            c.Resolve<CraftSignal>().Fire(EventConstants.Craft.CRAFT_OBJECT, "12", "3");
            c.Resolve<AttackSignal>().Fire(EventConstants.Attack.ATTACK, "5", "9");
            c.Resolve<InventorySignal>().Fire(EventConstants.Inventory.GET_ITEM, "7", "2");
            c.Resolve<PlayerSignal>().Fire(EventConstants.Player.SLEEP, "8");
            aggr.ReportEvent(EventConstants.UI.OPEN_MENU);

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

            var root = new GameObject("QuestRoot");
            root.SetActive(false);
            var proxy = new GameObject("QuestPanel").AddComponent<QuestUIProxy>();
            typeof(QuestUIProxy).GetField("_questRoot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(proxy, root);

            button.BtnShowUI();
            Assert.True(root.activeSelf);
        }
    }
}
