using System;

namespace GalsaNia.Core.Util
{
    /// <summary>
    /// Turns the names the server and the data files use into enum values.
    /// </summary>
    public static class EnumConverter<T> where T : struct
    {
        /// <summary>
        /// Parses a member name (or number); throws ArgumentException for an unknown name.
        /// </summary>
        public static T Convert(string value, bool ignoreCase)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
