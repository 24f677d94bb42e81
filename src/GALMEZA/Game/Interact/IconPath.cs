// Which interaction icon an interactable shows (matched against InteractionController.IconPaths).
namespace GALMEZA.Game.Interact
{
    public enum IconPath
    {
        TakeIcon,
        CollarIcon,
        FeedIcon,
        WorkbenchIcon,
        SleepIcon,
        BoatIcon,
        Plant,
        XMass
    }
}
