using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Response received after starting a breeding.
    /// </summary>
    public class StartBreedingResponse : PaymentResponse
    {
        /// <summary>
        /// The payload stays an untyped JToken for the caller to read.
        /// </summary>
        public StartBreedingResponse()
        {
        }

        /// <summary>
        /// The data sent back to the client.
        /// </summary>
        /// <value>Data</value>
        public JToken Data { get; set; }
    }
}
