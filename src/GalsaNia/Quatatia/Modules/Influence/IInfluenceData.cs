using GalsaNia.Quatatia.Modules.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Influence
{
    /// <summary>
    /// Per-job-type influence values that can be summed, weighted and subtracted as a group.
    /// </summary>
    public interface IInfluenceData
    {
        /// <summary>
        /// Add influence data the current data.
        /// </summary>
        /// <param name="value">Influence data to add</param>
        void Add(IInfluenceData value);

        /// <summary>
        /// Add weighted influence data to the current data.
        /// </summary>
        /// <param name="value">Influence data to add</param>
        /// <param name="weight">Weight to add</param>
        void AddWeighted(IInfluenceData value, float weight);

        /// <summary>
        /// Return the influence for the job type.
        /// </summary>
        /// <param name="type">Type of job</param>
        /// <returns>Influence for job type</returns>
        float GetInfluence(JobType type);

        /// <summary>
        /// Set the influence for the job type.
        /// </summary>
        /// <param name="jobType">Job type</param>
        /// <param name="value">Influence</param>
        void SetInfluence(JobType jobType, float value);

        /// <summary>
        /// Remove influence data from the current data.
        /// </summary>
        /// <param name="value">Influence data to remove</param>
        void Remove(IInfluenceData value);

        /// <summary>
        /// Gets the list of JobTypes this IInfluenceData represents
        /// </summary>
        IEnumerable<JobType> JobTypes { get; }
    }
}
