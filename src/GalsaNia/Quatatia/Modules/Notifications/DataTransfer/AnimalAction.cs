using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
    /// <summary>
    /// One entry of the server's animal action list (getAnimalActions): how often the player did an
    /// action ("breed", "released") for one animal template.
    /// </summary>
    public class AnimalAction
    {
        public string Action { get; set; }

        [JsonProperty("animal_id")] public int AnimalId { get; set; }

        public int Amount { get; set; }
    }
}
