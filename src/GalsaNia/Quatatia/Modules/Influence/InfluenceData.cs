/*
 * Holds influence per job type as a float and sums it across contributions. A job type that has
 * not been seen counts as zero.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Influence
{
    public class InfluenceData : Dictionary<JobType, float>, IInfluenceData
    {
        /// <summary>
        /// A job type that is not present yet starts at the incoming value; otherwise the value is
        /// added.
        /// </summary>
        public void Add(IInfluenceData value)
        {
            foreach (var each in value.JobTypes)
            {
                if (!this.ContainsKey(each))
                {
                    this[each] = value.GetInfluence(each);
                }
                else
                {
                    this[each] += value.GetInfluence(each);
                }
            }
        }

        /// <summary>
        /// Same as Add, but each incoming value is multiplied by weight first, as the probe's
        /// kernel weights do.
        /// </summary>
        public void AddWeighted(IInfluenceData value, float weight)
        {
            foreach (var each in value.JobTypes)
            {
                if (!this.ContainsKey(each))
                {
                    this[each] = value.GetInfluence(each) * weight;
                }
                else
                {
                    this[each] += value.GetInfluence(each) * weight;
                }
            }
        }

        /// <summary>
        /// A job type that is not present starts at the negated value: removing 2 from empty gives
        /// -2. Keys are never dropped, so adding and then removing the same data leaves them at 0.
        /// </summary>
        public void Remove(IInfluenceData value)
        {
            foreach (var each in value.JobTypes)
            {
                if (!ContainsKey(each))
                {
                    this[each] = -value.GetInfluence(each);
                }
                else
                {
                    this[each] -= value.GetInfluence(each);
                }
            }
        }

        public float GetInfluence(JobType type)
        {
            if (!ContainsKey(type))
            {
                // A missing job type reads as zero rather than throwing.
                return 0;
            }
            return this[type];
        }
        
        public void SetInfluence(JobType jobType, float value)
        {
            this[jobType] = value;
        }
        
        public IEnumerable<JobType> JobTypes
        {
            get { return Keys; }
        }
    }
}
