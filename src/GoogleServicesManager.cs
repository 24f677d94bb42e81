/*
 * Google services helper of the debug panel: lists the Google accounts of the device.
 */
using SA.Common.Pattern;
using UnityEngine;

public class GoogleServicesManager : SingletonMonoBehaviour<GoogleServicesManager>
{
    public void LoadAvalibleAccs()
    {
        var accounts = Singleton<GooglePlayManager>.Instance.DeviceAccounts;
        Debug.Log("[GoogleServicesManager] -> Accounts: " + accounts.Count);
        foreach (var account in accounts)
            Debug.Log("[GoogleServicesManager] -> " + account);
    }
}
