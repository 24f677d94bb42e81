/*
 * Counts eat actions on any of a condition's target object IDs and marks the condition complete
 * once the count reaches the configured target. Zenject calls Construct to subscribe to player
 * signals. The factory then calls SetObservableQuest, which reads the IDs and the required "Count"
 * and writes the starting "0/N" progress. Each matching "Eat" signal runs UpdateQuestState, which
 * bumps a counter kept in the condition's AdditionalData, so progress lives in that dictionary
 * rather than in fields.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class EatQuestObserver : QuestAbstractObserver
    {
        private PlayerSignal _playerSignal;
        private List<int> _targetObjectID;
        private int _eatTargetCount;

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
            // "Count" is read by indexing AdditionalData directly rather than through
            // GetAdditionalValue, so a condition without that entry throws here instead of getting
            // a default.
            _eatTargetCount = int.Parse(condition.AdditionalData["Count"]);
            SetInitialProgress();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            WriteProgress($"{0}/{_eatTargetCount}");
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            var key = $"o_eat{_targetObjectID}";
            var eatValue = GetAdditionalValue(key, "0");
            var value = int.Parse(eatValue);
            // Example: a stored 2 with target 3 becomes 3, so progress reads "3/3", the percent is
            // 1 and c_complete is written.
            value = value + 1;
            WritePair(key, value.ToString());
            WriteProgress($"{value}/{_eatTargetCount}");
            WriteProgressPercent((float)value / _eatTargetCount);
            if (value >= _eatTargetCount)
            {
                WritePair("c_complete", "1");
            }
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnPlayerActionHandler(string action, string value)
        {
            if (action != "Eat")
                return;
            // The signal value is the eaten object's ID, and text that int.Parse cannot read
            // throws.
            var id = int.Parse(value);
            if (!_targetObjectID.Contains(id))
                return;
            UpdateQuestState();
        }
    }
}
