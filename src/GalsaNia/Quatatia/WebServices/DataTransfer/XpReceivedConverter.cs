/*
 * JSON converter for ReceivedXp that turns a literal integer 0 or a JSON null into a null result.
 * Every other token is passed to the base JsonCreationConverter's ReadJson. A zero value and a
 * missing value therefore both come out as null.
 */
#region using

#endregion
using System;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class XpReceivedConverter : JsonCreationConverter<ReceivedXp>
    {
        protected override ReceivedXp Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            return new ReceivedXp();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Json.NET reports integer tokens as long, hence the type test; 0 returns null, while
            // 5 falls through to the base reader.
            if(reader.TokenType == JsonToken.Integer && reader.Value is long)
            {
                long val = (long)reader.Value;
                if(val == 0)
                {
                    return null;
                }
            }
            if(reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }


        
    }
}
