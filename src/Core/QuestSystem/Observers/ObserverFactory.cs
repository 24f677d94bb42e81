/*
 * Builds the quest observer that matches a condition's action type, each on its own new
 * GameObject, and hands it the quest. Zenject's container creates the component, so its injected
 * Construct method runs and subscribes to signals before SetObservableQuest is called. That order
 * lets observers that check already-received events or current state, such as workbench, level and
 * held items, finish setup at once. Harvest conditions get HarvesterQuestObserver, which counts
 * exactly as GetItem does.
 */
using Core.QuestSystem.Configuration;
using UnityEngine;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public sealed class ObserverFactory
    {
        [Inject]
        private DiContainer _container = null;

        /// <summary>
        /// objName names the new GameObject. The method returns null for an action type with no
        /// matching case, and since the GameObject is created before the switch it exists even
        /// then.
        /// </summary>
        public QuestAbstractObserver GetObserver(QuestCondition condition, QuestUnit quest, string objName)
        {
            QuestAbstractObserver observer = null;
            var go = new GameObject(objName);
            switch (condition.QuestAction)
            {
                case ActionType.Attack:
                    observer = _container.InstantiateComponent<AttackQuestObserver>(go);
                    break;
                case ActionType.Craft:
                    observer = _container.InstantiateComponent<CraftQuestObserver>(go);
                    break;
                case ActionType.Eat:
                    observer = _container.InstantiateComponent<EatQuestObserver>(go);
                    break;
                case ActionType.Feed:
                    observer = _container.InstantiateComponent<FeedQuestObserver>(go);
                    break;
                case ActionType.Equip:
                    observer = _container.InstantiateComponent<EquipQuestObserver>(go);
                    break;
                case ActionType.HasItem:
                    observer = _container.InstantiateComponent<HasItemQuestObserver>(go);
                    break;
                case ActionType.OpenMenu:
                    observer = _container.InstantiateComponent<OpenMenuQuestObserver>(go);
                    break;
                case ActionType.GetItem:
                    observer = _container.InstantiateComponent<GetItemQuestObserver>(go);
                    break;
                case ActionType.Place:
                    observer = _container.InstantiateComponent<PlaceQuestObserver>(go);
                    break;
                case ActionType.Sleep:
                    observer = _container.InstantiateComponent<SleepQuestObserver>(go);
                    break;
                case ActionType.Tame:
                    observer = _container.InstantiateComponent<TameQuestObserver>(go);
                    break;
                case ActionType.HasWorkbench:
                    observer = _container.InstantiateComponent<HasWorkbenchObserver>(go);
                    break;
                case ActionType.Level:
                    observer = _container.InstantiateComponent<LevelQuestObserver>(go);
                    break;
                case ActionType.Unlock:
                    observer = _container.InstantiateComponent<UnlockQuestObserver>(go);
                    break;
                // Harvest reuses GetItem counting through its empty subclass, so harvests are
                // credited from the "GetItem" inventory events they produce.
                case ActionType.Harvest:
                    observer = _container.InstantiateComponent<HarvesterQuestObserver>(go);
                    break;
                // The Parameter, Unlock and Timer observers only store the quest and condition;
                // their UpdateQuestState bodies are empty, so they write no progress.
                case ActionType.Parameter:
                    observer = _container.InstantiateComponent<ParameterQuestObserver>(go);
                    break;
                case ActionType.Use:
                    observer = _container.InstantiateComponent<UseQuestObserver>(go);
                    break;
                case ActionType.Timer:
                    observer = _container.InstantiateComponent<TimerQuestObserver>(go);
                    break;
            }
            // Setup runs only after injection, so observers can rely on their signal and
            // aggregator fields inside SetObservableQuest.
            if (observer != null)
                observer.SetObservableQuest(quest, condition);
            return observer;
        }
    }
}
