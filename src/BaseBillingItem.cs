/*
 * Base of a shop product tile: a tile shows a product of Ultimate Mobile or of Google Play's
 * product list; BillingItem fills its texts and icon.
 */
using UnityEngine;

public class BaseBillingItem : MonoBehaviour
{
    public virtual void InitProduct(UM_InAppProduct product)
    {
    }

    public virtual void InitProduct(GoogleProductTemplate gpt, Sprite sprite = null)
    {
    }
}
