// A reward that gives the next quest; value = its quest ID.
using System;
using Zenject;

namespace Core.QuestSystem.Rewards
{
    public class QuestReward : RewardItem
    {
        public const string TYPE = "Quest";

        private readonly DiContainer _container;

        public QuestReward(object value, DiContainer container)
        {
            RewardType = TYPE;
            // The value is converted at construction, so a numeric string such as "42" works like
            // a number, and a non-numeric one throws here rather than on apply.
            _value = Convert.ToInt32(value);
            _container = container;
        }

        public override void ApplyReward()
        {
            // The tracker is resolved at apply time, and GiveQuest skips a quest that is already
            // completed.
            _container.Resolve<QuestTracker>().GiveQuest((int)_value);
            IsRewardApplied = true;
        }
    }
}
