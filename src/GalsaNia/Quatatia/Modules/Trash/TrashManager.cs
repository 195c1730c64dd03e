/*
 * Spawns trash pieces in the park, tracks them by cell, and handles their collection and related
 * tutorial tasks. Simulation ticks add pending trash to a private ParkState, and UpdateSimulation
 * turns it into at most one entity per call, placed at a needy visitor's cell or a random path
 * cell. Each piece carries a TrashModule that calls back into CollectWaste when its pin is used or
 * its job is done. Collection plays a sound, shows an XP effect, queues a "collectWaste" batch
 * action and defers entity removal to the next TimedUpdate; a successful batch result then raises
 * the trash_picked statistic. Tasks of the "removetrash", "trash" and "emptycans" kinds measure
 * progress from those statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using Galsania.Quatatia.WebServices.DataTransfer;
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Trash
{
	using TrashEntities = Dictionary<Cell, GameEntity>;

	public class TrashManager : IUpdatable, ITaskHandler, ISimulationListener, IExecutionBatchTarget
    {
        /// <summary>
        /// Used only to pick the sprite variant of new trash.
        /// </summary>
        private readonly Random _random = new Random();
        /// <summary>
        /// At most one trash entity per cell; DropWaste refuses an occupied cell.
        /// </summary>
        private readonly Dictionary<Cell, GameEntity> _trashEntities = new Dictionary<Cell, GameEntity>();
        /// <summary>
        /// Collected entities wait here until TimedUpdate removes them from the entity manager in
        /// one call.
        /// </summary>
        private readonly List<GameEntity> _toRemove = new List<GameEntity>();

        private readonly ExecutionBatchManager _executionBatchManager;
        private readonly IMessageBus _messageBus;
        private readonly ISoundManager _soundManager;
        private readonly IStatistics _statistics;
        private readonly Visitors.VisitorManager _visitorSimulator;

        private IInstanceManager _instanceManager;
        /// <summary>
        /// Owned by this manager and separate from the states passed to AdvanceSimulation, so
        /// pending trash accumulates here across ticks.
        /// </summary>
        private readonly ParkState parkState;

        /// <summary>
        /// Maps a task type to the statistic that measures it; filled by InitTaskStats and extended
        /// by AddTaskStat.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;
		
		public TrashManager(IMessageBus messageBus,
			IInstanceManager instanceManager,
			ParkSimulator parkSimulator,
			Visitors.VisitorManager visitorManager,
			ISoundManager soundManager,
			ExecutionBatchManager executionBatchManager,
			IStatistics statistics,
			ITaskFactory taskFactory)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            parkSimulator.RegisterSimulationListener(this);
            _visitorSimulator = visitorManager;
            _soundManager = soundManager;
            _executionBatchManager = executionBatchManager;
            _statistics = statistics;
			// Runs before the task factory registration so the stat map exists before the factory
			// can ask this handler for tasks.
			InitTaskStats();
            taskFactory.RegisterTaskHandler(this);
            parkState = new ParkState();
        }

        public TrashEntities TrashEntities
        {
            get { return _trashEntities; }
        }

        public GameEntity GetEntity()
        {
            return null;
        }

        /// <summary>
        /// Only a successful "collectWaste" result counts, adding one to trash_picked; that
        /// statistic drives the progress of "trash" tasks.
        /// </summary>
        public void ActionDone(ExecutionBatchResult result)
        {
            if (result.action == "collectWaste" && result.success)
            {
                _statistics.IncrementStat("trash_picked", 1);
            }
        }

        public void ActionFailed(ExecutionBatchResult result) 
        {
        }

        #region ISimulationListener implementation

        public void AdvanceSimulation(ParkState state)
        {
            // Fractions add up across ticks: for example 0.4 three times leaves 1.2 pending.
            parkState.TrashToSpawn += state.TrashToSpawn;
        }

        public void UpdateSimulation()
        {
            if (parkState == null)
                return;

            // A piece spawns only while more than 1 unit is pending, and at most one per call, so
            // 1.2 spawns once and leaves 0.2, and exactly 1.0 spawns nothing yet.
            if (parkState.TrashToSpawn > 1)
            {
				// The visitor most in need of a wastebin is preferred; the drop job is given only
				// after the trash entity was placed at that visitor's cell.
				var AgentModule = _visitorSimulator.GetMostNeedyVisitor(JobType.Wastebins);
				if (AgentModule != null && DropWaste(AgentModule.Owner.Spatial.Cell)) 
				{
					AgentModule.AddBehaviourJob(new DropWasteJob("aergern"));
					parkState.TrashToSpawn--;
				}
				else 
				{
					// Fallback when there is no visitor or the visitor's cell already holds trash;
					// if this also fails, the pending count is kept and retried on the next call.
					var cell = _instanceManager.Own.PathNetwork.GetRandomCell();
					if (cell != null && DropWaste(cell))
					{
						parkState.TrashToSpawn--;
					}
				}
            }
        }

        #endregion

        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            if (_instanceManager == null)
            {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }

			ITask task = null;
            // "removetrash" progress combines the empty-cans and trash statistics and listens for
            // changes to either; any other registered type uses its single statistic, and an
            // unknown type yields null.
            if (taskType.Equals("removetrash"))
            {
				var emptyCans = _taskStats["emptycans"];
				var trash = _taskStats["trash"];
				task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, emptyCans.StatField, trash.StatField));
				task.AddTrigger(new StatisticChangedTrigger(_messageBus, emptyCans.StatField));
				task.AddTrigger(new StatisticChangedTrigger(_messageBus, trash.StatField));
            } 
			else if (_taskStats.ContainsKey(taskType))
			{
				var stat = _taskStats[taskType];
				task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
				task.AddTrigger(new StatisticChangedTrigger(_messageBus, stat.StatField));
			}
			return task;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            var action = (ITaskAction)null;

            if (_instanceManager == null)
            {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }
            
            GameEntity entityToPick = null;
            if (taskType == "emptycans" || taskType == "removetrash")
            {
                IEnumerable<GameEntity> entities = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
                foreach (GameEntity entity in entities)
                {
                    BuildingDataProvider buildModule = entity.GetModule<BuildingDataProvider>();
                    if (taskType == "emptycans" || taskType == "removetrash")
                    {
                        if (buildModule.IsPinVisible("dispose_waste"))
                        {
                            entityToPick = entity;
                            break;
                        }
                    }
                }
            }

            if (taskType == "trash" || taskType == "removetrash")
            {
                TrashManager manager = ServiceLocator.Instance.GetService<TrashManager>();
                GameEntity wasteEntity = manager.TrashEntities.Values.FirstOrDefault();
                if (wasteEntity != null)
                {
                    entityToPick = wasteEntity;
                }
            }
            
            return action;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType == "trash")
            {
            } else if (taskType == "removetrash")
            {
            }
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Flushes the deferred removals, so collected trash stays in the entity manager until the
        /// next update tick.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
            if (_toRemove.Count > 0)
            {
                _instanceManager.Own.EntityManager.RemoveEntities(_toRemove);
                _toRemove.Clear();
            }

            return true;
        }

        /// <summary>
        /// Replaces the pending amount rather than adding to it.
        /// </summary>
        public void SetTrash(float trash)
        {
            parkState.TrashToSpawn = trash;
        }

        /// <summary>
        /// Returns false when no trash is registered at the cell, leaving everything unchanged.
        /// </summary>
        public bool CollectWasteAt(Cell cell)
        {
            if (!_trashEntities.ContainsKey(cell))
            {
                return false;
            }
            
            CollectWaste(_trashEntities[cell]);
            return true;
        }

        public void CollectWaste(GameEntity gameEntity)
        {
            // The entity is looked up by its current cell, which DropWaste set to the cell it was
            // registered under.
            _trashEntities.Remove(gameEntity.Spatial.Cell);
            _soundManager.PlaySound("fegen_sound");

			// The configured XP per unit is rounded up, so 2.3 shows as 3 and 2.0 as 2.
			int amount = (int)Math.Ceiling(ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("xp_per_trash_unit"));
			_messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = amount, GameCell = gameEntity.Spatial.Cell });

			var batch = new Dictionary<string, object>();
			batch.Add("action", "collectWaste");
			// Queued on the lazy batch for this cell's coordinates; its result comes back through
			// ActionDone with the action name "collectWaste".
			_executionBatchManager.LazyBatch.AddBatchActionForEntity(this, gameEntity.Spatial.Cell.X, gameEntity.Spatial.Cell.Y, batch);

            _toRemove.Add(gameEntity);
			parkState.WasteCount--;
        }

        /// <summary>
        /// Returns false without any change when the cell already has trash, which lets
        /// UpdateSimulation keep the pending count.
        /// </summary>
        private bool DropWaste(Cell cell)
        {
            if (_trashEntities.ContainsKey(cell))
            {
                return false;
            }

            // update state
            parkState.WasteCount++;

            GameEntity e = new GameEntity();

            // Renderer
            e.Renderer = new SpriteRenderModule();
            e.Renderer.Layer = "GameObject";
            e.Renderer.SpriteName = GetRandomSpriteName();
            
            // Spatial
            e.Spatial = new SpatialModule(e);
            // Places the 1x1 footprint at the cell, then moves the entity to the cell centre half
            // a cell in on each axis.
            e.Spatial.Reset(Convert.ToSingle(cell.X), Convert.ToSingle(cell.Y), new CellSet(0, 0, 1, 1));
            e.Spatial.MoveTo(cell.X + 0.5f, cell.Y + 0.5f);

            e.CurrentState = GameEntityState.IDLE;
            
            TrashModule waste = new TrashModule(this);
            e.AddModule(waste);

			// The job provider covers the same 1x1 footprint and delegates job queries to the
			// TrashModule.
			var jobProvider = new JobProviderModule(ServiceLocator.Instance.GetService<IJobProviderRegistry>(), new CellSet(0, 0, 1, 1), waste);
			e.AddModule(jobProvider);

            GameObjectDefinition def = new GameObjectDefinition();
            def.Components = new List<GameObjectComponentRef>();
            def.Components.Add(
                new GameObjectComponentRef()
                {
                    id = "waste",
                    compref = "waste",
                    resourcePack = "galsania.resources.images.park.statics.scatter",
                    skin = e.Renderer.SpriteName,
                    type = "object"
                }
            );
            e.AddModule(def);

            PinModule pins = new PinModule(_messageBus, "standardpin");
            e.AddModule(pins);

            // The entity is added and registered under its cell before its pin is shown.
            _instanceManager.Own.EntityManager.AddEntity(e);

            _trashEntities[cell] = e;

            pins.ShowPin(TrashModule.WASTE_PIN, 1);
            
            return true;
        }

        private string GetRandomSpriteName()
        {
            // Random.Next excludes its upper bound, so names run from waste_1 to waste_5.
            string spriteName = "waste_" + _random.Next(1, 6);
            return spriteName;
        }

		/// <summary>
		/// The first stat registered for a task type wins; later ones with the same type are
		/// ignored.
		/// </summary>
		public void AddTaskStat(ITaskStat stat)
		{
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
			    _taskStats.Add(stat.TaskType, stat);
            }
		}
		
		private void InitTaskStats()
		{
			// Two built-in task types, each bound to the statistic that counts it.
			_taskStats = new ITaskStat[]
			{
                new TaskStat("trash", "trash_picked"),
                new TaskStat("emptycans", "trashcans_emptied")
			}.ToDictionary(each => each.TaskType);
		}
	}
}
