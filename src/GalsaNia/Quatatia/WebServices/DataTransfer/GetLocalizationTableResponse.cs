#region using

using System.Diagnostics.CodeAnalysis;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// When ChecksumMatches is true, the cached table can be used instead of the table sent with
    /// the response.
    /// </summary>
    public class GetLocalizationTableResponse : ICacheResponse
    {
        /// <summary>
        /// Gets or sets a value indicating whether [checksum matches].
        /// </summary>
        /// <value>
        /// <c>true</c> if [checksum matches]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("checksum_matches")]
        public bool ChecksumMatches { get; set; }

        /// <summary>
        /// Gets or sets the checksum.
        /// </summary>
        /// <value>
        /// The checksum.
        /// </value>
        public string Checksum { get; set; }

        /// <summary>
        /// Localization table keyed by string.
        /// </summary>
        public AnnoyingIosHashtable Loca
        {
            get;
            set;
        }
    }
}
