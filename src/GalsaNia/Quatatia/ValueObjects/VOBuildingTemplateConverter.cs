/*
 * Fills a VOBuildingTemplate from one JSON object, reading tokens in order and assigning each
 * value to the field named by the last property name. Quoted values are parsed into every field,
 * unquoted integers into the numeric ones, and income alone also accepts a JSON float. Reading
 * stops at the first EndObject token.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VOBuildingTemplateConverter : JsonCreationConverter<VOBuildingTemplate>
    {
		public VOBuildingTemplateConverter () {
		}
		
		/// <summary>
		/// Returns an empty template whatever the input; ReadJson does not call it.
		/// </summary>
		protected override VOBuildingTemplate Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOBuildingTemplate ();
		}
		
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOBuildingTemplate voInstance = new VOBuildingTemplate ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					if (reader.TokenType == JsonToken.String) {
						
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "game_object_type") {
							voInstance.game_object_type = reader.Value.ToString ();
						} else if (currentPropertyName == "build_duration") {
							voInstance.build_duration = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "income") {
							// Quoted income uses the invariant culture, so "2.5" gives 2.5f.
							voInstance.income = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "max_income") {
							voInstance.max_income = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "building_type") {
							// building_type is set only from a quoted value, through
							// BuildingType's explicit conversion from string.
							voInstance.building_type = (BuildingType)(reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							// uint.Parse rejects negative text such as "-1".
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
					
					// Whole numbers are re-parsed from their text, so income 3 becomes 3f and id
					// 42 becomes 42; game_object_type and building_type have no case here, so
					// unquoted values for them are ignored.
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "income") {
							voInstance.income = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "build_duration") {
							voInstance.build_duration = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "max_income") {
							voInstance.max_income = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
					
					// Income may come as a float; a whole-number income arrives as Integer and is
					// handled in the Integer branch above.
					if (reader.TokenType == JsonToken.Float) {
						if (currentPropertyName == "income") {
							voInstance.income = float.Parse (reader.Value.ToString ());
						}
					}
				}
				
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			// Later duplicates overwrite earlier values, and absent properties keep their
			// defaults.
			return voInstance;
		}
	}
}
