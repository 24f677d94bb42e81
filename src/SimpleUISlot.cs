/*
 * A general UI slot with optional text, icon, fill bar, background and tier border, whose clicks
 * go to a callback with stored data. Init sets the visible content and marks the slot filled.
 * Clear resets the border, content, interactability, callback and colours and marks the slot
 * empty. Click passes OnClickData to OnClick, or logs when no callback is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SimpleUISlot : MonoBehaviour
{
    [SerializeField]
    private Text SlotText;

    [SerializeField]
    public Image SlotImage;

    [SerializeField]
    private Image FillImage;
    [SerializeField]
    private Color _fillColor;

    [SerializeField]
    private Button _button;

    /// <summary>
    /// Passed as the argument to OnClick when the slot is clicked.
    /// </summary>
    public object OnClickData;

    public Color FillColor
    {
        get
        {
            return _fillColor;
        }
        set
        {
            _fillColor = value;
            // Needs FillImage to be assigned, because the setter pushes the colour straight to it.
            FillImage.color = _fillColor;
        }
    }

    [Header("Background")]
    [SerializeField]
    private Image BackgroundImage;

    [Header("Tir border")]
    [SerializeField]
    private Image _border;

    [Header("Border")]
    public Color[] TirColors = new Color[11] { Color.white,
        Color.grey + Color.green,
        Color.grey + Color.yellow,
        Color.grey + Color.cyan,
        Color.grey + Color.blue + Color.cyan / 2,
        Color.grey + Color.blue,
        Color.grey + Color.magenta,
        Color.grey + Color.red + Color.grey / 3,
        Color.grey + Color.red + Color.grey / 2,
        Color.grey + Color.red,
        Color.grey + Color.black,};

    private bool _isEmpty;


    public void SetFill(float fillAmount = 0,Color color = default(Color))
    {
        // A zero amount hides the fill. color defaults to (0,0,0,0), so a call that passes only an
        // amount leaves the fill transparent.
        FillImage.enabled = fillAmount != 0;
        FillImage.fillAmount = fillAmount;
        FillImage.color = color;
    }
    public void SetInteractable(bool state)
    {
        _button.interactable = state;
        // Also forces the ColorTint transition, so the disabled state shows as a tint.
        _button.transition = Selectable.Transition.ColorTint;
    }
    /// <summary>
    /// With all defaults, text, icon and fill are hidden and the icon colour is transparent, yet
    /// the slot is still marked as not empty.
    /// </summary>
    public void Init(   string text = "",
                        Sprite sprite = null,
                        Color color = default(Color),
                        float fillAmount = 0)
    {

        _isEmpty = false;
        if (FillImage)
        {
            FillImage.enabled = fillAmount != 0;
            FillImage.fillAmount = fillAmount;
        }

        if (SlotText)
        {
            SlotText.enabled = !String.IsNullOrEmpty(text);
            SlotText.text = text;
        }
        // SlotImage is used without a null check, so it must be assigned.
        SlotImage.enabled = sprite != null;
        SlotImage.sprite = sprite;
        SlotImage.color = color;
    }

    public event Action<object> OnClick;

    public void SetCallback(object onClickData, Action<object> onClickCallback)
    {
        // Replaces every earlier subscriber rather than adding one.
        OnClick = onClickCallback;
        OnClickData = onClickData;
    }
    public void SetCallback(object onClickData)
    {
        // Changes only the data; the existing callback stays.
        OnClickData = onClickData;
    }
    public void Click()
    {
        if (OnClick != null)
        {
            OnClick(OnClickData);
        }
        else
        {
            Debug.Log("Slot Click Not Inited");
        }
    }

    public void SetLocked(bool state)
    {
        
    }
    public void SetTextAligment(TextAnchor ta)
    {
        if (SlotText)
        {
            SlotText.alignment = ta;
        }
    }
    public void SetTextColor(Color color)
    {
        if (SlotText)
        {
            SlotText.color = color;
        }
    }
    /// <summary>
    /// Resets TirColors from the context menu.
    /// </summary>
    [ContextMenu("DefaultColor")]
    public void DefaultColor()
    {
        TirColors = new Color[11] { Color.white,
        Color.grey + Color.green,
        Color.grey + Color.yellow,
        Color.grey + Color.cyan,
        Color.blue + Color.cyan / 2,
        Color.grey + Color.blue,
        Color.grey + Color.magenta,
        Color.grey + Color.red + Color.grey / 3,
        Color.grey + Color.red + Color.grey / 2,
        Color.grey + Color.red,
        Color.grey + Color.black,};
    }

    public Color BackdroundColor
    {
        set
        {
            if (BackgroundImage)
                BackgroundImage.color = value;
        }
    }

    /// <summary>
    /// The colour is applied only when the border is enabled; its default is transparent black.
    /// </summary>
    public void Border(bool state,Color color = new Color())
    {
        if(_border) {
            _border.enabled = state;
            if(!state) return;
            _border.color = color;
        }
    }

    public bool IsEmpty { get { return _isEmpty; } }

    public virtual void Clear()
    {
        Border(false);
        // Init sets _isEmpty to false, so the slot is marked empty only after this call.
        Init();
        SetInteractable(true);
        OnClick = null;
        OnClickData = null;
        _isEmpty = true;

        SetTextColor(Color.white);
        BackdroundColor = Color.white;
    }
}
