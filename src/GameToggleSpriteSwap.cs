/*
 * Swaps a Toggle's image between ActiveSprite and InactiveSprite whenever its value changes, then
 * raises OnButtonClick. Init, run from the editor Reset or the context menu, turns off the
 * Toggle's built-in transitions and takes the current sprite as the inactive one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent (typeof(Toggle))]
public class GameToggleSpriteSwap : MonoBehaviour
{
    public Toggle Toggle;
    public Image TargetGraphic;
    public Sprite ActiveSprite = null;
    public Sprite InactiveSprite = null;

    public event Action<GameToggleSpriteSwap> OnButtonClick;

    private void Awake()
    {
        if(Toggle)
            Toggle.onValueChanged.AddListener(OnClick);
    }

    /// <summary>
    /// state is the Toggle's new isOn value, so this runs when the toggle turns off as well as when
    /// it turns on.
    /// </summary>
    private void OnClick(bool state)
    {
        TargetGraphic.sprite = state ? ActiveSprite : InactiveSprite;
        OnButtonClick?.Invoke(this);
    }

    private void Reset()
    {
        Init();
    }

    [ContextMenu("Init")]
    private void Init()
    {
        Toggle = GetComponent<Toggle>();
        Toggle.toggleTransition = Toggle.ToggleTransition.None;
        Toggle.transition = Selectable.Transition.None;
        // Uses the Image on this same object, not the Toggle's graphic; ActiveSprite must be set
        // in the inspector.
        TargetGraphic = GetComponent<Image>();
        InactiveSprite = TargetGraphic.sprite;
    }
}
