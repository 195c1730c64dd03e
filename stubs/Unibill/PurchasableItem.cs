// Stand-in for Unibill's PurchasableItem (an entry of the store's catalogue).
public class PurchasableItem
{
    public PurchasableItem(string id, decimal price, string currency)
    {
        Id = id;
        priceInLocalCurrency = price;
        isoCurrencySymbol = currency;
    }

    public string Id { get; private set; }

    public decimal priceInLocalCurrency { get; private set; }

    public string isoCurrencySymbol { get; private set; }
}
