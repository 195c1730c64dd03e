namespace GalsaNia.Quatatia.Modules.Cache
{
    /// <summary>
    /// A server response that may be answered from the local cache: the request sends the cached
    /// checksum, and ChecksumMatches tells that the cached data is still valid.
    /// </summary>
    public interface ICacheResponse
    {
        bool ChecksumMatches { get; set; }

        string Checksum { get; set; }
    }
}
