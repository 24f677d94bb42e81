/*
 * The player's input hub, on the player. A press on the touch pad (CnControls button
 * "Screen Touch") is a tap: OnClicked gets its screen position (attack, interaction, boat). The
 * "Use" button raises onUse; the HUD's run toggle calls OnSetRun and a crouch control
 * OnSetCrouch, which hand the state on to onSetRun/onSetCrouch.
 */
using System;
using CnControls;
using UnityEngine;

public class UserControl : SingletonMonoBehaviour<UserControl>
{
    public const string SCREEN_TOUCH = "Screen Touch";
    public const string USE = "Use";

    public static event Action<Vector3> OnClicked;
    public static event Action onUse;
    public static event Action<bool> onSetCrouch;
    public static event Action<bool> onSetRun;

    void Update()
    {
        if (CnInputManager.GetButtonDown(SCREEN_TOUCH) && OnClicked != null)
            OnClicked(CnInputManager.GetButtonPossition(SCREEN_TOUCH));

        if (CnInputManager.GetButtonDown(USE) && onUse != null)
            onUse();
    }

    public void OnSetRun(bool state)
    {
        if (onSetRun != null)
            onSetRun(state);
    }

    public void OnSetCrouch(bool state)
    {
        if (onSetCrouch != null)
            onSetCrouch(state);
    }
}
