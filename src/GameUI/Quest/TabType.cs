// Tabs of the quest panel; SetContent(int) casts the tab index.
namespace GameUI.Quest
{
    public enum TabType
    {
        Active = 0,
        Completed = 1
    }
}
