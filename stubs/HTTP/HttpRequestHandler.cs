// Stand-in for the UniWeb HTTP server's request handler base class.
namespace HTTP.Server
{
    public class HttpRequestHandler
    {
        /// <summary>
        /// Handlers override this to fill request.response; the base answers 405.
        /// </summary>
        public virtual void GET(Request request)
        {
            request.response.status = 405;
            request.response.message = "Method Not Allowed";
        }
    }
}
