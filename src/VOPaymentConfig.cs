/*
 * Per-item payment settings, serializable for Newtonsoft.Json and Unity: coin amount, bonus
 * percentage, best-price flag and card ids.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

[JsonObject]
[System.Serializable]
public class VOPaymentConfig
{
    #region Constructors and Destructors

    public VOPaymentConfig()
    {
        // Cards starts as an empty list so Count checks work when the JSON omits it.
        this.Cards = new List<int>();
    }

    #endregion

    #region Public Properties

    public string Identifier { get; set; }

    public int Coins { get; set; }

    public int Bonus { get; set; }

    public bool IsBestPrice { get; set; }

    public List<int> Cards { get; set; }

    #endregion
}
