/*
 * Runs in-app purchasing as a self-creating singleton. Enabling it subscribes to the billing
 * client's connection event, and Start then asks the client to connect; the result is only logged.
 * Purchased goods come in as ShopBalance records, and Activate matches each one by ShopKey
 * substring to a reward action in acts. The other static methods open the soft or hard currency
 * shop and show a not-enough-currency dialog that leads there.
 */
using System.Collections.Generic;
using System.Linq;

using Game.DataBase;
using GameUI.Shop;

using SA.Common.Pattern;

using UnityEngine;
using UnityEngine.Events;

using Debug = UnityEngine.Debug;




public class ShopManager : AutoSingletonMonoBehaviour<ShopManager>
{
    #region events

    private static System.Action KeepConnect;

    private static UnityAction errEvent;
    private static UnityAction okEvent;
    #endregion

    #region Singleton metods

    
    /// <summary>
    /// Logs both the billing and Google Play connection states, but returns only the billing
    /// client's state.
    /// </summary>
    public static bool IsConected
    {
        get
        {
            Debug.Log("PurcaseClient: " + UM_InAppPurchaseManager.Client.IsConnected + " GP_Servicies: " + GooglePlayConnection.Instance.IsConnected);
            return UM_InAppPurchaseManager.Client.IsConnected;
        }
    }

    #endregion

    public void OnEnable()
    {
        // Paired with the removal in OnDisable. Unity calls OnEnable before Start, so the handler
        // is attached before the first Connect.
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
    }

    

    public void OnDisable()
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
    }



    void Start ()
    {
        CallConnect();

    }

    
    public void CallConnect()
    {
        UM_InAppPurchaseManager.Client.Connect();
    }

    void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        if (result.isSuccess)
        {
            Debug.Log("[ShopManager] -> Connected");
        }
        else
        {
            Debug.Log("[ShopManager] -> Failed to connect: " + result.message);
        }
    }

    #region Activators

    /// <summary>
    /// Reward for each purchase tag, matched as a substring of ShopKey. Each action reads ItemId
    /// and ItemCount as it needs; INVENTORY_SLOT always adds one SLOT whatever ItemCount is, and
    /// PREM_ACC also turns ads off.
    /// </summary>
    public static Dictionary<string, System.Action<ShopBalance>> acts = new Dictionary<string, System.Action<ShopBalance>>()
    {
        {"NO_ADS", (balance) => { GALMEZA.Plugins.Advertise.Appodeal.AdvertiseManager.IsAdsDisabled = true; } },
        {"ADD_ITEM",(balance) => 
        {  GALMEZA.Patterns.Singleton<DataBaseManager>.Instance.AddInventoryRecordNoLimit(new InventoryRecord
        {
                   Id = balance.ItemId,
                   Name = DataBaseManager.IdToName(balance.ItemId),
                   Count = balance.ItemCount,
        });
        } },
        {"INVENTORY_SLOT",(balance) => 
        {
            Wallet.AddCurrency("SLOT", 1);
        } },
        {"PREM_ACC", (balance) =>
        {
            SingletonMonoBehaviour<PlayerLevelManager>.Instance.ExperienceRate = 2f;
            GALMEZA.Plugins.Advertise.Appodeal.AdvertiseManager.IsAdsDisabled = true;
        } },
        {"TIME_CRYSTAL", (balance) =>
        {
            Wallet.AddCurrency("SOFT", balance.ItemCount);
        } },
        {"ADS_CRYSTAL", (balance) =>
        {
            // SOFT is credited only when the rewarded ad success event fires, so buying 10 adds 10
            // crystals after the ad, not at activation.
            GALMEZA.Plugins.Advertise.Appodeal.RewardedAdListener.OnRewardSuccess += () => {
                Wallet.AddCurrency("SOFT", balance.ItemCount);
            };
           
            AutoSingletonMonoBehaviour<GALMEZA.Plugins.Advertise.Appodeal.AdvertiseManager>.Instance.RequestAds(128, GALMEZA.Plugins.Advertise.Appodeal.AdvertiseManager.ShowFailBehavior.ShowOnLoad);
        } },
        {"BUY_GOLD", (balance) =>
        {
            Wallet.AddCurrency("GOLD", balance.ItemCount);

        } },

    };

    /// <summary>
    /// An empty array only logs an error; otherwise each entry is activated in array order.
    /// </summary>
    public static void Activate(ShopBalance[] keys)
    {
        if(keys.Length == 0)
        {
            Debug.LogError("No Actions found");
        }

        foreach (var shopBalance in keys)
        {
            Activate(shopBalance);
        }
    }

    public static void Activate(ShopBalance key)
    {
        if(key == null)
        {
            Debug.LogWarning("Nod Added.");
            return;
        }

        // Takes the first acts key, in dictionary enumeration order, that occurs inside ShopKey,
        // and the match is case-sensitive. A ShopKey of PACK_BUY_GOLD_500 selects BUY_GOLD; a key
        // matching no tag leaves act null, so nothing is granted or reported.
        var act = acts.Keys.FirstOrDefault(x => key.ShopKey.Contains(x));

        if (!string.IsNullOrEmpty(act))
        {
            GoogleAnalyticsService.SendTransaction(key.ShopKey, "Shop", string.Empty, 0f, 0f, 0f);
            Debug.Log("[ShopManager] -> Activate: | " + act + " | " + key.ItemId);
            acts[act].Invoke(key);
        }
    }

    #endregion


    public static void OpenSoftShop()
    {
        Game.UI.GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>()
               .SetActiveController<GameUI.Shop.GameShopUIController>()
               .CreateSlots(3);
        // Unlike OpenHardShop, this also hides the error dialog that SetSoftError shows.
        ErrorDialog.Instance.SetActive(false);
    }
    public static void SetSoftError()
    {
        if (!Game.UI.GameUIManager.Instance)
        {
            Debug.LogWarning("[ShopManager] cant call error. GameUIManager == NULL");
            return;
        }

        // When no dialog exists yet, one is created with SetSoftError handed along, and nothing is
        // shown on this call.
        if (!ErrorDialog.HasInstance)
        {
            ErrorDialog.CreateInstance(Instance, SetSoftError);
            return;
        }

        ErrorDialog.Instance.SetError("You have not enought crystalls!", "Do you wanna visit shop to get it?", OpenSoftShop, null);
    }

    public static void OpenHardShop()
    {
        Game.UI.GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>()
               .SetActiveController<GameUI.Shop.GameShopUIController>()
               .CreateShopSlots();
    }

    public static void SetHardError()
    {
        if (!Game.UI.GameUIManager.Instance)
        {
            Debug.LogWarning("[ShopManager] cant call error. GameUIManager == NULL");
            return;
        }

        if (!ErrorDialog.HasInstance)
        {
            ErrorDialog.CreateInstance(Instance, SetHardError);
            return;
        }

        ErrorDialog.Instance.SetError("You have not enought gold!", "Do you wanna visit shop to get it?", OpenHardShop, null);
    }

}
