/*
 * Shows or hides a badge on a button. Non-empty text shows it with that text, while null or empty
 * hides it. Showing a badge raises the static OnSetActive with this indicator's Name, so any
 * listener learns which one lit up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GameButtonIndicator : MonoBehaviour
{
    public enum IndicatorNames
    {
        PlayerUI_Inventory,
        PlayerUI_Craft,
        PlayerUI_Shop, 
        PlayerMenu
    }
    
    [SerializeField] private GameObject IndicatorBackground;
    [SerializeField] private Text IndicatorField;

    public IndicatorNames Name;

    public static event Action<IndicatorNames> OnSetActive;

    public void Indicate(string str = null)
    {
        IndicatorBackground.SetActive(!string.IsNullOrEmpty(str));
        IndicatorField.text = str;

        // Hiding a badge raises no event.
        if (!string.IsNullOrEmpty(str) && OnSetActive != null) OnSetActive(Name);
    }
}
