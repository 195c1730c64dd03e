/*
 * Json.NET converter that stores a JobType as its string id and reads it back through the explicit
 * cast.
 */
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class JobTypeConverter : JsonConverter {
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			// Simply writes the jobtype identifier (string)
			writer.WriteValue(((JobType)value).ToString());
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			// Non-string tokens such as null read as null, and an unknown id throws from the cast.
			if (reader.TokenType == JsonToken.String) {
				var id = (string)reader.Value;
				return (JobType)id;
			}
			return null;
		}

		public override bool CanConvert(Type objectType){
			return typeof(JobType) == objectType;
		}
	}
}
