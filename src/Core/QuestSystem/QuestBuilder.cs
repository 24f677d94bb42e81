/*
 * Turns a quest config into a QuestUnit after converting each reward entry through RewardParser,
 * using the entry's type and value.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Core.QuestSystem.Rewards;

namespace Core.QuestSystem
{
    public class QuestBuilder
    {
        private RewardParser _rewardParser;

        public QuestBuilder(RewardParser parser)
        {
            _rewardParser = parser;
        }

        public QuestUnit GetQuest(QuestConfig config)
        {
            var parsedRewards = new List<RewardItem>();
            foreach (var rewardItem in config.Rewards)
            {
                var reward = _rewardParser.GetReward(rewardItem.RewardType, rewardItem.GetValue());
                parsedRewards.Add(reward);
            }
            // Overwrites the rewards list on the passed config itself, so the caller's config
            // object holds the parsed rewards afterwards.
            config.Rewards = new List<RewardItem>(parsedRewards);
            var quest = new QuestUnit(config);
            return quest;
        }
    }
}
