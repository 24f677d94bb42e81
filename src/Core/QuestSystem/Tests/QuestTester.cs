/*
 * Editor context-menu actions that drive quests through the game's own signals instead of real
 * play. Each action picks a quest or giver by _questID and adds quests to QuestGameManager.
 * PushConditionEvent turns every condition into the signal or event that real gameplay would send,
 * so the quest system's listeners update progress as they would in play. Check(int) then applies
 * rewards and removes quests in a loop, and that loop also handles quests that become active along
 * the way.
 */
using UnityEngine;
using Zenject;

namespace Core.QuestSystem.Tests
{
    public class QuestTester : MonoBehaviour
    {
        /// <summary>
        /// Quest or giver id that the menu actions work on, set in the inspector.
        /// </summary>
        [SerializeField] private int _questID;

        [Inject] private QuestGameManager _qGameManager;
        [Inject] private QuestTracker _questTracker;
        [Inject] private EventAggregator _eventAggr;

        #region [Signals]

        [Inject] private PlayerSignal _playerSignal;
        [Inject] private CraftSignal _craftSignal;
        [Inject] private InventorySignal _invSignal;
        [Inject] private AttackSignal _attackSignal;
        #endregion

        /// <summary>
        /// Reports only the triggers whose expected value is false, so the giver gets the opposite
        /// of what it waits for.
        /// </summary>
        [ContextMenu("Check giver fail")]
        private void CheckGiverFail()
        {
            var giver = _questTracker.GetGiver(_questID) as Core.QuestSystem.QuestGivers.AutoQuestGiver;
            foreach (var item in giver.Triggers)
            {
                if (!item.Value)
                {
                    _eventAggr.ReportEvent(item.Key);
                }
            }
            var quest = _questTracker.GetQuest(giver.QuestID);
            QuestHelper.Log("Failed giver state checked");
        }

        /// <summary>
        /// Reports the triggers expected to be true, then runs the full completion loop for the
        /// giver's quest unless the tracker already marks it complete.
        /// </summary>
        [ContextMenu("Check giver success")]
        private void CheckGiver()
        {
            var giver = _questTracker.GetGiver(_questID) as Core.QuestSystem.QuestGivers.AutoQuestGiver;
            foreach (var item in giver.Triggers)
            {
                if (item.Value)
                {
                    _eventAggr.ReportEvent(item.Key);
                }
            }
            if (_questTracker.IsComplete(giver.QuestID))
            {
                QuestHelper.Log("can't add quest because it's already complete");
                return;
            }
            var quest = _questTracker.GetQuest(giver.QuestID);

            QuestHelper.Log("success giver state checked");
            Check(giver.QuestID);
        }

        [ContextMenu("Check quest")]
        private void Check()
        {
            Check(_questID);
        }

        /// <summary>
        /// Adds the quest and fires events for its conditions, but does not apply rewards or remove
        /// it, so the quest stays active.
        /// </summary>
        [ContextMenu("Put quest to active and complete it")]
        private void PutQuestAndCompleteIt()
        {
            QuestUnit quest = _questTracker.GetQuest(_questID);
            _qGameManager.AddQuest(quest);

            foreach (var condition in quest.Conditions)
            {
                PushConditionEvent(quest, condition);
            }
        }

        /// <summary>
        /// Fires condition events for every active quest without applying rewards or removing
        /// anything.
        /// </summary>
        [ContextMenu("Complete active quests")]
        private void CompleteActiveQuests()
        {
            foreach (var item in _qGameManager.ActiveQuests)
            {
                foreach (var condition in item.Conditions)
                {
                    PushConditionEvent(item, condition);
                }
            }
        }

        private void Check(int questID)
        {
            QuestUnit quest = _questTracker.GetQuest(questID);

            _qGameManager.AddQuest(quest);

            // Caps the loop at 30 passes, so a chain that keeps adding quests cannot run forever.
            int counter = 30;
            // Each pass takes the first active quest. Anything still in ActiveQuests after a
            // removal, including quests added meanwhile, is handled by later passes.
            while (_qGameManager.ActiveQuests.Count > 0)
            {
                quest = _qGameManager.ActiveQuests[0];

                foreach (var condition in quest.Conditions)
                {
                    PushConditionEvent(quest, condition);
                }

                _qGameManager.ApplyReward(quest);
                foreach (var item in quest.Rewards)
                {
                }

                QuestHelper.Log("COMPLETE QUEST id:{0}", quest.ID);
                // Removing the quest is what shrinks ActiveQuests. Without this step the loop
                // would repeat the same quest until the counter runs out.
                _qGameManager.RemoveQuest(quest);
                counter--;
                if (counter <= 0) break;
            }
            QuestHelper.Log("test complete");
        }

        /// <summary>
        /// Maps each condition action to the signal or event that game code sends for that action;
        /// action types without a case send nothing. AdditionalData values are strings and are
        /// parsed where a number or enum is needed.
        /// </summary>
        private void PushConditionEvent(QuestUnit quest, Core.QuestSystem.Configuration.QuestCondition condition)
        {
            switch (condition.QuestAction)
            {
                case ActionType.Craft:
                    // With a Category entry the object ids are ignored. The category name is
                    // parsed into an ItemTypes value, and one random balance record of that type
                    // is reported as crafted, with Count passed as the third argument.
                    if (condition.AdditionalData.ContainsKey("Category"))
                    {
                        var cat = (Game.DataBase.ItemTypes)System.Enum.Parse(typeof(Game.DataBase.ItemTypes), condition.AdditionalData["Category"]);
                        var list = DataBaseManager.BalanceDataBase.GetRecords<UltimateData, UltimateData>(x => UltimateDataService.ToItemType(x.Id) == (int)cat);
                        _craftSignal.Fire("CompleteCraft", list.PeekRandom().Id.ToString(), condition.AdditionalData["Count"]);
                    }
                    else
                    {
                        foreach (var id in condition.ObjectIDs)
                        {
                            _craftSignal.Fire("CompleteCraft", id.ToString(), condition.AdditionalData["Count"]);

                        }
                    }

                    break;
                case ActionType.Place:
                    // Fires once per object id for each unit of Count. For example, Count "3" with
                    // two ids sends six PlaceItem signals.
                    for (int i = 0; i < int.Parse(condition.AdditionalData["Count"]); i++)
                    {
                        foreach (var id in condition.ObjectIDs)
                        {
                            _playerSignal.Fire("PlaceItem", id.ToString());
                        }
                    }
                    break;

                case ActionType.Eat:
                    // Same pattern as Place: Eat is sent Count times for each id.
                    for (int i = 0; i < int.Parse(condition.AdditionalData["Count"]); i++)
                    {
                        foreach (var id in condition.ObjectIDs)
                        {
                            _playerSignal.Fire("Eat", id.ToString());
                        }
                    }
                    break;
                case ActionType.Feed:
                    _playerSignal.Fire("Feed", string.Empty);
                    break;
                case ActionType.Sleep:
                    _playerSignal.Fire("Sleep", string.Empty);
                    break;

                case ActionType.HasWorkbench:
                    foreach (var id in condition.ObjectIDs)
                    {
                        // The payload joins id and level with a pipe, so id 12 with Level "2"
                        // sends "12|2".
                        _craftSignal.Fire("AddWorkbench", id.ToString() + "|" + condition.AdditionalData["Level"].ToString(), string.Empty);
                    }
                    break;
                case ActionType.GetItem:
                    foreach (var id in condition.ObjectIDs)
                    {
                        _invSignal.Fire("GetItem", id.ToString(), condition.AdditionalData["Count"]);
                    }
                    break;
                case ActionType.Equip:
                    foreach (var id in condition.ObjectIDs)
                    {
                        _invSignal.Fire("EquipItem", id.ToString(), "");
                    }
                    break;
                case ActionType.Attack:
                    // Needs at least two object ids; the first and second are sent as separate
                    // arguments.
                    _attackSignal.Fire("Attack", condition.ObjectIDs[0].ToString(), condition.ObjectIDs[1].ToString());
                    break;
                case ActionType.Tame:
                    foreach (var id in condition.ObjectIDs)
                    {
                        _playerSignal.Fire("Tame", id.ToString());
                    }
                    break;
                case ActionType.OpenMenu:
                    _eventAggr.ReportEvent("OpenMenu", condition.AdditionalData["Name"]);
                    break;
                case ActionType.HasItem:
                    foreach (var id in condition.ObjectIDs)
                    {
                        // Writes the items straight into inventory data with no capacity limit and
                        // then fires GetItem, so both the stored inventory and the signal's
                        // listeners see the item.
                        GALMEZA.Patterns.Singleton<DataBaseManager>.Instance.AddInventoryRecordNoLimit(new Game.DataBase.InventoryRecord
                        {
                            Count = int.Parse(condition.AdditionalData["Count"]),
                            Id = id
                        });
                        _invSignal.Fire("GetItem", id.ToString(), condition.AdditionalData["Count"]);
                    }
                    break;
                case ActionType.Harvest:
                    foreach (var id in condition.ObjectIDs)
                    {
                        // Harvest is simulated with the same GetItem signal that GetItem
                        // conditions use.
                        _invSignal.Fire("GetItem", id.ToString(), condition.AdditionalData["Count"]);
                    }
                    break;
            }
        }
    }
}
