// Replaces the app store behind in-app purchases: every purchase is declined unless a test approves
// it, and a product has a price only when a test gives it one.
using System.Collections.Generic;
using UnityEngine;

public static class AppStore
{
    private static Dictionary<string, string> s_prices = new Dictionary<string, string>();
    private static HashSet<string> s_approved = new HashSet<string>();

    /// <summary>
    /// Test hook: the product's localized price string.
    /// </summary>
    public static void SetPrice(string p_productId, string p_price)
    {
        s_prices[p_productId] = p_price;
    }

    /// <summary>
    /// Test hook: the next purchase of the product is paid.
    /// </summary>
    public static void ApproveNextPurchase(string p_productId)
    {
        s_approved.Add(p_productId);
    }

    /// <summary>
    /// The product's price, or null when it has none.
    /// </summary>
    public static string GetPrice(string p_productId)
    {
        string price;
        return s_prices.TryGetValue(p_productId, out price) ? price : null;
    }

    /// <summary>
    /// True when the purchase is paid.
    /// </summary>
    public static bool Purchase(string p_productId)
    {
        bool paid = s_approved.Remove(p_productId);
        Debug.Log("Store purchase " + p_productId + ": " + (paid ? "paid" : "declined"));
        return paid;
    }
}
