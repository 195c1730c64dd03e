using System;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Helper
{
	using Newtonsoft.Json;

	/// <summary>
	/// Handles Json.net Deserialization of interfaces
	/// </summary>
	/// <typeparam name="T">Interface type to create an instance for</typeparam>
	public abstract class JsonCreationConverter<T> : JsonConverter
	{
	    /// <summary>
	    /// Implementation defines desired implementing Type depending on given Type
	    /// </summary>
	    /// <param name="objectType">Abstract interface to resolve</param>
	    /// <param name="jObject">Already loaded JObject</param>
	    /// <returns>Instance impl. of T</returns>
	    protected abstract T Create(Type objectType, JObject jObject);

	    public override bool CanConvert(Type objectType)
	    {
	        // Also claims derived types, so the converter applies to T and anything assignable to
	        // it.
	        return typeof(T).IsAssignableFrom(objectType);
	    }

	    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	    {
	        // The whole object is loaded first so Create can inspect its fields to pick the
	        // concrete type before populating.
	        var jObject = JObject.Load(reader);

	        var target = Create(objectType, jObject);

	        // A fresh reader over the loaded JObject is needed because the original reader has
	        // already been consumed.
	        serializer.Populate(jObject.CreateReader(), target);

	        return target;
	    }

	    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	    {
	        throw new NotImplementedException();
	    }

	    /// <summary>
	    /// Writing is disabled, so Json.NET uses its default serialisation and WriteJson is never
	    /// called.
	    /// </summary>
	    public override bool CanWrite
	    {
	        get { return false; }
	    }
	}
}
