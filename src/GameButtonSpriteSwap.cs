/*
 * A GameButton that shows ActiveSprite when its state is on and InactiveSprite when it is off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GameButtonSpriteSwap : GameButton
{
    public Image TargetGraphic;
    public Sprite ActiveSprite;
    public Sprite InactiveSprite;

    public override bool state
    {
        set
        {
            _state = value;
            TargetGraphic.sprite = value ? ActiveSprite : InactiveSprite;
        }
    }

    [ContextMenu("Init")]
    protected override void Init()
    {
        // Run from the editor Reset or the context menu. It switches off the Button's own
        // transition and takes the target graphic's current sprite as the inactive one.
        Button = GetComponent<Button>();
        Button.transition = Selectable.Transition.None;
        TargetGraphic = Button.targetGraphic as Image;
        // ActiveSprite is not set here and must be assigned in the inspector.
        InactiveSprite = TargetGraphic.sprite;

    }
}
