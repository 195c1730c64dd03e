using GalsaNia.Core.Game;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Jobs
{
    /// <summary>
    /// Maps cells to the job providers placed on them, so searches can start from any cell.
    /// </summary>
    public interface IJobProviderRegistry
    {
        /// <summary>
        /// Register a provider for a specific cell.
        /// </summary>
        /// <param name="provider">Provider to register</param>
        /// <param name="cell">Cell to register</param>
        void RegisterJobProviderAt(IJobProvider provider, Cell cell);

        /// <summary>
        /// Remove the provider from a specific cell.
        /// </summary>
        /// <param name="provider">Provider to remove</param>
        /// <param name="cell">Cell to remove</param>
        void DeregisterJobProviderFrom(IJobProvider provider, Cell cell);

        /// <summary>
        /// Returns all providers for the particular cell.
        /// </summary>
        /// <param name="cell">Cell to retrieve</param>
        /// <returns>Providers for the cell</returns>
        IEnumerable<IJobProvider> GetJobProvidersAt(Cell cell);

        /// <summary>
        /// Returns only cells that currently have at least one provider registered.
        /// </summary>
        IEnumerable<Cell> GetCellsWithJobProviders();

        /// <summary>
        /// Returns the nearest IJobProvider.
        /// </summary>
        /// <param name="cell">Cell to search from</param>
        /// <returns>Nearest provider</returns>
        KeyValuePair<Cell, IJobProvider> GetNearestJobProvider(Cell cell, JobType jobType);
    }
}
