/*
 * Builds a VODecorationTemplate from one JSON object by stepping through its tokens and assigning
 * each value to the field named by the last property name. Quoted values reach every field,
 * unquoted integers only the numeric ones, and reading halts at the first EndObject.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VODecorationTemplateConverter : JsonCreationConverter<VODecorationTemplate>
    {
		public VODecorationTemplateConverter () {
		}
		
		/// <summary>
		/// Returns an empty template regardless of input; ReadJson makes its own.
		/// </summary>
		protected override VODecorationTemplate Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VODecorationTemplate ();
		}
		
		/// <summary>
		/// Advances before inspecting any token and ignores existingValue and serializer, so each
		/// call returns a new object.
		/// </summary>
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VODecorationTemplate voInstance = new VODecorationTemplate ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					if (reader.TokenType == JsonToken.String) {
						
						// A quoted number that is empty or non-numeric makes int.Parse throw and
						// ends the read.
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "game_object_type") {
							voInstance.game_object_type = reader.Value.ToString ();
						} else if (currentPropertyName == "popularity") {
							voInstance.popularity = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "favored_by") {
							voInstance.favored_by = reader.Value.ToString ();
						} else if (currentPropertyName == "decoration_type") {
							voInstance.decoration_type = reader.Value.ToString ();
						} else if (currentPropertyName == "need_xp") {
							voInstance.need_xp = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
					
					// Integers arrive unquoted and are re-parsed from their text; there is no
					// Float or Boolean branch, so need_xp 1.5 or any boolean value is ignored.
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "popularity") {
							voInstance.popularity = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "need_xp") {
							voInstance.need_xp = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "allowed_enclosure_building_types") {
							voInstance.allowed_enclosure_building_types = uint.Parse (reader.Value.ToString ());
						}
					}
				}
				
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			return voInstance;
		}
	}
}
