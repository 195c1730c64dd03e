// Stand-in for Unibill's PurchasableItem (an entry of the store's catalogue).
public class PurchasableItem
{
    public PurchasableItem(string id, decimal priceInLocalCurrency, string isoCurrencySymbol)
    {
        Id = id;
        this.priceInLocalCurrency = priceInLocalCurrency;
        this.isoCurrencySymbol = isoCurrencySymbol;
    }

    public string Id { get; private set; }

    public decimal priceInLocalCurrency { get; private set; }

    public string isoCurrencySymbol { get; private set; }
}
