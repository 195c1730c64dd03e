#region using

using Newtonsoft.Json;
using UnityEngine;
using System;

#endregion

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing the Client-Sided ParkObject-Table
    /// </summary>
    [JsonObject]
    [SerializableAttribute]
    public class VOParkObjectTemplate
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int id { get; set; }

        /// <summary>
        /// Gets or sets the card_id.
        /// </summary>
        /// <value>
        /// The card_id.
        /// </value>
        public int card_id { get; set; }

        /// <summary>
        /// Gets or sets the type of the game_object.
        /// </summary>
        /// <value>
        /// The type of the game_object.
        /// </value>
        public string game_object_type { get; set; }

        #endregion
    }
}
