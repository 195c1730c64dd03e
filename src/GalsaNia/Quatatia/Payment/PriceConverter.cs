/*
 * JSON converter that chooses the instance for VOPrice values: any non-empty object gets a new
 * VOPrice and an empty object gets null, so {} yields null. Filling the fields is left to the
 * JsonCreationConverter base. FieldExists checks whether the "value" member is itself an object
 * containing the named field.
 */
using Newtonsoft.Json.Linq;
using System;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Payment
{
    public class PriceConverter : JsonCreationConverter<VOPrice>
    {
        protected override VOPrice Create(Type objectType, JObject jObject)
        {
            if (jObject.Count > 0)
            {
                return new VOPrice();
            }
            return null;
        }

        private bool FieldExists(string fieldName, JObject jObject)
        {
            var value = jObject["value"];
            if (!(value is JObject))
            {
                return false;
            }

            return (value[fieldName] != null);
        }
    }
}
