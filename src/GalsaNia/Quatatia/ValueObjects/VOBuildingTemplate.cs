/*
 * Carries template data for buildings, adding build duration, income figures, building type and
 * allowed enclosure building types to the shared park object template; VOBuildingTemplateConverter
 * reads it from JSON.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.ValueObjects
{
    [Serializable, JsonObject, JsonConverter(typeof(VOBuildingTemplateConverter))]
    public class VOBuildingTemplate : VOParkObjectTemplate
    {
        public int build_duration { get; set; }

        public float income { get; set; }

        public int max_income { get; set; }

        public BuildingType building_type { get; set; }

        public uint allowed_enclosure_building_types { get; set; }
    }
}
