/*
 * A placed decoration whose current_water is exposed as a need through WaterData; the constructor
 * wires that adapter to this same instance, so reads and writes of CurrentNeed go straight to
 * current_water.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.EntityModules;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects
{
    [JsonConverter(typeof(VODecorationConverter))]
    public class VODecoration : VOParkObject
    {
        public INeedData WaterData;
        public VODecoration() 
        {
            this.WaterData = new WaterData(this);
        }
        
        public int decoration_id { get; set; }

        public float current_water { get; set; }

        public float current_food { get; set; }

        public int? enclosure_building_instance_id { get; set; }

        public override int TemplateId
        {
            get { return decoration_id; }
        }
    }
}
