/*
 * Routes JSON serialization, deserialization and in-place population through Json.NET, using one
 * fixed set of custom converters built in the constructor.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;

/// <summary>
/// A popular third-party JSON serializer/deserializer.  This adapter exposes it
/// through IJsonConverter, together with the game's custom converters.
/// </summary>
public class JsonDotNetConverter : IJsonConverter {
    private List<JsonConverter> _customConverters;

    /// <summary>
    /// Order matters only when several converters accept the same type, because Json.NET uses the
    /// first one whose CanConvert returns true.
    /// </summary>
    public JsonDotNetConverter() {
        _customConverters = new List<JsonConverter>();
        _customConverters.Add(new BoolConverter());
        _customConverters.Add(new RewardConverter());
        _customConverters.Add(new DeltaTimeConverter());
        _customConverters.Add(new BuildingTypeConverter());
        _customConverters.Add(new JobTypeConverter());
        _customConverters.Add(new BalanceConverter());
        _customConverters.Add(new XpReceivedConverter());
        _customConverters.Add(new ProgressListConverter());
        _customConverters.Add(new VOBoosterCardConverter());
    }

    public T DeserializeObject<T>(string text) {
        return JsonConvert.DeserializeObject<T>(text, _customConverters.ToArray());
    }

    public string SerializeObject(object value) {
        return JsonConvert.SerializeObject(value, _customConverters.ToArray());
    }

    public void PopulateObject(object data, string value, bool replaceValues = false) {
        // Fills an existing instance from JSON text. With replaceValues, nested objects and
        // collections are created anew; otherwise Auto reuses existing ones and merges into them.
        JsonConvert.PopulateObject(value, data, new JsonSerializerSettings {
            Converters = _customConverters,
            ObjectCreationHandling = replaceValues ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto
        });
    }

}
