/*
 * Completes an attack condition on the first attack whose target ID and weapon ID both appear in
 * the condition's ObjectIDs. It then writes full progress and notifies the quest.
 */
using System;
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class AttackQuestObserver : QuestAbstractObserver
    {
        private AttackSignal _attackSignal;
        private List<int> _targetID;
        private List<int> _weaponID;

        [Inject]
        private void Construct(AttackSignal signal)
        {
            _attackSignal = signal;
            _attackSignal.Listen(OnAttackRecieved);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            // Both fields refer to the same ObjectIDs list, and they stay null until this runs, so
            // an attack signal that arrives earlier throws.
            _targetID = condition.ObjectIDs;
            _weaponID = condition.ObjectIDs;
        }

        void OnDisable()
        {
            _attackSignal.Unlisten(OnAttackRecieved);
        }

        protected override void UpdateQuestState()
        {
            // Skips once the quest or condition is done, so later attacks don't notify the quest
            // again.
            if(IsQuestCompleted() || IsConditionCompleted())
                return;

            WriteProgress(string.Format("{0}/{1}", 1,1));
            WriteProgressPercent(1);
            WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}", _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        void OnAttackRecieved(string action, string targetID, string weaponID)
        {
            // The action is checked first, so other actions never reach int.Parse; non-numeric IDs
            // on an attack throw FormatException.
            if(action != EventConstants.Attack.ATTACK ||
                !_targetID.Contains(int.Parse(targetID)) ||
                !_weaponID.Contains(int.Parse(weaponID)))
            {
                return;
            }
            UpdateQuestState();
        }
    }
}
