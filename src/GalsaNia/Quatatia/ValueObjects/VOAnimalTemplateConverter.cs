/*
 * Turns one JSON object describing an animal template into a VOAnimalsTemplate by walking the
 * reader token by token instead of letting the serializer bind properties. The last property name
 * seen decides which field the next value token fills, and the value's token type decides how it
 * is converted: quoted values are parsed from their text, unquoted integers are re-parsed from
 * their text, and the need fields also accept unquoted floats. Reading ends at the first EndObject
 * token, and the filled instance is returned.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VOAnimalTemplateConverter : JsonCreationConverter<VOAnimalsTemplate>
    {
		public VOAnimalTemplateConverter () {
		}
		
		/// <summary>
		/// Returns a new blank template whatever objectType or jObject hold; ReadJson below builds
		/// its own instance and does not call this.
		/// </summary>
		protected override VOAnimalsTemplate Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOAnimalsTemplate ();
		}
		
		/// <summary>
		/// Starts by advancing the reader, so the token current on entry is skipped; existingValue
		/// and serializer are not used, so each call yields a fresh instance.
		/// </summary>
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOAnimalsTemplate voInstance = new VOAnimalsTemplate ();
			// Holds the most recent property name; it starts empty so a value seen before any name
			// matches no field.
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				// Tokens without a value, such as StartObject, EndObject and JSON null, skip every
				// branch, so a null property leaves its field at the default.
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					// Quoted values: numeric fields are parsed from the text, so "12" sets 12,
					// while an empty or non-numeric string makes int.Parse throw FormatException
					// and aborts the whole read; unknown names fall through every comparison and
					// their values are ignored.
					if (reader.TokenType == JsonToken.String) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "game_object_type") {
							voInstance.game_object_type = reader.Value.ToString ();
						} else if (currentPropertyName == "animal_id") {
							voInstance.animal_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "need_food") {
							// Parsed with the invariant culture, so "0.75" gives 0.75f under any
							// thread culture.
							voInstance.need_food = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "need_fun") {
							voInstance.need_fun = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "need_care") {
							voInstance.need_care = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "need_xp") {
							voInstance.need_xp = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "species") {
							voInstance.species = reader.Value.ToString ();
						} else if (currentPropertyName == "allowed_enclosure_types") {
							// uint.Parse rejects negative text such as "-1" with
							// OverflowException.
							voInstance.allowed_enclosure_types = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_guild_enclosure_types") {
							voInstance.allowed_guild_enclosure_types = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "required_space") {
							voInstance.required_space = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "max_roommates") {
							voInstance.max_roommates = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_prob") {
							voInstance.breeding_prob = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_duration") {
							voInstance.breeding_duration = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_price") {
							voInstance.breeding_price = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_fodder_premium") {
							voInstance.breeding_fodder_premium = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "popularity") {
							voInstance.popularity = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "favored_by") {
							voInstance.favored_by = reader.Value.ToString ();
						} else if (currentPropertyName == "parent_id") {
							voInstance.parent_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "grow_to_id") {
							voInstance.grow_to_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "grow_stage") {
							voInstance.grow_stage = reader.Value.ToString ();
						} else if (currentPropertyName == "grow_up_time") {
							voInstance.grow_up_time = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
					
					// Unquoted whole numbers: reader.Value holds the number, whose text is parsed
					// again, so 7 becomes "7" and then 7, and a value beyond int range throws
					// OverflowException; text-only fields such as species have no case here, so an
					// unquoted value for them is ignored.
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "animal_id") {
							voInstance.animal_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_types") {
							voInstance.allowed_enclosure_types = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_guild_enclosure_types") {
							voInstance.allowed_guild_enclosure_types = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "required_space") {
							voInstance.required_space = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "max_roommates") {
							voInstance.max_roommates = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_prob") {
							voInstance.breeding_prob = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_duration") {
							voInstance.breeding_duration = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_price") {
							voInstance.breeding_price = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "breeding_fodder_premium") {
							voInstance.breeding_fodder_premium = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "popularity") {
							voInstance.popularity = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "parent_id") {
							voInstance.parent_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "grow_to_id") {
							voInstance.grow_to_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "grow_up_time") {
							voInstance.grow_up_time = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
					
					// The need values may arrive as JSON floats or integers; float.Parse uses the current
					// culture, so a comma decimal culture can misread "1.5".
					if (reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "need_food") {
							voInstance.need_food = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "need_fun") {
							voInstance.need_fun = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "need_care") {
							voInstance.need_care = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "need_xp") {
							voInstance.need_xp = float.Parse (reader.Value.ToString ());
						}
					}
				}
				
				// Stops at the first EndObject token and leaves the reader on it; for a flat
				// object that is the object's own closing brace.
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			// Properties never seen keep their defaults, and a name sent twice keeps the value
			// read last.
			return voInstance;
		}
	}
}
