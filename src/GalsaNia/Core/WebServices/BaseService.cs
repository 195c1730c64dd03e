namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A named group of server calls (the name is sent as "source" with every call).
    /// </summary>
    public class BaseService
    {
        public BaseService(IRemoteServices remoting, string name)
        {
            RemoteServices = remoting;
            Name = name;
        }

        public string Name { get; private set; }

        public IRemoteServices RemoteServices { get; private set; }

        /// <summary>
        /// The server address, with the call's own path appended when it has one.
        /// </summary>
        public string BuildUrl(string url)
        {
            var server = RemoteServices.ServerUrl;
            if (string.IsNullOrEmpty(url))
            {
                return server;
            }
            return server.TrimEnd('/') + "/" + url.TrimStart('/');
        }
    }
}
