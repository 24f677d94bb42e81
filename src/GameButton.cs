/*
 * An abstract toggle button: a click flips its state and raises OnButtonClick. Subclasses decide
 * what state looks like through the state setter and how they configure themselves in Init, which
 * Unity's editor Reset message runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class GameButton : MonoBehaviour
{
    public Button Button;
    
    protected bool _state;
    public abstract bool state { set; }

    private void Awake()
    {
        // The listener is added only if Button is already assigned when Awake runs.
        if (Button)
            Button.onClick.AddListener(OnClick);
    }

    public virtual event Action<GameButton> OnButtonClick;

    public void OnClick()
    {
        // The subclass setter must store _state, or every click sets the same value.
        state = !_state;
        OnButtonClick?.Invoke(this);
    }
    
    protected abstract void Init();
    
    public virtual void Reset()
    {
        Init();
    }
}
