/*
 * Result of recharging an enclosure object: the shared payment fields plus an untyped JSON Data
 * payload.
 */
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class RechargeEnclosureObjectResponse : PaymentResponse
    {
        public JToken Data;

    }
}
