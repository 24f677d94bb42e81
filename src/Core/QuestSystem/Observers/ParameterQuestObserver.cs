/*
 * Stores the quest and condition through the base class only; UpdateQuestState has an empty body,
 * so this type writes no progress.
 */
using Core.QuestSystem.Configuration;

namespace Core.QuestSystem.Observers
{
    public class ParameterQuestObserver : QuestAbstractObserver
    {
        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
        }

        protected override void UpdateQuestState()
        {
        }
    }
}
