// Progress of a quest; saved as a number in QUEST_OBSERVER, so new quests start at InProgress (0).
namespace Core.QuestSystem
{
    public enum QuestState
    {
        InProgress,
        Complete,
        RewardApplied
    }
}
