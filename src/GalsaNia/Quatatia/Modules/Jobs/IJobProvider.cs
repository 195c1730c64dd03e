using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Jobs
{
    /// <summary>
    /// Something in the park that offers jobs of one or more types.
    /// </summary>
    public interface IJobProvider
    {
        bool HasJob(JobType jobType);
        /// <summary>
        /// Callers should check HasJob for the same type first.
        /// </summary>
        void DoJob(JobType jobType);

        /// <summary>
        /// Select the direction, the entity will traverse the network to reach the object.
        /// </summary>
        /// <param name="directionFrom">Directional cell</param>
        Cell GetJobDirection(Cell directionFrom);
    }
}
