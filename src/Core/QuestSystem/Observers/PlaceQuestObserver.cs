/*
 * Counts "PlaceItem" player actions on the condition's target IDs and flags the condition complete
 * once the configured "Count" is reached. The running total lives in the condition's
 * AdditionalData, so it is saved and restored with the quest rather than held in a field.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class PlaceQuestObserver : QuestAbstractObserver
    {
        private PlayerSignal _playerSignal;
        private List<int> _targetObjectID;
        private int _placeTargetCount;

        [Inject]
        void Construct(PlayerSignal signal)
        {
            _playerSignal = signal;
            _playerSignal.Listen(OnPlayerActionHandler);
        }

        void OnDisable()
        {
            _playerSignal.Unlisten(OnPlayerActionHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _targetObjectID = condition.ObjectIDs;
            // A missing "Count" defaults to 0, so the first placement already meets the value >=
            // target check.
            _placeTargetCount = int.Parse(GetAdditionalValue("Count", "0"));
            SetInitialProgress();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            WriteProgress($"{0}/{_placeTargetCount}");
        }

        protected override void UpdateQuestState()
        {
            // After completion, further placements are ignored and no more increments are stored.
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            var key = $"o_place{_targetObjectID}";
            var placeValue = GetAdditionalValue(key, "0");
            var value = int.Parse(placeValue);
            // Example: with stored 0 and target 2, the first placement stores 1 and writes "1/2"
            // and 0.5. The second writes "2/2", 1 and c_complete.
            value = value + 1;
            WritePair(key, value.ToString());
            WriteProgress($"{value}/{_placeTargetCount}");
            WriteProgressPercent((float)value / _placeTargetCount);
            if (value >= _placeTargetCount)
            {
                WritePair("c_complete", "1");
            }
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnPlayerActionHandler(string action, string value)
        {
            if (action != "PlaceItem")
                return;
            // The signal value is the placed object's ID, and text that int.Parse cannot read
            // throws.
            var id = int.Parse(value);
            if (!_targetObjectID.Contains(id))
                return;
            UpdateQuestState();
        }
    }
}
