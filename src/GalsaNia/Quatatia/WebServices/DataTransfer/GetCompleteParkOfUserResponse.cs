#region using

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System.Linq;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// Response data of GetCompleteParkOfUser
    /// </summary>
    public class GetCompleteParkOfUserResponse
    {
        #region Properties

        /// <summary>
        /// Gets or sets the park.
        /// </summary>
        /// <value>
        /// The park.
        /// </value>
        public VOPark park { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public VOSortedPaths path { get; set; }
        /// <summary>
        /// Gets or sets the animals.
        /// </summary>
        /// <value>
        /// The animals.
        /// </value>
        public List<VOAnimal> animals { get; set; }
        /// <summary>
        /// Gets or sets the buildings.
        /// </summary>
        /// <value>
        /// The buildings.
        /// </value>
        public List<VOBuilding> buildings { get; set; }
        /// <summary>
        /// Gets or sets the decorations.
        /// </summary>
        /// <value>
        /// The decorations.
        /// </value>
        public List<VODecoration> decorations { get; set; }
        /// <summary>
        /// Gets or sets the enclosures.
        /// </summary>
        /// <value>
        /// The enclosures.
        /// </value>
        public List<VOEnclosure> enclosures { get; set; }
        /// <summary>
        /// Gets or sets the enclosure objects.
        /// </summary>
        /// <value>
        /// The enclosure objects.
        /// </value>
        public List<VOEnclosureObject> EnclosureObjects { get; set; }

        /// <summary>
        /// Gets or sets the npcs.
        /// </summary>
        /// <value>
        /// The npcs.
        /// </value>
        public List<VONpc> Npcs { get; set; }

        /// <summary>
        /// Enclosures come first as their own group, and everything else follows as a second group.
        /// Any null list throws when the group is enumerated, not when this is called.
        /// </summary>
        public IEnumerable<IEnumerable<VOParkObject>> GetAllObjectsPackageWise()
        {
            yield return enclosures.Cast<VOParkObject>();
            yield return
                buildings.Cast<VOParkObject>()
                    .Concat(decorations.Cast<VOParkObject>())
                    .Concat(animals.Cast<VOParkObject>())
                    .Concat(EnclosureObjects.Cast<VOParkObject>())
                    .Concat(Npcs.Cast<VOParkObject>());
        }
        #endregion
    }
}
