using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing a general part-of-park-object
    /// </summary>
    public class VOParkObject : IVOParkObject
    {

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int id { get; set; }
        /// <summary>
        /// Gets or sets the cell_x.
        /// </summary>
        /// <value>
        /// The cell_x.
        /// </value>
        public int cell_x { get; set; }
        /// <summary>
        /// Gets or sets the cell_y.
        /// </summary>
        /// <value>
        /// The cell_y.
        /// </value>
        public int cell_y { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is flipped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is flipped; otherwise, <c>false</c>.
        /// </value>
        public bool flipped { get; set; }

        /// <summary>
        /// Gets the template id after given property system.
        /// </summary>
        /// <value>
        /// The template id.
        /// </value>
        public virtual int TemplateId
        {
            // The base type has no template and returns 0; subclasses override this to supply
            // their own.
            get { return 0; }
        }

    }
}
