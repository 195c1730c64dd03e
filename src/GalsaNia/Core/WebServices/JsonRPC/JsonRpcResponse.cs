namespace GalsaNia.Core.WebServices.JsonRPC
{
    /// <summary>
    /// The JSON-RPC answer: {"id","result","error"}; error is null on success.
    /// </summary>
    public class JsonRpcResponse<T>
    {
        public string id;
        public T result;
        public JsonRpcError error;
    }
}
