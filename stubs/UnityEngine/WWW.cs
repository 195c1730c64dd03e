// Stand-in for UnityEngine.WWW and WWWForm: asynchronous HTTP GET/POST with System.Net.Http (file:// URLs read the file).
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private volatile bool _done;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, "application/x-www-form-urlencoded") { }

        private WWW(string url, byte[] postData, string contentType)
        {
            this.url = url;
            Task.Run(() => Fetch(postData, contentType));
        }

        /// <summary>
        /// Ignores version and caches nothing, whereas Unity keeps the download in its cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Jumps from 0 to 1, whereas Unity reports intermediate progress.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public AssetBundle assetBundle { get { return AssetBundle.CreateFromMemoryImmediate(_bytes); } }

        public Texture2D texture
        {
            get
            {
                if (_texture == null) { _texture = new Texture2D(2, 2); _texture.LoadImage(_bytes); }
                return _texture;
            }
        }

        /// <summary>
        /// Does nothing, whereas Unity's Dispose aborts a pending download.
        /// </summary>
        public void Dispose() { }

        private async Task Fetch(byte[] postData, string contentType)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                HttpResponseMessage response;
                if (postData == null) response = await s_client.GetAsync(url);
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    response = await s_client.PostAsync(url, content);
                }
                using (response)
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            finally
            {
                _done = true;
            }
        }
    }

    public class WWWForm
    {
        private readonly StringBuilder _body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_body.Length > 0) _body.Append('&');
            _body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(_body.ToString()); } }
    }
}
