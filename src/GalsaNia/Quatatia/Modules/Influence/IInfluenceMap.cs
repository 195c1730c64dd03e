using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Influence
{
    /// <summary>
    /// Spatial store of influence data per cell, so nearby objects can affect needs and jobs.
    /// </summary>
    public interface IInfluenceMap
    {
        /// <summary>
        /// Add influence at the given location.
        /// </summary>
        /// <param name="cells">Cells to add influence around</param>
        /// <param name="value">Influence</param>
        void AddInfluence(CellSet cells, IInfluenceData value);

        /// <summary>
        /// Add influence at a given location.
        /// </summary>
        /// <param name="cell">Cell to add</param>
        /// <param name="value">Influence</param>
        void AddInfluence(Cell cell, IInfluenceData value);

        /// <summary>
        /// Remove influence at a given location.
        /// </summary>
        /// <param name="cell">Cell to remove</param>
        /// <param name="value">Influence</param>
        void RemoveInfluence(Cell cell, IInfluenceData value);

        /// <summary>
        /// Return the influence for a given location.
        /// </summary>
        /// <param name="cell">Cell to check</param>
        /// <returns>Influence</returns>
        IInfluenceData GetInfluence(Cell cell);
    }
}
