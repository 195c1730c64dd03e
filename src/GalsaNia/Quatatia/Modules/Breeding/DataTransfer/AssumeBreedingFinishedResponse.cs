/*
 * Response to a request that assumes a breeding has finished, filled by Json.NET. The snake_case
 * keys map through JsonProperty; Error, Success and Slot have no attribute, so they bind by
 * property name. Slot is kept as a raw JToken for later reading.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.DataTransfer
{
    public class AssumeBreedingFinishedResponse
    {
        public AssumeBreedingFinishedResponse()
        {
        }

        public string Error { get; set; }

        public bool Success { get; set; }

        [JsonProperty("granted_card")]
        public VOCard GrantedCard { get; set; }


        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }

        [JsonProperty("slot_id")]
        public int SlotId { get; set; }

        [JsonProperty("breeding_id")]
        public int BreedingId { get; set; }

        public JToken Slot { get; set; }
    }
}
