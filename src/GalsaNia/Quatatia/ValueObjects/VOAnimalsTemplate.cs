/*
 * Describes an animal type, with need values, housing, breeding, popularity and growth fields, and
 * shares animal_id with VOAnimal, whose TemplateId returns it. Reading JSON goes through
 * VOAnimalTemplateConverter instead of plain property mapping.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects
{
    [JsonObject]
    [JsonConverter(typeof (VOAnimalTemplateConverter))]
    [System.Serializable]
    public class VOAnimalsTemplate : VOParkObjectTemplate
    {
        public int animal_id { get; set; }

        public float need_food { get; set; }
        public float need_fun { get; set; }
        public float need_care { get; set; }
        public float need_xp { get; set; }

        public string species { get; set; }

        public uint allowed_enclosure_types { get; set; }

        public uint allowed_guild_enclosure_types { get; set; }

        public int required_space { get; set; }

        public int max_roommates { get; set; }

        public int breeding_prob { get; set; }
        public int breeding_duration { get; set; }
        public int breeding_price { get; set; }
        public int breeding_fodder_premium { get; set; }

        public int popularity { get; set; }
        public string favored_by { get; set; }

        /// <summary>
        /// These two are nullable, so they can express no value separately from 0, unlike the other
        /// integer fields.
        /// </summary>
        public int? parent_id { get; set; }
        public int? grow_to_id { get; set; }
        public string grow_stage { get; set; }
        public int grow_up_time { get; set; }

        public uint allowed_enclosure_building_types { get; set; }
    }
}
