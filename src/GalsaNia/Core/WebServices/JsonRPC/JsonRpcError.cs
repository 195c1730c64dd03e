/*
 * The error part of a JSON-RPC answer; it is null on success.
 */
namespace GalsaNia.Core.WebServices.JsonRPC
{
    public class JsonRpcError
    {
        public int code;
        public string message;
        public object[] data;
    }
}
