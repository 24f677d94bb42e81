/*
 * Counts crafted items toward a target for one quest condition, matching either listed item IDs
 * or, when no IDs are given, an item category. Each matching CompleteCraft signal stores its
 * count. UpdateQuestState then adds that count to the saved progress, clamps it to the target, and
 * writes progress text, percent and a completion flag before notifying the quest.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Game.DataBase;
using UnityEngine;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class CraftQuestObserver : QuestAbstractObserver
    {
        private enum TrackState
        {
            Item,
            Category,
        }

        private CraftSignal _craftSignal;
        private List<int> _targetObjectID;
        private int _craftTargetCount;
        private int _craftedCount;
        private ItemTypes _targetCategory;
        private TrackState _trackState;

        [Inject]
        void Construct(CraftSignal signal)
        {
            _craftSignal = signal;
            _craftSignal.Listen(OnCraftHandler);
        }

        void OnDisable()
        {
            _craftSignal.Unlisten(OnCraftHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);

            // Without object IDs the target is a category read from the "Category" entry,
            // defaulting to None; Enum.Parse throws on a name ItemTypes lacks. Otherwise
            // _trackState keeps its default, Item.
            if(condition.ObjectIDs.IsNullOrEmpty())
            {
                _trackState = TrackState.Category;
                _targetCategory = (ItemTypes)System.Enum.Parse(typeof(ItemTypes),GetAdditionalValue("Category", ItemTypes.None.ToString()));
            }
            else
            {
                _targetObjectID = condition.ObjectIDs;
            } 
            // A "Count" entry is required; without it the indexer throws KeyNotFoundException.
            _craftTargetCount = int.Parse(condition.AdditionalData["Count"]);
            SetInitialProgress();
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;

            var key = "o_craft" + _targetObjectID;
            var progressPart = GetAdditionalValue(key, "0");

            int progress = int.Parse(progressPart);

            // Example: saved "2", crafted 3 and target 4 give Clamp(5, 0, 4) = 4, which is written
            // as "4/4" with percent 1 and c_complete set.
            progress = Mathf.Clamp(progress + _craftedCount, 0, _craftTargetCount);

            // Reset so that each craft count is added only once.
            _craftedCount = 0;
            WritePair(key, progress.ToString());
            WriteProgress(string.Format("{0}/{1}", progress, _craftTargetCount));
            WriteProgressPercent((float)progress/_craftTargetCount);

            if(progress >= _craftTargetCount)
            {
               WritePair("c_complete", "1"); 
            }

            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}", _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            // Shows "0/N" for the target count after the base setup.
            WriteProgress(string.Format("{0}/{1}", 0, _craftTargetCount));
        }

        private void OnCraftHandler(string action, string id, string count)
        {
            if(action != EventConstants.Craft.CRAFT_OBJECT)
                return;
            
            var itemId = int.Parse(id);
            switch (_trackState)
            {
                case TrackState.Item:
                    {
                        if (!_targetObjectID.Contains(itemId))
                            return;
                        break;
                    }
                case TrackState.Category:
                    {
                        if (itemId.ToItemType() != _targetCategory)
                            return;
                        break;
                    }
            }
            // Each event sets the count rather than adding to it; UpdateQuestState consumes it
            // right away.
            _craftedCount = int.Parse(count);
            UpdateQuestState();
        }
    }
}
