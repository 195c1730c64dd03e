// Stand-in for the UniWeb HTTP client's Response.
using System.Text;

namespace HTTP
{
    public class Response
    {
        public int status = 200;
        public string message = "OK";
        public Headers headers = new Headers();
        public byte[] bytes;

        /// <summary>
        /// The body as UTF-8 text; null while there is no body.
        /// </summary>
        public string Text
        {
            get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
            set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }
    }
}
