/*
 * Colors a toggle's label by its state, using Color when the toggle is on and TintColor when it is
 * off. OnValidate and Reset keep the label right in the editor, and Start adds a listener so that
 * value changes at runtime recolor it.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Toggle))]
public class TintedToggle : MonoBehaviour
{
    [SerializeField] private Toggle ToggleButton;
    [SerializeField] private Graphic Label;
    [SerializeField] private Color Color;
    [SerializeField] private Color TintColor = Color.white;

    private void OnValidate()
    {
        Setup();
    }

    private void Reset()
    {
        // Reset takes the first Text among this object's active children as the label.
        Label = GetComponentInChildren<UnityEngine.UI.Text>();
        ToggleButton = GetComponent<Toggle>();

        Label.color = ToggleButton.isOn ? Color : TintColor;
    }

    private void Setup()
    {
        Label.color = ToggleButton.isOn ? Color : TintColor;
    }

    private void Start()
    {
        ToggleButton.onValueChanged.AddListener(b => { Label.color = b ? Color : TintColor; });
    }
}
