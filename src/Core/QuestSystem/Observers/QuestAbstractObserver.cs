/*
 * Base for quest observers. It holds the quest and condition being watched and gives subclasses
 * helpers that read and write string entries in the condition's AdditionalData, which is where all
 * progress is kept. The keys "progress", "progress_percent" and "c_complete" are written here or
 * by subclasses. SetObservableQuest must run before any helper, since each helper dereferences the
 * stored condition.
 */
using UnityEngine;
using Core.QuestSystem.Configuration;

namespace Core.QuestSystem.Observers
{
    public abstract class QuestAbstractObserver : MonoBehaviour
    {
        protected QuestUnit _observableQuest;
        protected QuestCondition _observableCondition;

        protected QuestAbstractObserver()
        {
        }

        public virtual void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            _observableQuest = quest;
            _observableCondition = condition;
        }

        protected virtual void SetInitialProgress()
        {
            // Default 0/1 progress for one-step conditions; counting subclasses call this and then
            // overwrite "progress" with their own target.
            WriteProgress($"{0}/{1}");
            WriteProgressPercent(0);
        }

        protected string GetAdditionalValue(string key, string defaultValue)
        {
            var value = defaultValue;
            // When the key is missing, the default is inserted so that later reads and saves see
            // it.
            if (_observableCondition.AdditionalData.TryGetValue(key, out value))
                return value;
            value = defaultValue;
            _observableCondition.AdditionalData.Add(key, value);
            return value;
        }

        protected void WriteProgressPercent(float percentValue)
        {
            // float.ToString formats with the current culture, so the stored text depends on it.
            WritePair("progress_percent", percentValue.ToString());
        }

        protected void WriteProgress(string progress)
        {
            WritePair("progress", progress);
        }

        protected void WritePair(string key, string value)
        {
            if (_observableCondition.AdditionalData.ContainsKey(key))
                _observableCondition.AdditionalData[key] = value;
            else
                _observableCondition.AdditionalData.Add(key, value);
        }

        protected bool IsQuestCompleted()
        {
            // The non-short-circuit | is used, but both sides are plain comparisons, so the result
            // matches ||.
            return _observableQuest.State == QuestState.Complete | _observableQuest.State == QuestState.RewardApplied;
        }

        protected bool IsConditionCompleted()
        {
            return _observableQuest.IsComplete(_observableCondition);
        }

        protected abstract void UpdateQuestState();
    }
}
