/*
 * Shows the Google Play player's icon while connected and hides its panel otherwise, checking
 * every frame.
 */
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class GPConnectionIndicator : MonoBehaviour
{
    public Image icon;
    public GameObject iconPanel;
    private int i;

    void Update()
    {
        if (!icon)
            return;
        if (!iconPanel)
            return;

        // Dropping the sprite on disconnect makes the next connection convert the icon again.
        // Conversion happens only while the sprite is null, not on every frame.
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            icon.sprite = null;
        }

        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED && icon.sprite == null)
        {
            if (Singleton<GooglePlayManager>.Instance.player.icon)
            {
                icon.sprite = SA_UnityExtensions.ToSprite(Singleton<GooglePlayManager>.Instance.player.icon);
            }
        }

        iconPanel.SetActive(icon.sprite != null);
    }
}
