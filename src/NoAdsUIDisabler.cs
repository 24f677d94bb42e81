/*
 * Hides its game object while ads are disabled: Start applies the current flag, and the change
 * event updates it after that.
 */
using UnityEngine;
using GALMEZA.Plugins.Advertise.Appodeal;

public class NoAdsUIDisabler : MonoBehaviour 
{
    void Start()
    {
        SetActiveUI(AdvertiseManager.IsAdsDisabled);
    }

    void OnEnable()
    {
        AdvertiseManager.OnAdsDisableChange += SetActiveUI;
    }

    void OnDisable()
    {
        AdvertiseManager.OnAdsDisableChange -= SetActiveUI;
    }

    void SetActiveUI(bool state)
    {
        gameObject.SetActive(!state);
    }
}
