/*
 * Json.NET converter for ProgressEntry objects: Create always returns an empty ProgressEntry
 * regardless of the JSON, and ReadJson returns null for a JSON null token before deferring to the
 * base converter.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ProgressListConverter : JsonCreationConverter<ProgressEntry>
    {
        protected override ProgressEntry Create(Type objectType, JObject jObject)
        {
            return new ProgressEntry();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
