namespace Core.QuestSystem.Observers
{
    /// <summary>A harvest comes as the items it gets (QuestTester pushes "GetItem" for it): counted as GetItem counts them.</summary>
    public class HarvesterQuestObserver : GetItemQuestObserver
    {
    }

}
