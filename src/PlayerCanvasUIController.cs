// The player menu canvas; its UIControllers are the tabs (inventory first, craft, shop...).
// It is the panel shown for PLAYER_CANVAS and for Inventory, which shows the inventory tab with its grid.
using GALMEZA.Game;
using Game.UI;

public class PlayerCanvasUIController : UIControllerParent
{
    public override ControllerNames Name
    {
        get { return ControllerNames.PLAYER_CANVAS; }
    }

    public override void SetActive(ControllerNames name)
    {
        SetActive(name == Name || name == ControllerNames.Inventory);
        if (name == ControllerNames.Inventory) SetActiveController<InventoryTabUIController>().SetActiveController<InventoryUIController>();
    }

    public override void OnActivate(bool state)
    {
        if (state && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.OpenBackpack);
    }
}
