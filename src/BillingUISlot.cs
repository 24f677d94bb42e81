/*
 * A priced slot that can ask for confirmation before its click runs. AskConfirm either shows the
 * confirm buttons in place of the description or, when DoAsk is false, clicks at once. Unswer
 * brings the description back and clicks only when passed true.
 */
using UnityEngine;
using UnityEngine.UI;

public class BillingUISlot : DesciptedUISlot
{
    [Header("Price")]
    public Text Price;
    public Image CoinsImage;
    public GameObject _confirmButtons;

    public bool DoAsk = true;
    public void SetActiveCoinsImage(bool state)
    {
        CoinsImage.enabled = state;
    }
    public void SetPrice(string text)
    {
        if (Price)
        {
            Price.text = text;
        }
    }

    public override void Clear()
    {
        base.Clear();
        if (Price)
        {
            Price.text = string.Empty;
        }
        if (CoinsImage)
        {
            SetActiveCoinsImage(false);
        }
        // Passing false hides the confirm buttons without running the click, and DoAsk goes back
        // to asking.
        Unswer(false);
        DoAsk = true;
    }

    public void AskConfirm()
    {
        if (DoAsk)
        {
            _confirmButtons.SetActive(true);
            Description.gameObject.SetActive(false);
        }
        else
        {
            Unswer(true);
        }
    }
    public void Unswer(bool state)
    {
        _confirmButtons.SetActive(false);
        Description.gameObject.SetActive(true);
        if (state) Click();
    }
}
