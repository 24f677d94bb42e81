/*
 * Adds a description text to SimpleUISlot; SetDescription and Clear skip it when no Text is
 * assigned, and Clear empties it after the base reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class DesciptedUISlot : SimpleUISlot
{
    [Header("Description")]
    public Text Description;

    public void SetDescription(string text)
    {
        if (Description)
        {
            Description.text = text;
        }
    }

    public override void Clear()
    {
        base.Clear();
        if (Description)
        {
            Description.text = string.Empty;
        }
    }
}
