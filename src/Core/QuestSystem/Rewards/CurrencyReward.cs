// A reward paid to the Wallet; value = {"Code": currency code such as "SOFT", "Count": amount}.
using Newtonsoft.Json.Linq;

namespace Core.QuestSystem.Rewards
{
    /// <summary>
    /// Code and Count are read once at construction, and the raw value object is kept in _value.
    /// </summary>
    public class CurrencyReward : RewardItem
    {
        public const string TYPE = "Currency";

        private readonly string _code;
        private readonly int _count;

        public CurrencyReward(object value)
        {
            RewardType = TYPE;
            _value = value;
            var data = JToken.FromObject(value);
            _code = (string)data["Code"];
            // A missing "Count" makes this int cast throw, while a missing "Code" leaves _code
            // null.
            _count = (int)data["Count"];
        }

        public override string GetInfo() { return _count.ToString(); }

        public override string GetSprite() { return _code; }

        public override void ApplyReward()
        {
            // IsRewardApplied is set only after AddCurrency returns, so an exception from the
            // wallet leaves it false.
            Wallet.AddCurrency(_code, _count);
            IsRewardApplied = true;
        }
    }
}
