/*
 * Names the enclosure object types as string constants and defines a placed enclosure object,
 * whose JSON is read by VOEnclosureObjectConverter and whose TemplateId is its
 * enclosure_object_id.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class EnclosureObjectTypes
    {
        public const string TYPE_DRINKING       = "drinking";
        public const string TYPE_FEEDING        = "feeding";
        public const string TYPE_TOY            = "toy";
        public const string TYPE_WATERHOLE      = "waterhole";
        public const string TYPE_LAIR           = "lair";
    }

	[JsonConverter(typeof(VOEnclosureObjectConverter))]
	public class VOEnclosureObject : VOParkObject
	{
		public VOEnclosureObject ()
		{
		}
		
		/// <summary>
		/// Bound to the JSON name enclosure_instance_id rather than the property name.
		/// </summary>
		[JsonProperty("enclosure_instance_id")]
		public int EnclosureInstanceId {get; set;}
		
		public int Charges {get; set;}
		
		public int enclosure_object_id {get; set;}

        public override int TemplateId
        {
            get { return enclosure_object_id; }
        }
    }
}	
