/*
 * Sends an agent to a cell that offers a given job type. After a ten-second cooldown, and only
 * when the agent's queue is empty, it searches the area around the current cell for a provider
 * with that job. It then asks the path network for a route and enqueues one MoveToJob per cell
 * centre along it. The cooldown restarts at each planning attempt, whether or not a target or path
 * is found.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class MoveToJobBehaviour : IAgentBehaviour
    {
        protected IJobProviderRegistry _jobProviderRegistry;
        protected PathNetwork _pathNetwork;
        private JobType _jobType;
        /// <summary>
        /// Seconds left before the next planning attempt; it starts at 10.
        /// </summary>
        private float _cooldown;

        public MoveToJobBehaviour(IJobProviderRegistry jobProviderRegistry, PathNetwork pathNetwork, JobType jobType)
        {
            _jobProviderRegistry = jobProviderRegistry;
            _pathNetwork = pathNetwork;
            _jobType = jobType;
            this._cooldown = 10;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
        {
            // The cooldown stops counting once it reaches zero and waits there until the queue
            // empties.
            if (_cooldown <= 0)
            {
                if (AnimationJobs.Count == 0)
                {
                    this._cooldown = 10;
                    Cell startCell = Owner.Spatial.Cell;
                    Cell targetCell = GetBestTargetCell(startCell);
                    if (targetCell != null)
                    {
                        IEnumerable<Cell> path = _pathNetwork.FindPath(startCell, targetCell);
                        if (path != null)
                        {
                            foreach (Cell cell in path)
                            {
                                // Adding 0.5 aims at the centre of each cell.
                                AnimationJobs.Enqueue(new MoveToJob(new Vector2(cell.X + 0.5f, cell.Y + 0.5f)));
                            }
                        }
                    }
                }
            }
            else
            {
                this._cooldown -= dtime;
            }
        }

        /// <summary>
        /// Scans squares of growing radius, 0 to 9, around the start cell, rescanning the inner
        /// cells at each radius. It returns the first cell, in x-then-y order, that has a provider
        /// for the job type. Radius 0 checks just the start cell and radius 1 a 3 by 3 block; a
        /// complete miss checks 1330 cells and returns null.
        /// </summary>
        protected virtual Cell GetBestTargetCell(Cell startCell)
        {
            for (int a = 0; a < 10; a++)
            {
                for (int x = -a; x <= a; x++)
                {
                    for (int y = -a; y <= a; y++)
                    {
                        Cell targetCell = Cell.GetCell(startCell.X + x, startCell.Y + y);

                        IJobProvider bestJobProvider = GetBestJobProvider(targetCell, _jobType);
                        if (bestJobProvider != null)
                        {
                            return targetCell;
                        }
                    }
                }
            }
            return null;
        }

        private IJobProvider GetBestJobProvider(Cell currentCell, JobType jobType)
        {
            // The first provider that offers the job wins.
            IJobProvider bestJobProvider = _jobProviderRegistry.GetJobProvidersAt(currentCell).Where((provider) => { return HasJob(provider, jobType); }).FirstOrDefault();

            return bestJobProvider;
        }

        private bool HasJob(IJobProvider jobProvider, JobType jobType)
        {
            return jobProvider.HasJob(jobType);
        }
    }
}
