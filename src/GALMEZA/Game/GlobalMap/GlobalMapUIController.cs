// The global-map panel. Showing it turns the map camera on (GlobalMapController.SetActive) and raises
// OnMapOpen; hiding it turns the player's camera back on.
using System;
using Game.UI;

namespace GALMEZA.Game.GlobalMap
{
    public class GlobalMapUIController : UIController
    {
        public static event Action OnMapOpen;

        public override ControllerNames Name
        {
            get
            {
                return ControllerNames.GlobalMapController;
            }
        }

        public override void OnActivate(bool state)
        {
            if (GlobalMapController.Instance)
                GlobalMapController.Instance.SetActive(state);

            if (state && OnMapOpen != null)
                OnMapOpen();
        }
    }
}
