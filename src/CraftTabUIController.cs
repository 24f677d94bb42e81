// The craft tab of the player canvas. Its button's badge counts the new recipes and is cleared
// when the tab is opened.
using GALMEZA.Game;

public class CraftTabUIController : UIController
{
    public GameButtonIndicator ButtonIndicator;

    public override void OnActivate(bool state)
    {
        if (state && ButtonIndicator) ButtonIndicator.Indicate(null);
        if (state && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.OpenCraft);
    }
}
