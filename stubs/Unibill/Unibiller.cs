// Stand-in for the Unibill in-app billing plugin: there is no store here, so billing answers that
// nothing is paid for, and nothing can make a purchase succeed.
using UnityEngine;

public static class Unibiller
{
    /// <summary>
    /// The store's catalogue: empty, as no store answers.
    /// </summary>
    public static PurchasableItem[] AllPurchasableItems
    {
        get { return new PurchasableItem[0]; }
    }

    /// <summary>
    /// Asks the store to buy an item; the store never charges, so the purchase stays unpaid.
    /// </summary>
    public static void initiatePurchase(string itemId)
    {
        Debug.Log("Unibill: no store, purchase of " + itemId + " not made");
    }

    /// <summary>
    /// How often the item was paid for: always 0, as nothing is ever paid for.
    /// </summary>
    public static int GetPurchaseCount(string itemId)
    {
        return 0;
    }
}
