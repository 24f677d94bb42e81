/*
 * Base reward with virtual hooks for display text, sprite name, stored value and applying the
 * reward. The base versions return placeholders and do nothing, so subclasses supply the real
 * behavior.
 */
using Newtonsoft.Json;


namespace Core.QuestSystem.Rewards
{
    public class RewardItem
    {
        [JsonProperty] //Make it serializable
        protected object _value { get; set; }

        public string RewardType;
        public bool IsRewardApplied { get; protected set; }

        public virtual string GetInfo() { return "dummy info"; }

        public virtual object GetValue() { return _value; }
        public virtual string GetSprite() { return string.Empty; }

        public virtual void ApplyReward() {}
    }
}
