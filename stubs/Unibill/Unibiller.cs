// Stand-in for the Unibill in-app billing plugin: there is no store here, so nothing is ever paid for.
using System.Collections.Generic;
using UnityEngine;

public static class Unibiller
{
    private static readonly HashSet<string> paidForTest = new HashSet<string>();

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
    /// How often the item was paid for: 0 unless a test marked it with TestMarkPaid.
    /// </summary>
    public static int GetPurchaseCount(string itemId)
    {
        return paidForTest.Contains(itemId) ? 1 : 0;
    }

    /// <summary>
    /// Test hook only; the program never calls it.
    /// </summary>
    public static void TestMarkPaid(string itemId)
    {
        paidForTest.Add(itemId);
    }
}
