using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Response received after purchasing a breeding slot.
    /// </summary>
    public class BuyBreedingSlotResponse : PaymentResponse
    {
        /// <summary>
        /// The payload stays an untyped JToken for the caller to read.
        /// </summary>
        public BuyBreedingSlotResponse()
        {
        }

        /// <summary>
        /// The data sent back to the client.
        /// </summary>
        /// <value>Datta</value>
        public JToken Data { get; set; }
    }
}
