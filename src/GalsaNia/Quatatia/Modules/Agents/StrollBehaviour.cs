/*
 * Wanders an agent along a path network one cell at a time. Whenever the queue is empty, it marks
 * the current cell as visited by the owner and enqueues a move to the centre of a neighbouring
 * cell, preferring the one that owner has visited least.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class StrollBehaviour : IAgentBehaviour
    {
        protected PathNetwork _pathNetwork;
        protected Cell _lastCell;
        public StrollBehaviour(PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
        }

        public virtual void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
        {
            if (AnimationJobs.Count == 0)
            {
                Cell currentCell = Owner.Spatial.Cell;
                _pathNetwork.VisitCell(currentCell, Owner);

                Cell selectedCell = SelectCell(currentCell, _lastCell, Owner);
                if (selectedCell != null)
                {
                    AnimationJobs.Enqueue(new MoveToJob(new Vector2(selectedCell.X + 0.5f, selectedCell.Y + 0.5f)));
                }
                _lastCell = currentCell;
            }
        }
        protected Cell SelectCell(Cell currentCell, Cell _lastCell, GameEntity owner)
        {
            var nextCells = _pathNetwork.GetNextCells(currentCell);
            // With no next cells, the agent heads for the network's nearest cell instead.
            if (nextCells == null || nextCells.Count() == 0)
                return _pathNetwork.GetNearestCell(currentCell);

            Cell cell = _pathNetwork.GetLeastVisitedCell(nextCells, owner);
            if (cell != null)
                return cell;

            // Falls back to a random next cell when no least-visited cell is returned.
            return _pathNetwork.GetRandomCell(nextCells);
        }
    }
}
