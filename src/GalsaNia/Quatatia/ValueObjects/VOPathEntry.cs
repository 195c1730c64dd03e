#region using

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

#endregion

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing a path entry
    /// </summary>
    public class VOPathEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VOPathEntry"/> class.
        /// </summary>
        public VOPathEntry()
        {
        }

        /// <summary>
        /// Gets or sets the prototype_id.
        /// </summary>
        /// <value>
        /// The prototype_id.
        /// </value>
        public int prototype_id { get; set; }

    }
    /// <summary>
    /// Value Object representing a collection of paths sorted by 
    ///     column > row > prototype_id
    /// </summary>
    public class VOSortedPaths : Dictionary<int, Dictionary<int, VOPathEntry>>
    {
    }
}
