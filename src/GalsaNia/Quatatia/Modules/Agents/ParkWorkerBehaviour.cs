/*
 * Worker behaviour with a single job type that is always attempted. After a job is done it sets
 * _stayOnCell, so the next FillQueue re-evaluates the same cell and the worker can repeat jobs
 * there. Once no job is found, it waits until it reaches another cell.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Moods;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class ParkWorkerBehaviour : JobBehaviour
    {
        private JobPossiblity[] _jobPossiblities;

        public ParkWorkerBehaviour(IJobProviderRegistry jobProviderRegistry, JobType jobType, string animationName) : base(jobProviderRegistry)
        {
            _jobPossiblities = new JobPossiblity[]{
                new JobPossiblity(){ jobType = jobType,  animationName = animationName, probability = 1.0f }
                };
        }

        protected override void OnNewCell(GameEntity Owner, Cell currentCell)
        {
            // Cleared on each evaluation, so only a completed job can trigger another check of the
            // same cell.
            _stayOnCell = false;
        }

        protected override void OnJobDone(JobType jobType)
        {
            _stayOnCell = true;

        }

        protected override IEnumerable<JobPossiblity> GetPossibilities()
        {
            return _jobPossiblities;
        }
    }
}
