/*
 * Raw list of JSON tokens from the buy-options call; PaymentManager parses each token into a buy
 * option.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class GetBuyOptionsResponse : List<JToken>
    {
    }
}
