#region using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// Response-object of <see cref="GetGamePrototypesResponse"/>
    /// </summary>
    [JsonObject,SerializableAttribute]
    public class GetGamePrototypesResponse : ICacheResponse
    {

        #region Properties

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
        /// Gets or sets the buildings.
        /// </summary>
        /// <value>
        /// The buildings.
        /// </value>
        public List<VOBuildingTemplate> buildings { get; set; }
        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public List<VOAttachementTemplate> attachments { get; set; }
        /// <summary>
        /// Gets or sets the animals.
        /// </summary>
        /// <value>
        /// The animals.
        /// </value>
        public List<VOAnimalsTemplate> animals { get; set; }
        /// <summary>
        /// Gets or sets the enclosures.
        /// </summary>
        /// <value>
        /// The enclosures.
        /// </value>
        public List<VOEnclosureTemplate> enclosures { get; set; }
        /// <summary>
        /// Gets or sets the enclosure objects.
        /// </summary>
        /// <value>
        /// The enclosure objects.
        /// </value>
        public List<VOEnclosureObjectTemplate> enclosureObjects { get; set; }

        /// <summary>
        /// Gets or sets the npcs.
        /// </summary>
        /// <value>
        /// The npcs.
        /// </value>
        public List<VONpcTemplate> Npcs { get; set; }
        /// <summary>
        /// Gets or sets the decorations.
        /// </summary>
        /// <value>
        /// The decorations.
        /// </value>
        public List<VODecorationTemplate> decorations { get; set; }

        #endregion

    }
}
