#region using

using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System;


#endregion

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing a Park
    /// </summary>
    public class VOPark : VOParkObject
    {
        /// <summary>
        /// Fixed layout constants of the park grid; every expansion count must stay within the
        /// per-direction maxima below.
        /// </summary>
        public const int PARK_SEAM_SIZE = 10;
        public const int PARK_BASE_X = 50;
        public const int PARK_BASE_Y = 50;
        public const int PARK_BASE_WIDTH = 50;
        public const int PARK_BASE_HEIGHT = 50;
        public const int PARK_EXPANSION_SIZE = 20;

        /// <summary>
        /// Upper bounds on Expansions per direction; NE allows one more expansion than NW and SE.
        /// </summary>
        public const int MAX_EXPANSION_COUNT_NW = 5;
        public const int MAX_EXPANSION_COUNT_NE = 6;
        public const int MAX_EXPANSION_COUNT_SE = 5;

        /// <summary>
        /// Initializes a new instance of the <see cref="VOPark"/> class.
        /// </summary>
        public VOPark()
        {
        }

        /// <summary>
        /// Gets or sets the cell width.
        /// </summary>
        /// <value>
        /// The cell width.
        /// </value>
        public int cell_width { get; set; }
        /// <summary>
        /// Gets or sets the height of the cell.
        /// </summary>
        /// <value>
        /// The height of the cell.
        /// </value>
        public int cell_height { get; set; }

        /// <summary>
        /// Gets or sets the created.
        /// </summary>
        /// <value>
        /// The created.
        /// </value>
        public DateTime Created { get; set; }
        /// <summary>
        /// Gets or sets the user unique identifier.
        /// </summary>
        /// <value>
        /// The user unique identifier.
        /// </value>
        public int user_id { get; set; }
        /// <summary>
        /// Gets or sets the money.
        /// </summary>
        /// <value>
        /// The money.
        /// </value>
        public int Money { get; set; }
        /// <summary>
        /// Gets or sets the expansions.
        /// </summary>
        /// <value>
        /// The expansions.
        /// </value>
        public int Expansions { get; set; }
        /// <summary>
        /// Gets or sets the waste.
        /// </summary>
        /// <value>
        /// The waste.
        /// </value>
        public float Waste { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
        /// </value>
        public int is_initialized { get; set; }

        /// <summary>
        /// Gets or sets the park_ data_ version.
        /// </summary>
        /// <value>
        /// The park_ data_ version.
        /// </value>
        public int park_data_version { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can administer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can administer; otherwise, <c>false</c>.
        /// </value>
        public bool CanAdminister { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance can breed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can breed; otherwise, <c>false</c>.
        /// </value>
        public bool CanBreed { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance can trade.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can trade; otherwise, <c>false</c>.
        /// </value>
        public bool CanTrade { get; set; }
    }
}
