/*
 * Shop entry view that copies a product's description, name, price and image into its optional UI
 * fields after the base class has set up the product.
 */
using UnityEngine;
using UnityEngine.UI;

public class BillingItem : BaseBillingItem
{
    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Text description;

    [SerializeField]
    private Image itemImage;

    /// <summary>
    /// Each field is tested with Unity's object check, so a prefab may leave any text or image
    /// unassigned.
    /// </summary>
    public override void InitProduct(UM_InAppProduct product)
    {
        base.InitProduct(product);

        if (description)
            description.text = product.Description;

        if (nameText)
            nameText.text = product.DisplayName;
        
        if (priceText)
            priceText.text = product.LocalizedPrice;

        if (itemImage)
            itemImage.sprite = product.Texture.ToSprite();
    }

    public override void InitProduct(GoogleProductTemplate gpt, Sprite sprite = null)
    {
        base.InitProduct(gpt, sprite);

        if (description)
        {
            description.text = gpt.Description;
        }

        if (nameText)
        {
            nameText.text = gpt.Title;
        }

        if (priceText)
        {
            priceText.text = gpt.LocalizedPrice;
        }

        // The image always takes the passed sprite, so with the default argument it is set to
        // null.
        if (itemImage)
        {
            itemImage.sprite = sprite;
        }
    }
}
