/*
 * Makes a set of GameButtons act as a radio group, where clicking one turns it on and the others
 * off. Init subscribes to each button's click, and Drop unsubscribes and turns every button off.
 */
using UnityEngine;

public class GameButtonGroup : MonoBehaviour
{
    [SerializeField] private bool InitOnAwake = true;

    private GameButton[] _gameButtons;

    private void Awake()
    {
        if(InitOnAwake)
            Init();
    }

    public void Init(GameButton[] gameButtons = null)
    {
        // Without an explicit array it takes the GameButtons on this object and its active
        // children at the time of the call.
        if (gameButtons == null)
            _gameButtons = gameObject.GetComponentsInChildren<GameButton>();
        else
            _gameButtons = gameButtons;


        // Each Init call adds one handler per button, so one Drop undoes exactly one Init.
        for (var i = 0; i < _gameButtons.Length; i++)
        {
            _gameButtons[i].OnButtonClick += SetActiveToggle;
        }
    }

    public void Drop()
    {
        if (_gameButtons == null) return;
        
        for (var i = 0; i < _gameButtons.Length; i++)
        {
            _gameButtons[i].OnButtonClick -= SetActiveToggle;
            _gameButtons[i].state = false;
        }
    }

    /// <summary>
    /// Example with three buttons: clicking the second leaves the states [false, true, false].
    /// Clicking a button that is already on flips it off in OnClick, and then the group turns it
    /// back on.
    /// </summary>
    public void SetActiveToggle(GameButton clickedButton)
    {
        for (var i = 0; i < _gameButtons.Length; i++)
        {
            _gameButtons[i].state = clickedButton == _gameButtons[i];
        }
    }
}
