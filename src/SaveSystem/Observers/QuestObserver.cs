/*
 * Saves and restores quest progress under "QUEST_OBSERVER". On save it takes a QuestSnapshot of
 * active and completed quests. On load, including the immediate load in the constructor, it copies
 * each saved quest's and condition's AdditionalData onto the tracker's quest objects and restores
 * their state. It then re-adds quests whose reward is not applied to the quest manager and marks
 * the completed IDs in the tracker.
 */
using Core.QuestSystem;
using Core.QuestSystem.Configuration;
using Newtonsoft.Json;
using GALMEZA.Game.SaveLoadModule;
using System.Collections.Generic;

namespace SaveSystem.Observers
{
    public class QuestObserver : AbstractObserver
    {
        private QuestTracker _tracker;
        private QuestGameManager _questManager;
        private QuestSnapshot _snapshot;

        public QuestObserver(QuestTracker tracker, QuestGameManager questManager)
        {
            _tracker = tracker;
            _questManager = questManager;
            OnLoadHandler(SaveController.GlobalSaveId);
        }

        protected override string SAVE_KEY => "QUEST_OBSERVER";

        protected override void OnLoadHandler(int Id)
        {
            if (GlobalGameManager.IsNewGame)
                return;
            var save = SaveController.GetKey<string>(SAVE_KEY, Id);
            if (string.IsNullOrEmpty(save))
                return;
            _snapshot = JsonConvert.DeserializeObject<QuestSnapshot>(save);
            ApplySnapshot();
        }

        protected override void OnSaveHandler(int saveID)
        {
            _snapshot = new QuestSnapshot(_tracker, _questManager);
            SaveController.WriteKey(SAVE_KEY, _snapshot.GetData(), saveID);
        }

        protected override void ApplySnapshot()
        {
            if (_snapshot == null)
                return;
            if (!_snapshot.Quests.IsNullOrEmpty())
            {
                foreach (var questConfig in _snapshot.Quests)
                {
                    var quest = _tracker.GetQuest(questConfig.ID);
                    // Copies into new dictionaries so the tracker's quests share no dictionary
                    // instances with the deserialized snapshot.
                    quest.AdditionalData = new Dictionary<string, string>(questConfig.AdditionalData);
                    // Conditions are matched by position, so the saved quest must list at least as
                    // many conditions as the tracker's quest, in the same order.
                    for (int i = 0; i < quest.Conditions.Count; i++)
                    {
                        quest.Conditions[i].AdditionalData = new Dictionary<string, string>(questConfig.Conditions[i].AdditionalData);
                    }
                    // QuestStates must hold every saved quest ID; QuestSnapshot adds one entry for
                    // each quest it stores.
                    quest.SetState(_snapshot.QuestStates[quest.ID]);
                    // Quests whose reward is already applied get their data back but are not
                    // re-activated.
                    if (quest.State != QuestState.RewardApplied)
                    {
                        _questManager.AddQuest(quest);
                    }
                }
            }
            if (_snapshot.CompletedQuests != null)
            {
                foreach (var questID in _snapshot.CompletedQuests)
                {
                    _tracker.AddQuestToComplete(questID);
                }
            }
        }
    }
}
