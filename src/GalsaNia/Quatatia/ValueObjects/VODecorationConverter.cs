/*
 * Reads one JSON object into a VODecoration token by token, sending each value to the field named
 * by the last property name seen. Quoted numbers are parsed with int.Parse or invariant
 * float.Parse, unquoted numbers from their text, and flipped accepts "1", 1 or a JSON boolean. The
 * read ends at the first EndObject token.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VODecorationConverter : JsonCreationConverter<VODecoration>
    {
		public VODecorationConverter () {
		}
		
		/// <summary>
		/// Returns a new empty decoration whose constructor already attaches WaterData; ReadJson
		/// does not call this.
		/// </summary>
		protected override VODecoration Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VODecoration ();
		}
		
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The new decoration's WaterData already points at it, so the current_water set below
			// is what CurrentNeed reports.
			VODecoration voInstance = new VODecoration ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				// Tokens with no value, including JSON null, change nothing, so
				// enclosure_building_instance_id stays null unless a number arrives.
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
							// Only the exact text "1" means flipped; "0" or "yes" gives false.
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "decoration_id") {
							voInstance.decoration_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "current_water") {
							// Invariant parsing reads "0.5" as 0.5f under any culture; an empty
							// string throws FormatException.
							voInstance.current_water = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "current_food") {
							voInstance.current_food = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
						}
					}
					
					// Unquoted whole numbers are re-parsed from their text, so current_food 3
					// becomes 3f and flipped 1 becomes true.
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_x") {
							voInstance.cell_x = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_y") {
							voInstance.cell_y = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "flipped") {
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "decoration_id") {
							voInstance.decoration_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "current_water") {
							voInstance.current_water = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "current_food") {
							voInstance.current_food = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
						}
					}
					
					// Water and food may come as floats; a whole number arrives as Integer and is
					// handled above.
					if (reader.TokenType == JsonToken.Float) {
						if (currentPropertyName == "current_water") {
							voInstance.current_water = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "current_food") {
							voInstance.current_food = float.Parse (reader.Value.ToString ());
						}
					}

					if (reader.TokenType == JsonToken.Boolean) {
						if (currentPropertyName == "flipped") {
							voInstance.flipped = bool.Parse (reader.Value.ToString ());
						}
					}
				}
				
				// Stops at the first EndObject and leaves the reader on it.
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			return voInstance;
		}
	}
}
