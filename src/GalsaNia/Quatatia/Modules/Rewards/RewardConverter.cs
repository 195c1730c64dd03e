/*
 * Chooses the concrete VOReward subclass for each JSON reward object by looking at its "value"
 * token. The checks run in this order: an object value with an "id" gives CardReward, an array
 * gives GiftReward, a string that parses as an integer gives IntReward, and any other string gives
 * StringReward. Anything else gives a plain VOReward.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardConverter : JsonCreationConverter<VOReward>
    {
        protected override VOReward Create(Type objectType, JObject jObject)
        {
            if (FieldExists("id", jObject))
            {
                return new CardReward();
            }
            if (jObject["value"] is Newtonsoft.Json.Linq.JArray)
            {
                return new GiftReward();
            }
            // Only string values are tested. A raw JSON number is a JValue whose value is not a
            // string, so it falls through to VOReward. For example, "12" gives IntReward and "abc"
            // gives StringReward.
            if (jObject["value"] is Newtonsoft.Json.Linq.JValue)
            {
                Newtonsoft.Json.Linq.JValue jValue = (Newtonsoft.Json.Linq.JValue)jObject["value"];
                if (jValue.Value.GetType() == typeof(string))
                {
                    int result = 0;
                    bool parsed = int.TryParse((string)jValue.Value, out result);
                    if (parsed)
                    {
                        return new IntReward();
                    }
                    return new StringReward();
                }
            }

            return new VOReward();
        }

        /// <summary>
        /// Looks for the field inside the "value" object, not on the reward itself. It returns
        /// false when value is missing or is not an object.
        /// </summary>
        private bool FieldExists(string fieldName, JObject jObject)
        {
            Newtonsoft.Json.Linq.JToken valueField = jObject["value"];
            if (!(valueField is Newtonsoft.Json.Linq.JObject))
            {
                return false;
            }
            return valueField[fieldName] != null;
        }

        private bool ValueType(Type type, JObject jObject)
        {
            return jObject["value"].Value<string>() != null;
        }
    }
}
