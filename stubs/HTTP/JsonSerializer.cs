// Stand-in for the UniWeb library's JSON encoder (uses Newtonsoft.Json).
namespace HTTP
{
    public static class JsonSerializer
    {
        public static string Encode(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
