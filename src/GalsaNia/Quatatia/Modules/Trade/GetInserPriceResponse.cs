/*
 * Carries the price and identifier returned by the trade service's insert-price call.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public class GetInserPriceResponse
    {
        public VOPrice Price { get; set; }

        public string Identifier { get; set; }
    }
}
