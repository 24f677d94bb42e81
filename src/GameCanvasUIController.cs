// The gameplay canvas, holding the HUD and the player's controls (joystick, touch pad, attack
// and use buttons). It is the panel shown for GAME_CANVAS, for Gameplay and while placing a building (BuildController:
// its build panel's Rotate, Accept and Cancel).
using GALMEZA.Game;
using Game.UI;
using UnityEngine;

public class GameCanvasUIController : UIController
{
    public GameObject Hud;
    public PlayerControllsUIController UserControlls;

    public override ControllerNames Name
    {
        get { return ControllerNames.GAME_CANVAS; }
    }

    public override void SetActive(ControllerNames name)
    {
        SetActive(name == Name || name == ControllerNames.Gameplay || name == ControllerNames.BuildController);
    }

    public override void OnActivate(bool state)
    {
        if (state && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.OpenHud);
    }
}
