// Names of the UI controllers that UIControllerParent switches between.
namespace Game.UI
{
    public enum ControllerNames
    {
        None,
        GAME_CANVAS,
        PLAYER_CANVAS,
        Gameplay,
        Inventory,
        BuildController,
        GlobalMapController,
        GameOverUIController,
        PlayerControllsUIController,
        SettingsUIController
    }
}
