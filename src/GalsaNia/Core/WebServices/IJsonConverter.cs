namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Turns objects into JSON text and back (implemented by the game's JsonDotNetConverter).
    /// </summary>
    public interface IJsonConverter
    {
        T DeserializeObject<T>(string text);

        string SerializeObject(object value);

        /// <summary>
        /// Fills the fields of an existing object from JSON text; replaceValues replaces nested
        /// objects and lists instead of merging into them.
        /// </summary>
        void PopulateObject(object data, string value, bool replaceValues = false);
    }
}
