/*
 * Carries template data for decorations, adding popularity, favored_by, decoration type, need_xp
 * and allowed enclosure building types to the shared park object template.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.ValueObjects
{
    [Serializable, JsonObject, JsonConverter(typeof(VODecorationTemplateConverter))]
    public class VODecorationTemplate : VOParkObjectTemplate
    {
        public int popularity { get; set; }

        public string favored_by { get; set; }

        public string decoration_type { get; set; }

        public int need_xp { get; set; }

        public uint allowed_enclosure_building_types { get; set; }
    }
}
