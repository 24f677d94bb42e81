// A quest config in play. Its conditions are its own copies, so the observers' progress
// ("progress", "progress_percent", "c_complete") never reaches the loaded config.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.QuestSystem.Configuration;

namespace Core.QuestSystem
{
    public class QuestUnit : QuestConfig
    {
        private const string TITLE_KEY = "TITLE";
        private const string PHRASE_KEY = "PHRASE";
        private const string COMPLETE_KEY = "c_complete";

        public event Action OnValuesUpdate;

        public QuestState State { get; private set; }

        public QuestUnit(QuestConfig config)
        {
            ID = config.ID;
            IsRepeatable = config.IsRepeatable;
            Rewards = config.Rewards;
            // Each condition gets a new AdditionalData dictionary, or an empty one when the
            // config's is null. QuestAction and ObjectIDs are the config's own references, and so
            // are Rewards and LocalizationKeys.
            Conditions = config.Conditions.Select(c => new QuestCondition
            {
                QuestAction = c.QuestAction,
                ObjectIDs = c.ObjectIDs,
                AdditionalData = new Dictionary<string, string>(c.AdditionalData ?? new Dictionary<string, string>())
            }).ToList();
            AdditionalData = new Dictionary<string, string>(config.AdditionalData);
            LocalizationKeys = config.LocalizationKeys;
        }

        public void SetState(QuestState state)
        {
            State = state;
            // Listeners are notified on every call, even when the state is unchanged.
            OnValuesUpdate?.Invoke();
        }

        public bool IsComplete(QuestCondition condition)
        {
            string value;
            // Only the exact string "1" counts as complete; a missing key or another value such as
            // "true" is incomplete.
            return condition.AdditionalData.TryGetValue(COMPLETE_KEY, out value) && value == "1";
        }

        /// <summary>Called by the observers after they wrote a condition's progress.</summary>
        public void UpdateProgress()
        {
            // Only an InProgress quest moves to Complete here. All is true for an empty list, so
            // an InProgress quest with no conditions completes on its first call. State is set
            // directly, so OnValuesUpdate fires just once, below, whether or not it changed.
            if (State == QuestState.InProgress && Conditions.All(IsComplete))
                State = QuestState.Complete;
            OnValuesUpdate?.Invoke();
        }

        public string GetTitle()
        {
            return GetLocalizationKey(TITLE_KEY);
        }

        public string GetPhrase()
        {
            return GetLocalizationKey(PHRASE_KEY);
        }

        /// <summary>Mean of the conditions' progress, 0..1.</summary>
        public float GetProgress()
        {
            // With no conditions, progress is 0 while InProgress and 1 in any other state.
            if (Conditions.Count == 0)
                return State == QuestState.InProgress ? 0f : 1f;
            // A complete condition counts 1. For example, one complete, one at "0.5" and one with
            // no entry give (1 + 0.5 + 0) / 3 = 0.5.
            return Conditions.Sum(c => IsComplete(c) ? 1f : GetPercent(c)) / Conditions.Count;
        }

        private static float GetPercent(QuestCondition condition)
        {
            string value;
            float percent;
            // A missing or unparsable value counts as 0, and parsing follows the current culture's
            // number format.
            if (!condition.AdditionalData.TryGetValue("progress_percent", out value) || !float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out percent))
                return 0f;
            // Parsed values are clamped, so 1.7 gives 1 and -0.2 gives 0.
            return Math.Max(0f, Math.Min(1f, percent));
        }

        private string GetLocalizationKey(string key)
        {
            string value;
            // A null dictionary or a missing key yields an empty string, never null.
            return LocalizationKeys != null && LocalizationKeys.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
