/*
 * Makes a set of GameButtons act as a radio group, where clicking one turns it on and the others
 * off. Init subscribes to each button's click, and Drop unsubscribes and turns every button off.
 */
using UnityEngine;

public class GameButtonGroup : MonoBehaviour
{
    [SerializeField] private bool InitOnAwake = true;

    private GameButton[] _gameButtonSpriteSwap;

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
            _gameButtonSpriteSwap = gameObject.GetComponentsInChildren<GameButton>();
        else
            _gameButtonSpriteSwap = gameButtons;


        // Each Init call adds one handler per button, so one Drop undoes exactly one Init.
        for (var i = 0; i < _gameButtonSpriteSwap.Length; i++)
        {
            _gameButtonSpriteSwap[i].OnButtonClick += SetActiveToggle;
        }
    }

    public void Drop()
    {
        if (_gameButtonSpriteSwap == null) return;
        
        for (var i = 0; i < _gameButtonSpriteSwap.Length; i++)
        {
            _gameButtonSpriteSwap[i].OnButtonClick -= SetActiveToggle;
            _gameButtonSpriteSwap[i].state = false;
        }
    }

    /// <summary>
    /// Example with three buttons: clicking the second leaves the states [false, true, false].
    /// Clicking a button that is already on flips it off in OnClick, and then the group turns it
    /// back on.
    /// </summary>
    public void SetActiveToggle(GameButton gameToggleSpriteSwap)
    {
        for (var i = 0; i < _gameButtonSpriteSwap.Length; i++)
        {
            _gameButtonSpriteSwap[i].state = gameToggleSpriteSwap == _gameButtonSpriteSwap[i];
        }
    }
}
