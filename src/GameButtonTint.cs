/*
 * A GameButton that colors its Button's target graphic with TintColor when its state is on and
 * with Color when it is off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GameButtonTint : GameButton
{
    [SerializeField] public Color Color;
    [SerializeField] public Color TintColor = Color.white;

    public override bool state
    {
        set
        {
            _state = value;
            Button.targetGraphic.color = value ? TintColor : Color;
        }
    }

    [ContextMenu("Init")]
    protected override void Init()
    {
        Button = GetComponent<Button>();
        // The Button's transition is turned off so that it does not override the color set by
        // state.
        Button.transition = Selectable.Transition.None;
    }
}
