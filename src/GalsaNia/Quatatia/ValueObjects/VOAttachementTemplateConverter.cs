/*
 * Builds a VOAttachementTemplate from one JSON object by reading tokens in order, tracking the
 * last property name and converting each following value by its token type. Quoted values fill
 * every field, while unquoted integers fill only the numeric ones; reading stops at the first
 * EndObject.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VOAttachementTemplateConverter : JsonCreationConverter<VOAttachementTemplate>
    {
		public VOAttachementTemplateConverter () {
		}
		
		/// <summary>
		/// Returns an empty template regardless of input; ReadJson builds its own and does not call
		/// it.
		/// </summary>
		protected override VOAttachementTemplate Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOAttachementTemplate ();
		}
		
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOAttachementTemplate voInstance = new VOAttachementTemplate ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					if (reader.TokenType == JsonToken.String) {
						
						// int.Parse on text like "4" gives 4, but an empty or non-numeric string
						// throws and ends the read.
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "type_flags") {
							// type_flags is parsed as unsigned, so negative text throws
							// OverflowException.
							voInstance.type_flags = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "width") {
							voInstance.width = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "height") {
							voInstance.height = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "ground_type") {
							voInstance.ground_type = reader.Value.ToString ();
						} else if (currentPropertyName == "attachment_type") {
							voInstance.attachment_type = reader.Value.ToString ();
						}
					}
					
					// ground_type and attachment_type have no case here, so unquoted values for
					// them are ignored.
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "card_id") {
							voInstance.card_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "type_flags") {
							voInstance.type_flags = uint.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "width") {
							voInstance.width = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "height") {
							voInstance.height = int.Parse (reader.Value.ToString ());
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
