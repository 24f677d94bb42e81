// The inventory tab of the player canvas (inventory grid, farm slot...). Its button's badge
// counts the new items and is cleared when the tab is opened.
using GALMEZA.Game;

public class InventoryTabUIController : UIControllerParent
{
    public GameButtonIndicator ButtonIndicator;

    public override void OnActivate(bool state)
    {
        if (state && ButtonIndicator) ButtonIndicator.Indicate(null);
        if (state && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.OpenInventory);
    }
}
