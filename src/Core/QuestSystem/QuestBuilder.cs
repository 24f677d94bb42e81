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
            var quest = new QuestUnit(config);
            quest.Rewards = new List<RewardItem>(parsedRewards);
            return quest;
        }
    }
}
