// What a quest condition waits for (QuestCondition.QuestAction, by name or number from the quest JSON).
namespace Core.QuestSystem
{
    public enum ActionType
    {
        Attack,
        Craft,
        Eat,
        Feed,
        Equip,
        HasItem,
        OpenMenu,
        GetItem,
        Place,
        Sleep,
        Tame,
        HasWorkbench,
        Level,
        Unlock,
        Harvest,
        Parameter,
        Use,
        Timer
    }
}
