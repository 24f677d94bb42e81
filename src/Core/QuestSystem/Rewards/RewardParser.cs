// Turns a reward entry of the quest data (its RewardType and value) into the RewardItem kind that applies it.
using Zenject;

namespace Core.QuestSystem.Rewards
{
    public class RewardParser
    {
        [Inject]
        private DiContainer _container = null;

        public RewardItem GetReward(string rewardType, object value)
        {
            switch (rewardType)
            {
                case QuestReward.TYPE:
                    return new QuestReward(value, _container);
                case ItemReward.TYPE:
                    return new ItemReward(value);
                case CurrencyReward.TYPE:
                    return new CurrencyReward(value);
            }
            UnityEngine.Debug.LogError("[RewardParser] Unknown reward type: " + rewardType);
            return null;
        }
    }
}
