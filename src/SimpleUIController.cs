/*
 * Concrete UIController that adds nothing of its own and reports None as its Name.
 */
using GALMEZA.Game;
using UnityEngine;

public class SimpleUIController : UIController {
    public override Game.UI.ControllerNames Name
    {
        get
        {
            return Game.UI.ControllerNames.None;
        }
    }
}
