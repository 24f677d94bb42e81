/*
 * Build-mode panel whose Accept and Cansel actions forward to the BuildController singleton and
 * whose label shows the current construction name.
 */
using UnityEngine.UI;
using UnityEngine;
using GALMEZA.Game;
using GALMEZA.Patterns;
using Game;
using Game.UI;

public class BuildingUIController : UIController
{
    public Text currentObjectID;
    public int _currentOjbectId = 0;
    public string _currentConstructionName = string.Empty;

    public string CurrentConstructionName
    {
        get
        {
            return _currentConstructionName;
        }
        // Keeps the label text in step with the stored name each time the name is set.
        set
        {
            _currentConstructionName = value;
            if (currentObjectID)
            {
                currentObjectID.text = _currentConstructionName.ToString();
            }
        }
    }

    public void Cansel()
    {
        Singleton<BuildController>.Instance.TurnOff();
    }

    public void Accept()
    {
        Singleton<BuildController>.Instance.AcceptPlaceItem();
    }

    /// <summary>
    /// Key under which this panel is selected; the Constructions action in ContextMenuUIController
    /// switches to it.
    /// </summary>
    public override ControllerNames Name
    {
        get { return ControllerNames.BuildController; }
    }
}
