/*
 * Modal error and confirmation panel living in its own scene, "ErrorScene", which is loaded
 * additively. Awake records the static instance. CreateInstance loads the scene through a caller's
 * coroutine, and the Instance getter falls back to loading it directly. SetError localizes the
 * text, rewires the Close and Action buttons and shows the panel. The enum overload looks up stock
 * text and turns on the store button for certain types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ErrorDialog : MonoBehaviour
{
    public enum ErrorType
    {
        CantSleep,
        CraftFail,
        Fishing,
        NotEnoughtMoney,
        CantPlace,
        EmptyCraftRecepie,
        HookLosed,
        VideoFailed,
        ShopSure,
        CraftSkip,
        RewardNotReady,
        IslandLoad,
        ServicesNotConnected,
        NotEnoughtCrystalls
    }

    [SerializeField]
    private static ErrorDialog _instance;
    /// <summary>
    /// Non-null while the asynchronous scene load is running; it blocks a second concurrent load.
    /// </summary>
    private static IEnumerator _enumerator;

    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _messageText;
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject ActionButton;
    [SerializeField]
    private GameObject CloseButton;
    [SerializeField]
    private GameObject StoreButton;

    static UnityAction pz;

    /// <summary>
    /// Stock message per type; the type name is used as the title. Both are looked up under the
    /// "Error." localization category.
    /// </summary>
    private Dictionary<ErrorType, string> errorString = new Dictionary<ErrorType, string>() {
        { ErrorType.CantSleep, "You can sleep only at night."},
        { ErrorType.Fishing, "You can't go fishing here."},
        { ErrorType.NotEnoughtMoney, "Not enough money!"},
        { ErrorType.CantPlace, "This object should be combined!"},
        { ErrorType.CraftFail, "Not enough resources! Do you wanna get it? Ads will be shown!"},
        { ErrorType.EmptyCraftRecepie, "Select what you want to craft."},
        { ErrorType.HookLosed, "Fishing failed. You lost a hook."},
        { ErrorType.VideoFailed, "Video failed to load."},
        { ErrorType.ShopSure, "Are you sure you want to buy this?"},
        { ErrorType.CraftSkip, "Are you sure you want to spend 5 GOLD to skip?"},
        { ErrorType.RewardNotReady,"Reward video not yet available."},
        { ErrorType.IslandLoad,"Island was loaded."},
        { ErrorType.ServicesNotConnected,"Connect with your Google Play Services account to be able to make purchases."},
        { ErrorType.NotEnoughtCrystalls,"Not enough crystals!"},
    };

    /// <summary>
    /// Types whose dialog also offers the store button.
    /// </summary>
    private List<ErrorType> _showWithStore = new List<ErrorType>
    {
        ErrorType.NotEnoughtMoney,
        ErrorType.CraftFail, 
        ErrorType.CraftSkip,
        ErrorType.NotEnoughtCrystalls
    };

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Static code cannot start coroutines, so the caller supplies the MonoBehaviour that runs the
    /// load. onComplete runs once the scene has loaded.
    /// </summary>
    public static void CreateInstance(MonoBehaviour hand, Action onComplete = null)
    {
        if (!HasInstance && _enumerator == null)
        {
            _enumerator = Creating(onComplete);
            hand.StartCoroutine(_enumerator);
        }
    }

    static IEnumerator Creating(Action onComplete)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync("ErrorScene", LoadSceneMode.Additive);

        yield return operation;
        // Cleared after loading so that a later call can load again if the instance has gone.
        _enumerator = null;

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Default Close handler, used when no cancel action is given; it hides the panel through
    /// Instance.
    /// </summary>
    private UnityAction _closePanelAction = () =>
    {
        ErrorDialog.Instance.SetActive(false);
    };


    public static ErrorDialog Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ErrorDialog>();
            }

            if (_instance == null)
            {
                Debug.Log("Error Dialog Not Found Loading Scene");
                SceneManager.LoadScene("ErrorScene", LoadSceneMode.Additive);
                _instance = FindObjectOfType<ErrorDialog>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        // Each awakened dialog overwrites the static, so the last one to wake becomes Instance.
        _instance = this;
    }

    /// <summary>
    /// Close listeners are always replaced. Action listeners are replaced only when an action is
    /// given, otherwise the button is hidden. The store button is hidden here, and the enum
    /// overload re-enables it afterwards.
    /// </summary>
    public void SetError(string title, string message, UnityAction action = null, UnityAction canselAction = null)
    {
        message = Localization.GetValueWithinCategory("Error.", message);
        title = Localization.GetValueWithinCategory("Error.", title);

        //clear
        RemoveListeners(CloseButton);

        CloseButton.SetActive(true);
        CloseButton.GetComponent<Button>().onClick.AddListener(canselAction == null ? _closePanelAction : canselAction);

        _messageText.text = message;
        _titleText.text = title;

        if (action != null)
        {
            RemoveListeners(ActionButton);
            ActionButton.SetActive(true);
            ActionButton.GetComponent<Button>().onClick.AddListener(action);
        }
        else
        {
            ActionButton.SetActive(false);
        }

        if (StoreButton != null)
            StoreButton.SetActive(false);

        SetActive(true);
    }

    public void SetError(ErrorType error, UnityAction action = null, UnityAction canselAction = null)
    {
        string message;
        // A missing entry leaves message null and logs an error, but the dialog is still shown
        // with the type name as its title.
        errorString.TryGetValue(error, out message);
        if (string.IsNullOrEmpty(message))
            Debug.LogError("Cant Get Text By ErrorType: " + error.ToString());

        SetError(error.ToString(), message, action , canselAction);

        // Must run after SetError, because SetError hides the store button.
        if (StoreButton != null)
            StoreButton.SetActive(_showWithStore.Contains(error));
    }

    /// <summary>
    /// Returns this so it can be chained after a SetError call.
    /// </summary>
    public ErrorDialog SetStoreButton(bool isActive)
    {
        if (StoreButton != null)
            StoreButton.SetActive(isActive);

        return this;
    }

    private void RemoveListeners(GameObject go)
    {
        go.GetComponent<Button>().onClick.RemoveAllListeners();
    }

    public void SetActive(bool state)
    {
        panel.SetActive(state);
    }

    /// <summary>
    /// Opens the shop tab, fills its slots and then hides the dialog; it does nothing when there is
    /// no GameUIManager.
    /// </summary>
    public void Btn_visitStore()
    {
        if (!Game.UI.GameUIManager.Instance)
            return;

        Game.UI.GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>()
            .SetActiveController<GameUI.Shop.GameShopUIController>()
            .CreateShopSlots();

        SetActive(false);
    }
}
