namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The JSON-RPC request body: {"method","id","source","params"}.
    /// </summary>
    public class WebMessagePostData
    {
        public string method;
        public int id;
        public string source;
        public object[] @params;
    }
}
