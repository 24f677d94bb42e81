/*
 * Plain data holders for shop entries, purchase payloads and discount coupons, with no logic of
 * their own.
 */
using UnityEngine;

public class ShopPivot
{
    public int ShopId { get; set; }
    public string ShopName { get; set; }
    public int Cost { get; set; }
    public bool MultipleBuy { get; set; }
    public string Description { get; set; }
}

public class ShopBalance
{
    public int ShopId { get; set; }
    //item id that have to be added
    public int ItemId { get; set; }
    public int ItemCount { get; set; }
    public float Chance { get; set; }
    /// <summary>
    /// ShopManager.Activate looks for one of its acts keys inside this string to pick the reward.
    /// </summary>
    public string ShopKey { get; set; }
}

public class ShopCoupon
{
    public float Discount { get; set; }
    public string DisplayDiscount { get; set; }
    public string DisplayName { get; set; }

    public System.DateTime ActivatedTime;
}
