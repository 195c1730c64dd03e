/*
 * Keeps a directed grid graph of the cells covered by path entities and answers movement queries
 * on it. PathModule is only a marker an entity carries to count as path. PathNetwork listens on
 * the message bus for entities being added or removed, and adds or drops one NavNode per occupied
 * cell. Each node is linked to its four neighbours in a direction set by row and column parity.
 * FindPath floods the graph breadth-first from the start and reuses that flood until the graph
 * changes or another start is asked for. Placement messages make nearby job providers re-register,
 * and Dispose must be called to drop the bus subscriptions.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Game;
using System.Collections;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Paths
{
    public class PathModule : IGameEntityModule
    {
        /// <summary>
        /// Counts live PathModule objects. It is raised in the constructor and lowered only when
        /// the finalizer runs, so it lags until garbage collection.
        /// </summary>
        public static int InstanceCount = 0;

        public PathModule()
        {
            InstanceCount++;
        }

        public GameEntity Owner { get; set; }

        ~PathModule()
        {
            InstanceCount--;
        }
    }

    public class PathNetwork : IDisposable
    {
        private readonly IEntityManager _entityManager;
        /// <summary>
        /// One node per path cell; a cell is walkable only if it is a key here.
        /// </summary>
        private Dictionary<Cell, NavNode> _nodes = new Dictionary<Cell, NavNode>(); 
        private IMessageBus _bus;
        private Random _random;
        private MessageSubscriptionToken[] _subscriptions;

        /// <summary>
        /// Per-cell flood results for the start in _lastFloodStart. Entries are kept across floods
        /// and reset at the start of each one.
        /// </summary>
        private Dictionary<Cell, FloodNode> _floodNodes = new Dictionary<Cell, FloodNode>();//Caching
        /// <summary>
        /// Null means the graph changed since the last flood, which forces FindPath to flood again.
        /// </summary>
        private Cell _lastFloodStart = null;//Caching

        public PathNetwork(IMessageBus messageBus, IEntityManager entityManager)
        {
            _entityManager = entityManager;
            // Kept so Dispose can unsubscribe all four handlers.
            _subscriptions = new[]
                {
                    messageBus.Subscribe<EntitiesAddedMessage>(OnEntityAdded),
                    messageBus.Subscribe<EntityMovedMessage>(OnEntityMoved),
                    messageBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved),
                    messageBus.Subscribe<PlacementFinishedMessage>(OnPlacementFinished)
                };
            _bus = messageBus;
            _random = new Random();
        }

        private void OnEntityAdded(EntitiesAddedMessage message)
        {
            // Only entities on the Ground layer that have a PathModule and belong to this
            // network's entity manager are added.
            if (message.Layer != "Ground")
            {
                return;
            }

            foreach (var entity in message.Entities)
            {
                if (entity.GetModule<PathModule>() != null && entity.EntityManager == _entityManager)
                {
                    foreach (var cell in entity.Spatial.OccupiedCells)
                    {
                        AddNode(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the graph from existing entities. Unlike the message handler, it filters neither
        /// by layer nor by entity manager, so the caller must pass only the relevant set.
        /// </summary>
        public void Initialize(IEnumerable<GameEntity> entities)
        {
            foreach (var cellSet in entities.Where(each => each.HasModule<PathModule>()).Select(each => each.Spatial.OccupiedCells))
            {
                foreach (var cell in cellSet)
                {
                    AddNode(cell);
                }
            }
        }

        private void OnEntityMoved(EntityMovedMessage message)
        {
        }

        /// <summary>
        /// Removal checks the entity manager but not the layer.
        /// </summary>
        private void OnEntityRemoved(EntitiesRemovedMessage message)
        {
            foreach (var entity in message.Entities)
            {
                if (entity.HasModule(typeof(PathModule)) && entity.EntityManager == _entityManager)
                {
                    foreach (var cell in entity.Spatial.OccupiedCells)
                    {
                        RemoveNode(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Adding a cell twice does nothing. Edges are one-way: toward higher Y in even columns and
        /// lower Y in odd columns, toward lower X in even rows and higher X in odd rows. For (2,3)
        /// this links (2,2)-&gt;(2,3), (2,3)-&gt;(2,4), (1,3)-&gt;(2,3) and (2,3)-&gt;(3,3). Both
        /// neighbours compute the same edge, so the order in which cells arrive does not matter.
        /// </summary>
        private void AddNode(Cell cell)
        {
            if (!_nodes.ContainsKey(cell))
            {
                _nodes[cell] = new NavNode();
                
                if (MathUtil.PositiveModulo(cell.X, 2) == 0)
                {
                    ConnectNodes(Cell.GetCell(cell.X, cell.Y - 1), cell);
                    ConnectNodes(cell, Cell.GetCell(cell.X, cell.Y + 1));
                }
                else
                {
                    ConnectNodes(Cell.GetCell(cell.X, cell.Y + 1), cell);
                    ConnectNodes(cell, Cell.GetCell(cell.X, cell.Y - 1));
                }
                if (MathUtil.PositiveModulo(cell.Y, 2) == 0)
                {
                    ConnectNodes(Cell.GetCell(cell.X + 1, cell.Y), cell);
                    ConnectNodes(cell, Cell.GetCell(cell.X - 1, cell.Y));
                }
                else
                {
                    ConnectNodes(Cell.GetCell(cell.X - 1, cell.Y), cell);
                    ConnectNodes(cell, Cell.GetCell(cell.X + 1, cell.Y));
                }

                ClearCache();
            }
        }
        /// <summary>
        /// Drops only the start marker; the flood nodes stay and are reset by the next Flood.
        /// </summary>
        private void ClearCache()
        {
            _lastFloodStart = null;
        }
        /// <summary>
        /// Removes the same four edges AddNode makes, including those neighbours hold toward this
        /// cell, before dropping the node. As a result, no neighbour keeps an edge to a missing
        /// cell.
        /// </summary>
        private void RemoveNode(Cell cell)
        {
            if (_nodes.ContainsKey(cell))
            {
                if (MathUtil.PositiveModulo(cell.X, 2) == 0)
                {
                    DisonnectNodes(Cell.GetCell(cell.X, cell.Y - 1), cell);
                    DisonnectNodes(cell, Cell.GetCell(cell.X, cell.Y + 1));
                }
                else
                {
                    DisonnectNodes(Cell.GetCell(cell.X, cell.Y + 1), cell);
                    DisonnectNodes(cell, Cell.GetCell(cell.X, cell.Y - 1));
                }

                if (MathUtil.PositiveModulo(cell.Y, 2) == 0)
                {
                    DisonnectNodes(Cell.GetCell(cell.X + 1, cell.Y), cell);
                    DisonnectNodes(cell, Cell.GetCell(cell.X - 1, cell.Y));
                }
                else
                {
                    DisonnectNodes(Cell.GetCell(cell.X - 1, cell.Y), cell);
                    DisonnectNodes(cell, Cell.GetCell(cell.X + 1, cell.Y));
                }

                _nodes.Remove(cell);

                ClearCache();
            }
        }

        /// <summary>
        /// An edge is made only when both cells are nodes, so the later of the two AddNode calls
        /// creates it.
        /// </summary>
        private void ConnectNodes(Cell cell, Cell cell2)
        {
            if (_nodes.ContainsKey(cell) && _nodes.ContainsKey(cell2))
            {
                _nodes[cell].ConnectTo(cell2);
            }
        }

        private void DisonnectNodes(Cell cell, Cell cell2)
        {
            if (_nodes.ContainsKey(cell) && _nodes.ContainsKey(cell2))
            {
                _nodes[cell].DisconnectFrom(cell2);
            }
        }

        public Cell GetRandomCell()
        {
            return GetRandomCell(_nodes.Keys);
        }

        /// <summary>
        /// Enumerates the sequence twice, once to count and once to skip. Random.Next(count) gives
        /// 0 to count-1, so each cell is equally likely. An empty sequence gives null.
        /// </summary>
        public Cell GetRandomCell(IEnumerable<Cell> cells)
        {
            int count = cells.Count();
            if (count == 0)
            {
                return null;
            }

            return cells.Skip(_random.Next(count)).First();
        } 

        /// <summary>
        /// Shuffles a copy with Fisher-Yates so that ties come out random. It prefers cells the
        /// visitor never visited, taking the last such one in shuffled order, and otherwise the
        /// cell with the oldest visit. Example: A visited at t=5, B at t=3 and C never gives C;
        /// without C it gives B. Every cell must be a node, since _nodes is indexed directly.
        /// </summary>
        public Cell GetLeastVisitedCell(IEnumerable<Cell> cells, GameEntity visitor)
        {
            int count = cells.Count();
            if (count == 0)
            {
                return null;
            }

            var cellList = new List<Cell>(cells);
            for (int i = (cellList.Count - 1); i > 0; i--)
            {
                var swapIndex = _random.Next(i + 1);
                var tmp = cellList[i];
                cellList[i] = cellList[swapIndex];
                cellList[swapIndex] = tmp;
            }

            Cell target = cellList.FirstOrDefault();
            foreach (var cell in cellList)
            {
                if(_nodes[cell].lastVisited.ContainsKey(visitor) && _nodes[target].lastVisited.ContainsKey(visitor))
                {
                    if (_nodes[cell].lastVisited[visitor].CompareTo (_nodes[target].lastVisited[visitor]) < 0 ) {
                        target = cell;
                    }
                } else if(!_nodes[cell].lastVisited.ContainsKey(visitor)) {
                    target = cell;
                }
            }

            return target;
        }
        

        public bool IsNode(Cell cell)
        {
            return _nodes.ContainsKey(cell);
        }

        /// <summary>
        /// Edges are directed, so IsConnected(a, b) can be true while IsConnected(b, a) is false.
        /// </summary>
        public bool IsConnected(Cell from, Cell to)
        {
            if (!_nodes.ContainsKey(from))
            {
                return false;
            }

            return _nodes[from].Connections.Contains(to);
        }

        /// <summary>
        /// Stamps local time for this visitor; cells that are not nodes are ignored.
        /// GetLeastVisitedCell reads these stamps.
        /// </summary>
        public void VisitCell(Cell visited, GameEntity visitor)
        {
            if(_nodes.ContainsKey(visited))
            {
                _nodes[visited].lastVisited[visitor] = DateTime.Now;
            }
        }

        /// <summary>
        /// Scans all nodes by Manhattan distance; the first node found at the smallest distance
        /// wins. From (0,0), nodes (2,1) and (1,1) give (1,1) at distance 2. With no nodes it
        /// returns null.
        /// </summary>
        public Cell GetNearestCell(Cell cellFrom)
        {
            Cell nearestCell = null;
            int nearestDist = int.MaxValue;

            foreach (var entryPair in _nodes)
            {
                Cell target = entryPair.Key;
                int dist = Math.Abs(target.X - cellFrom.X) + Math.Abs(target.Y - cellFrom.Y);

                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearestCell = target;
                }
            }

            return nearestCell;
        }

        /// <summary>
        /// Returns the node's own connection set, not a copy, so it reflects later edits. Cells
        /// outside the graph get an empty sequence.
        /// </summary>
        internal IEnumerable<Cell> GetNextCells(Cell cell)
        {
            if (!_nodes.ContainsKey(cell))
            {
                return Enumerable.Empty<Cell>();
            }

            return _nodes[cell].Connections;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [NonSerialized]
        private bool _disposed = false;

        /// <summary>
        /// Bus subscriptions are released only on an explicit Dispose; a finalizer call just marks
        /// the object disposed.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            if (explicitCall)
            {
                foreach (var subscription in _subscriptions)
                {
                    subscription.Dispose();
                }
            }

            _disposed = true;
        }

        ~PathNetwork()
        {
            Dispose(false);
        }

        /// <summary>
        /// Every job provider on the GameObject layer within 15 cells of the placed cell on both
        /// axes re-registers. A placement at (20,20) reaches a provider at (5,35) but not one at
        /// (4,20). The entities come from the current instance's entity manager, not from
        /// _entityManager.
        /// </summary>
        private void OnPlacementFinished(PlacementFinishedMessage msg)
        {
            var entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;

            var radius = 15;

            foreach (var jobprovider in entityManager.GetEntitiesOfRendererLayer("GameObject").Where(each => (each.HasModule<JobProviderModule>() && msg.Cell.X >= each.Spatial.Cell.X - radius && msg.Cell.X <= each.Spatial.Cell.X + radius && msg.Cell.Y >= each.Spatial.Cell.Y - radius && msg.Cell.Y <= each.Spatial.Cell.Y + radius)))
            {
                jobprovider.GetModule<JobProviderModule>().ReRegister();
            }
        }

        private class NavNode
        {
            /// <summary>
            /// Outgoing edges only.
            /// </summary>
            public readonly HashSet<Cell> Connections = new HashSet<Cell>();
            /// <summary>
            /// Last visit time per visitor, written by VisitCell.
            /// </summary>
            public Dictionary<GameEntity, DateTime> lastVisited;

            public NavNode()
            {
                this.lastVisited = new Dictionary<GameEntity, DateTime>();
            }

            internal void ConnectTo(Cell cell)
            {
                Connections.Add(cell);
            }

            internal void DisconnectFrom(Cell cell)
            {
                Connections.Remove(cell); 
            }
        }

        private class FloodNode
        {
            public Cell cell;
            public int cost;
            /// <summary>
            /// Back-pointer toward the flood start; it is null on the start itself and on unreached
            /// nodes.
            /// </summary>
            public FloodNode prev;

            public void Reset()
            {
                cost = Int32.MaxValue;
                prev = null;
            }
        }

        /// <summary>
        /// Creates flood nodes lazily with an unreached cost; they stay cached for later floods.
        /// </summary>
        private FloodNode GetFloodNode(Cell cell)
        {
            if (!_floodNodes.ContainsKey(cell))
            {
                _floodNodes[cell] = new FloodNode { cell = cell, cost = Int32.MaxValue };
            }

            return _floodNodes[cell];
        }

        /// <summary>
        /// A start equal to the goal gives a one-cell path. The flood is reused when the start
        /// matches the last one and no node was added or removed since. The path is built by
        /// following prev from the goal and then reversed: for A-&gt;B-&gt;C the walk collects C,
        /// B, A and the result is A, B, C. Null means the goal is unknown or unreachable.
        /// </summary>
        public IEnumerable<Cell> FindPath(Cell from, Cell to)
        {
            if (from == to)
            {
                return new[] { from };
            }

            if (from != _lastFloodStart) {
                Flood (from);
            }

            if (_floodNodes.ContainsKey(to) ) {
                FloodNode node = _floodNodes[to];
                if(node.prev != null)
                {
                    var path = new List<Cell> ();
                    path.Add (to);

                    for (FloodNode step = _floodNodes[to].prev; step != null; step = step.prev) {
                        path.Add (step.cell);
                    }

                    path.Reverse ();
                    return path;
                }
            }

            return null;
        }
        /// <summary>
        /// Breadth-first search that uses a list as a FIFO queue. Every edge costs 1, so each
        /// reached node ends with its hop count from the start and a prev along a shortest path.
        /// </summary>
        private void Flood(Cell from)
        {
            foreach (var each in _floodNodes.Values)
            {
                each.Reset();
            }

            _lastFloodStart = from;

            // The start is recorded before this check, so an unknown start stays cached. Later
            // calls from it return null until the graph changes.
            if (!_nodes.ContainsKey(from))
            {
                Logger.Log("unknown pathpos: " + from.ToString());
                return;
            }
            var navnode = _nodes[from];
            var current = GetFloodNode(from);
            current.cost = 0;

            List<FloodNode> nodesToBeEvaluated = new List<FloodNode>();
            nodesToBeEvaluated.Add(current);

            while (nodesToBeEvaluated.Count > 0)
            {
                current = nodesToBeEvaluated[0];
                nodesToBeEvaluated.RemoveAt(0);

                navnode = _nodes[current.cell];                
                foreach (var connection in navnode.Connections) {
                    var newCost = current.cost + 1;
                    FloodNode next = GetFloodNode(connection);
                    // Only a cheaper cost re-queues a node. The start has cost 0, so edges back to
                    // it never change it.
                    if (newCost < next.cost) {
                        next.cost = newCost;
                        next.prev = current;
                        nodesToBeEvaluated.Add(next);
                    }
                }
            }
        }
    }
}
