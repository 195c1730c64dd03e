/*
 * Base for agents that perform jobs offered on the cell they stand on. Each FillQueue call acts
 * when the agent has entered a new cell or a subclass asked to stay. It rolls the subclass's
 * possibilities in order, and for the first one that passes and has a provider with that job here,
 * it replaces the whole queue with a two-second timed animation facing the provider. That
 * animation's callback performs the job. Jobs that subclasses put into _unqueuedJobs are appended
 * to the queue afterwards.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public abstract class JobBehaviour : IAgentBehaviour
    {
        /// <summary>
        /// Subclasses add jobs here; FillQueue moves them to the end of the agent's queue and
        /// empties this queue.
        /// </summary>
        protected Queue<IBehaviourJob> _unqueuedJobs = new Queue<IBehaviourJob>();
        protected IJobProviderRegistry _jobProviderRegistry;
        /// <summary>
        /// When true, the current cell is evaluated again even if the agent has not moved.
        /// </summary>
        protected bool _stayOnCell;


        public JobBehaviour(IJobProviderRegistry jobProviderRegistry)
        {
            _jobProviderRegistry = jobProviderRegistry;
        }

        protected abstract void OnNewCell(GameEntity Owner, Cell currentCell);
        protected abstract IEnumerable<JobPossiblity> GetPossibilities();
        protected abstract void OnJobDone(JobType jobType);

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
        {
            Cell currentCell = Owner.Spatial.Cell;
            if (_stayOnCell || currentCell != _lastCell)
            {
                // Called before GetPossibilities, so subclasses can adjust their state for this
                // evaluation.
                OnNewCell(Owner, currentCell);

                IEnumerable<JobPossiblity> possibilities = GetPossibilities();
                foreach (JobPossiblity possibility in possibilities)
                {
                    if (possibility.probability <= 0) continue;
                    // NextDouble returns a value below 1, so probability 1 always passes and 0.25
                    // passes about a quarter of the time.
                    if (random.NextDouble() > possibility.probability) continue;

                    IJobProvider bestJobProvider = GetBestJobProvider(currentCell, possibility.jobType);

                    if (bestJobProvider != null)
                    {
                        Cell direction = bestJobProvider.GetJobDirection(currentCell);
                        // Pending jobs, such as remaining moves, are dropped so the job animation
                        // runs next.
                        AnimationJobs.Clear();
                        AnimationJobs.Enqueue(new CallbackTimedAnimationJob(possibility.animationName, 2, bestJobProvider.GetJobDirection(currentCell), () =>
                        {
                            // Checked again when the timer ends, because the job may no longer be
                            // available by then.
                            if (bestJobProvider.HasJob(possibility.jobType))
                            {
                                bestJobProvider.DoJob(possibility.jobType);
                                OnJobDone(possibility.jobType);
                            }

                        }));
                        // At most one job is queued per evaluation.
                        break;
                    }
                }
                // Recorded even when no job was found, so the cell is not retried until the agent
                // moves or _stayOnCell is set.
                _lastCell = currentCell;
            }

            if (_unqueuedJobs.Count > 0)
            {
                foreach (IBehaviourJob job in _unqueuedJobs)
                {
                    AnimationJobs.Enqueue(job);
                }
                _unqueuedJobs.Clear();
            }
        }


        private IJobProvider GetBestJobProvider(Cell currentCell, JobType jobType)
        {


            // The first provider at the cell that offers the job type wins, with no further
            // ranking.
            IJobProvider bestJobProvider = _jobProviderRegistry.GetJobProvidersAt(currentCell).Where((provider) => { return HasJob(provider, jobType); }).FirstOrDefault();

            return bestJobProvider;
        }

        private bool HasJob(IJobProvider jobProvider, JobType jobType)
        {
            return jobProvider.HasJob(jobType);
        }
        private Cell _lastCell;
        /// <summary>
        /// Shared by all instances.
        /// </summary>
        private static Random random = new Random();
        protected class JobPossiblity
        {
            public JobType jobType;
            public String animationName;
            public float probability;
        }

    }
}
