/*
 * Holds a placed enclosure and reads it from JSON. VOEnclosureConverter walks the tokens of one
 * object, assigning each value to the field named by the last property name, and picks up
 * game_object_data only from the token right after the enclosure_building_instance_id value.
 * VOEnclosure itself carries no JsonConverter attribute, so the converter has to be supplied
 * separately.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class VOEnclosure : VOParkObject
	{
		public VOEnclosure ()
		{
		}
		
		public int enclosure_id {get; set;}
		
		public int attachement_count {get; set;}

        public int? enclosure_building_instance_id { get; set; }

        /// <summary>
        /// Set only by the converter, from the token that follows the
        /// enclosure_building_instance_id value.
        /// </summary>
        public byte[] game_object_data { get; set; }

        /// <summary>
        /// Maps TemplateId to enclosure_id.
        /// </summary>
        public override int TemplateId
        {
            get { return enclosure_id; }
        }
    }

    public class VOEnclosureConverter : JsonCreationConverter<VOEnclosure>
    {
		public VOEnclosureConverter () {}
		
		protected override VOEnclosure Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOEnclosure ();
		}
		
		/// <summary>
		/// Returns a new enclosure per call; existingValue and serializer are not used.
		/// </summary>
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOEnclosure voInstance = new VOEnclosure ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					if (reader.TokenType == JsonToken.String) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_x") {
							voInstance.cell_x = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_y") {
							voInstance.cell_y = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "flipped") {
							// Only the exact text "1" sets flipped; a JSON boolean is handled
							// further down.
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "enclosure_id") {
							voInstance.enclosure_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "attachement_count") {
							voInstance.attachement_count = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
							// ReadAsBytes advances the reader to the following token and reads it
							// as bytes, so that token is consumed here and the loop's next Read
							// starts after it.
							voInstance.game_object_data = reader.ReadAsBytes ();
						}
					}
					
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_x") {
							voInstance.cell_x = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_y") {
							voInstance.cell_y = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "flipped") {
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "enclosure_id") {
							voInstance.enclosure_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "attachement_count") {
							voInstance.attachement_count = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
							voInstance.game_object_data = reader.ReadAsBytes ();
						}
					}
					
					// A JSON boolean for flipped is read through its text "True" or "False".
					if (reader.TokenType == JsonToken.Boolean) {
						if (currentPropertyName == "flipped") {
							voInstance.flipped = bool.Parse (reader.Value.ToString ());
						}
					}
				}
				
				// Ends at the first EndObject token and leaves the reader on it.
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			return voInstance;
		}
	}
}
