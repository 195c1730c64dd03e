/*
 * Json.NET converter that writes booleans as plain JSON true/false but reads them leniently. A
 * JSON boolean passes through unchanged, the number 1 or the string "1" becomes true, and anything
 * else becomes false, including 0, "true" and null.
 */
using Newtonsoft.Json;
using System;

public class BoolConverter : JsonConverter {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
        writer.WriteValue((bool) value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
        if (reader.Value is bool)
            return reader.Value;
        // Json.NET's text reader reports integer tokens as long, so this branch catches 0/1
        // numbers; the int and short checks cover readers that box smaller types.
        if (reader.Value is long)
            return (long) reader.Value == 1;
        if (reader.Value is Int32)
            return (int) reader.Value == 1;
        if (reader.Value is short)
            return (short) reader.Value == 1;
        if (reader.Value is string)
            return reader.Value.ToString() == "1";
        return false;
    }

    public override bool CanConvert(Type objectType) {
        return objectType == typeof(bool);
    }
}
