namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A failed call: the error the server answered, or a transport failure (code 0).
    /// </summary>
    public class WebError
    {
        public string message;
        public int code;
        public object[] data;
    }
}
