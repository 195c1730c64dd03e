/*
 * Price with currency, id, buy and sell price, minimum level and identifier; Clone gives a copy
 * and SetPrice returns an IPrice.
 */
using System;

namespace GalsaNia.Quatatia.Payment
{
    public interface IPrice
    {
        Currency Currency { get; set; }

        bool IsIdProvided { get; }

        int Id { get; set; }

        int Price { get; set; }

        int SellPrice { get; set; }

        int MinLevel { get; set; }

        String Identifier { get; set; }

        string GetCurrencyLocaKey();

        IPrice Clone();

        IPrice SetPrice(int price);
    }
}
