/*
 * Gives static code one shared JSON converter. The first read of Json fetches the IJsonConverter
 * from ServiceLocator and keeps it, and the three static wrappers forward to that instance. A
 * value set through Json replaces the kept one, and setting null makes the next read fetch from
 * the locator again.
 */
using GalsaNia.Core.Service;

namespace GalsaNia.Core.WebServices.RemoteServices
{
    /// <summary>
    /// Static access to the game's JSON converter (the IJsonConverter of the service container,
    /// unless one is set).
    /// </summary>
    public static class Converter
    {
        private static IJsonConverter _json;

        public static IJsonConverter Json
        {
            get
            {
                if (_json == null)
                {
                    _json = ServiceLocator.Instance.GetService<IJsonConverter>();
                }
                return _json;
            }
            set { _json = value; }
        }

        public static T DeserializeObject<T>(string text)
        {
            return Json.DeserializeObject<T>(text);
        }

        public static string SerializeObject(object value)
        {
            return Json.SerializeObject(value);
        }

        public static void PopulateObject(object data, string value, bool replaceValues = false)
        {
            Json.PopulateObject(data, value, replaceValues);
        }
    }
}
