/*
 * Serializes DeltaTime for Json.NET as an integer of remaining seconds. It reads the value back
 * from either an integer or a numeric string, basing the new deadline on the time of reading.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park
{
	public class DeltaTimeConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((DeltaTime)value).ToInt());
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A string such as "120" becomes a deadline 120 seconds from now; a non-numeric string
			// falls through to null.
			if (reader.TokenType == JsonToken.String)
			{
				int result = 0;
				string value = (string)reader.Value;
				bool success = Int32.TryParse(value, out result);
				
				if (success)
				{
					return new DeltaTime(result);
				}
			}
			else if (reader.TokenType == JsonToken.Integer)
			{
				return new DeltaTime(Convert.ToInt32(reader.Value));
			}

			// Any other token type, including JSON null, yields null instead of throwing.
			return null;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(DeltaTime) == objectType;
		}
	}
}
