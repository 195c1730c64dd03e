// Stand-in for the Unibill in-app billing plugin: there is no store here, so billing answers that
// nothing is paid for, and nothing can make a purchase succeed. The store's catalogue is the data
// file Resources/store_catalogue.json.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Unibiller
{
    private static PurchasableItem[] _items;

    /// <summary>
    /// The store's catalogue: the items of store_catalogue.json (id, price, currency), read once.
    /// </summary>
    public static PurchasableItem[] AllPurchasableItems
    {
        get
        {
            if (_items == null)
            {
                var file = Resources.Load<TextAsset>("store_catalogue");
                var items = file == null ? new JArray() : JArray.Parse(file.text);
                _items = items.Select(each => new PurchasableItem((string)each["id"], (decimal)each["price"], (string)each["currency"])).ToArray();
            }

            return _items;
        }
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
