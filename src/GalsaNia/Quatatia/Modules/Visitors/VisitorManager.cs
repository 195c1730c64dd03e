/*
 * Keeps the park's spawned visitor entities in step with the simulated target count, and hands out
 * need bubbles and relative happiness to those visitors' need providers. The park simulator calls
 * AdvanceSimulation with each new ParkState, which records the peak statistic and redistributes
 * bubbles and happiness bands. It calls UpdateSimulation to spawn or despawn entities toward the
 * lower of the target and VisitorCap. Spawning and despawning keep _visitorEntities and
 * _needProviders in step and rerun the bubble update. Nothing spawns until a ParkMessage arrives,
 * and a DeInitializeApplicationMessage empties both lists. The class also serves as task handler
 * for the visitor statistic tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Moods;
using GalsaNia.Quatatia.Modules.Needs;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorManager : ITaskHandler, ISimulationListener
    {
        /// <summary>
        /// Statistic key for the highest target visitor count seen; it backs the "visitorsonce"
        /// task.
        /// </summary>
        public const string STATISTIC_VISITORS_AT_ONCE = "visitors_at_once";

        /// <summary>
        /// Cap used by VisitorCap for any setting other than None and Medium.
        /// </summary>
        private const int MaxVisitors = 40;
        /// <summary>
        /// Cap used by VisitorCap for the Medium setting.
        /// </summary>
        private const int MinVisitors = 20;
        /// <summary>
        /// Limits how many visitors one UpdateSimulation call may spawn; despawning has no such
        /// limit.
        /// </summary>
        private const int MaxParallelSpawns = 3;

        /// <summary>
        /// Ids picked uniformly at random on spawn. The gender and age counters are chosen by
        /// substring, and "woman" is checked before "man" because "visitor.woman" also contains
        /// "man"; grandpa and grandma fall through to the elder counter.
        /// </summary>
        public static readonly string[] gameObjectIds = new string[]
        {
            "visitor.boy", "visitor.girl", "visitor.man", "visitor.woman", "visitor.grandpa", "visitor.grandma"
        };

        /// <summary>
        /// Incremented in GetGameObjectId when an id is chosen and decremented in DeSpawnVisitor
        /// based on the entity's sprite name.
        /// </summary>
        public int ChildCount { get; set; }
        public int MenCount { get; set; }
        public int WomenCount { get; set; }
        public int ElderCount { get; set; }

        /// <summary>
        /// Latest target from the park state; UpdateSimulation moves the entity count toward it.
        /// </summary>
        private int _targetVisitorCount;
        /// <summary>
        /// Highest target seen so far, so the peak statistic only ever rises.
        /// </summary>
        private int _peakVisitorCount;

        /// <summary>
        /// Spawned visitors in spawn order; DeSpawnVisitor always removes index 0, the oldest.
        /// </summary>
        private List<GameEntity> _visitorEntities = new List<GameEntity>();
        /// <summary>
        /// Every INeedProvider behaviour of the spawned visitors' agents. It is reordered by
        /// happiness on each AdvanceSimulation, so its order does not follow spawn order.
        /// </summary>
        private List<INeedProvider> _needProviders = new List<INeedProvider>();
        private VisitorFactory _visitorFactory;
        private Random _random = new Random();
        /// <summary>
        /// Set by the first ParkMessage; SpawnVisitor and DeSpawnVisitor return at once while it is
        /// false.
        /// </summary>
        private bool _parkReady;
        private IMessageBus _messageBus;
        private readonly IInstanceManager _instanceManager;
        /// <summary>
        /// Set in AdvanceSimulation and read by UpdateNeed and UpdateRelativeHappiness, so it must
        /// be assigned before they run.
        /// </summary>
        private ParkState _currentState;
        private IStatistics _statistics;

        public int VisitorCap
        {
            get
            {
                // Maps the cap setting to a limit: None gives 0, so no visitors spawn; Medium
                // gives 20; any other value gives 40.
                return _settings.Settings.VisitorCapLevel == GalsaNia.Quatatia.Modules.Settings.VisitorCap.None ? 0 : _settings.Settings.VisitorCapLevel == GalsaNia.Quatatia.Modules.Settings.VisitorCap.Medium ? MinVisitors : MaxVisitors;
            }
        }

        private ISettingsManager _settings;
        /// <summary>
        /// Target as of the previous UpdateSimulation call, compared with the new target to detect
        /// a rise.
        /// </summary>
        private int _currentVisitors;

        /// <summary>
        /// Maps task type to the statistic whose value drives that task's progress.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;

        /// <summary>
        /// Registers this instance as simulation listener and task handler and subscribes to the
        /// park and de-initialize messages. The task stat table is built before registering as a
        /// task handler, so CreateTask can look types up.
        /// </summary>
        public VisitorManager(IMessageBus messageBus, IInstanceManager instanceManager, ParkSimulator parkSimulator, VisitorFactory visitorFactory, IStatistics statistics, ISettingsManager settings, ITaskFactory taskFactory)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            parkSimulator.RegisterSimulationListener(this);
            _visitorFactory = visitorFactory;
            _settings = settings;
            _statistics = statistics;
            _messageBus.Subscribe<ParkMessage>(OnParkMessage);
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeMessage);

            InitTaskStats();
            taskFactory.RegisterTaskHandler(this);
        }

        /// <summary>
        /// Any ParkMessage counts as the park being ready; the message's content is not read.
        /// </summary>
        private void OnParkMessage(ParkMessage message)
        {
            _parkReady = true;
        }

        /// <summary>
        /// Forgets all visitors and providers so a new session starts from empty lists. The
        /// counters and the peak are left as they are.
        /// </summary>
        private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
        {
            _parkReady = false;
            _currentVisitors = 0;
            _visitorEntities.Clear();
            _needProviders.Clear();
        }

        public void AdvanceSimulation(ParkState state)
        {
            // The peak stat is written only when the target goes above the highest target seen so
            // far, so a falling target leaves the recorded maximum alone.
            if (_peakVisitorCount < state.TargetVisitorCount)
            {
                _peakVisitorCount = state.TargetVisitorCount;
                _statistics.SetStat(STATISTIC_VISITORS_AT_ONCE, state.TargetVisitorCount);
            }

            // Stored for UpdateSimulation, which runs separately and applies the change gradually.
            _targetVisitorCount = state.TargetVisitorCount;
            _currentState = state;
            UpdateAllNeeds();
            UpdateRelativeHappiness();
            // Adds this step's new arrivals to the running "visitors" total, which backs the
            // "visitorstotal" task.
            _statistics.IncrementStat("visitors", state.ParkStateData.new_visitors);
        }

        /// <summary>
        /// Updates the visitors' relative happiness based on the current park state.
        /// Returns the need provider that was first in the list before sorting.
        /// </summary>
        private INeedProvider UpdateRelativeHappiness()
        {
            INeedProvider followVisitor = _needProviders.Count > 0 ? _needProviders[0] : null;

            int numProviders = _needProviders.Count;
            // Ratio of providers to visitor entities, used to scale the park-wide mood counts to
            // the provider list; for example, 20 providers over 20 entities gives 1. It is 0 with
            // no entities, which gives every band size 0.
            float multiplier = _visitorEntities.Count > 0 ? (float)numProviders / (float)_visitorEntities.Count : 0;

            // Ceiling rounds each band up: SadCount 3 with a multiplier of 0.5 gives 1.5, which
            // rounds to 2. The rounded bands can add up to more than the provider count, and then
            // the happier bands get fewer or no providers.
            int numSad = (int)Math.Ceiling(_currentState.SadCount * multiplier);
            int numNeutral = (int)Math.Ceiling(_currentState.NeutralCount * multiplier);
            int numHappy = (int)Math.Ceiling(_currentState.HappyCount * multiplier);

            // Sorts ascending by GetHappyness, so the least happy providers come first and fall
            // into the SAD band.
            _needProviders.Sort(compareHappyness);
            // Each step is the last index, inclusive, of its band. With 2 sad, 3 neutral and 4
            // happy, the steps are 1, 4 and 8: indices 0–1 are SAD, 2–4 NEUTRAL, 5–8 HAPPY and 9
            // onward VERY_HAPPY. With 0 sad, stepSad is -1 and no provider is SAD.
            int stepSad = numSad - 1;
            int stepNeutral = stepSad + numNeutral;
            int stepHappy = stepNeutral + numHappy;

            for (int i = 0; i < _needProviders.Count; i++)
            {
                INeedProvider provider = _needProviders[i];

                if (i <= stepSad)
                {
                    provider.RelativeHappyness = Happyness.SAD;
                }
                else if (i <= stepNeutral)
                {
                    provider.RelativeHappyness = Happyness.NEUTRAL;
                }
                else if (i <= stepHappy)
                {
                    provider.RelativeHappyness = Happyness.HAPPY;
                }
                else
                {
                    provider.RelativeHappyness = Happyness.VERY_HAPPY;
                }
            }

            // The index-0 provider was captured before sorting; AdvanceSimulation ignores this
            // return value.
            return followVisitor;
        }

        /// <summary>
        /// Ascending comparison on GetHappyness for List.Sort. That sort is not stable, so
        /// providers with equal happiness can swap places between calls.
        /// </summary>
        private int compareHappyness(INeedProvider a, INeedProvider b)
        {
            if (a.GetHappyness() > b.GetHappyness())
            {
                return 1;
            }
            if (a.GetHappyness() < b.GetHappyness())
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Each call adds or removes at most one bubble per job type, so a large gap between
        /// requested and shown bubbles closes over several calls.
        /// </summary>
        private void UpdateAllNeeds()
        {
            UpdateNeed(JobType.Souvenirs);
            UpdateNeed(JobType.Wastebins);
            UpdateNeed(JobType.Toilets);
            UpdateNeed(JobType.Food);
            UpdateNeed(JobType.Enclosures);
            UpdateNeed(JobType.Decorations);
        }

        private void UpdateNeed(JobType need)
        {
            // The park state scales its count for this need to the current number of providers.
            int requestedVisitors = _currentState.GetNormalizedNeedCount(need, _needProviders.Count);
            int numBubbled = CountBubbledVisitors(need);

            if (numBubbled < requestedVisitors)
            {
                // Passing true skips providers whose HasTargetNeed() is true, so the bubble goes
                // to the neediest provider that is still eligible.
                INeedProvider provider = GetMostNeedyProvider(need, true);
                if (provider != null)
                {
                    provider.BubbleNeed = need;
                }
            }

            // The two checks exclude each other: a single call either adds one bubble, clears one,
            // or does nothing.
            if (numBubbled > requestedVisitors)
            {
                // Clearing picks the least needy provider that is showing this need.
                INeedProvider provider = _needProviders.Where(p => p.BubbleNeed == need).OrderBy(p => p.GetNeedValue(need)).FirstOrDefault();
                if (provider != null)
                {
                    provider.BubbleNeed = null;
                }
            }
        }

        /// <summary>
        /// Public lookup with no filtering by default; it returns the AgentModule of the neediest
        /// provider's owner, or null when there are no eligible providers.
        /// </summary>
        public AgentModule GetMostNeedyVisitor(JobType need, bool ignoreBubbled = false)
        {
            INeedProvider provider = GetMostNeedyProvider(need, ignoreBubbled);
            return provider != null ? provider.Owner.GetModule<AgentModule>() : null;
        }

        private INeedProvider GetMostNeedyProvider(JobType need, bool ignoreBubbled)
        {
            // Starting at -1 lets a need value of 0 win. Because the comparison is strict, the
            // earliest provider in the list wins a tie.
            float value = -1;
            INeedProvider provider = null;

            foreach (var t in _needProviders)
            {
                var behaviour = t;

                // visitors only get one bubble per need
                if (ignoreBubbled && behaviour.HasTargetNeed())
                {
                    continue;
                }

                float currentValue = behaviour.GetNeedValue(need);

                if (currentValue > value)
                {
                    value = currentValue;
                    provider = behaviour;
                }
            }

            return provider;
        }

        private int CountBubbledVisitors(JobType need)
        {
            int count = 0;

            foreach (var t in _needProviders)
            {
                var behaviour = t;

                if (behaviour.BubbleNeed == need)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Example: with target 50, cap 40 and 38 entities, diff is min(50,40)-38 = 2, so two
        /// visitors spawn. With target 30 and 40 entities, diff is -10; the Min with
        /// MaxParallelSpawns leaves it at -10, so all ten despawn in one call.
        /// </summary>
        public void UpdateSimulation()
        {
            int diff = Math.Min(_targetVisitorCount, VisitorCap) - _visitorEntities.Count;
            // up to MaxParallelSpawns only
            diff = Math.Min(diff, MaxParallelSpawns);

            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    SpawnVisitor();
                }
            }
            else
            {
                for (int i = 0; i < Math.Abs(diff); i++)
                {
                    DeSpawnVisitor();
                }
            }

            // Announces a visitor arrival once per call whenever the target has risen since the
            // last call, whether or not any entity actually spawned.
            if (_targetVisitorCount - _currentVisitors > 0)
            {
                _messageBus.Publish(new VisitorEnteredMessage(this));
            }

            _currentVisitors = _targetVisitorCount;
        }

        /// <summary>
        /// Removes the oldest visitor. Its sprite name decides which counter falls, with "woman"
        /// tested before "man" for the same reason as in GetGameObjectId.
        /// </summary>
        private void DeSpawnVisitor()
        {
            if (!_parkReady) return;

            GameEntity visitorEntity = _visitorEntities[0];

            if (visitorEntity.Renderer.SpriteName.Contains("woman"))
            {
                WomenCount--;
            }
            else if (visitorEntity.Renderer.SpriteName.Contains("man"))
            {
                MenCount--;
            }
            else if (visitorEntity.Renderer.SpriteName.Contains("girl") || visitorEntity.Renderer.SpriteName.Contains("boy"))
            {
                ChildCount--;
            }
            else
            {
                ElderCount--;
            }

            // The visitor's providers are unregistered before UpdateAllNeeds, so the bubble
            // recount no longer includes the departing visitor.
            AgentModule agent = visitorEntity.GetModule<AgentModule>();

            foreach (var behaviour in agent.Behaviours)
            {
                if (behaviour is INeedProvider)
                {
                    _needProviders.Remove(behaviour as INeedProvider);
                }
            }

            UpdateAllNeeds();

            _instanceManager.Own.EntityManager.RemoveEntity(visitorEntity);
            _visitorEntities.Remove(visitorEntity);
        }

        /// <summary>
        /// Does nothing until the park is ready and the path network can give a random cell, so a
        /// visitor always has somewhere to stand.
        /// </summary>
        private void SpawnVisitor()
        {
            if (!_parkReady || _instanceManager.Own.PathNetwork.GetRandomCell() == null) return;

            // GetGameObjectId raises a counter only here, after both checks pass, so the counters
            // track entities that were actually created.
            GameEntity visitorEntity = _visitorFactory.CreateEntity(GetGameObjectId(), _instanceManager.Own.PathNetwork);
            _instanceManager.Own.EntityManager.AddEntity(visitorEntity);
            _visitorFactory.MoveCharacterToRandomPathCell(visitorEntity);

            // The entity is added before its providers, keeping the multiplier in
            // UpdateRelativeHappiness tied to this list's size.
            _visitorEntities.Add(visitorEntity);

            AgentModule agent = visitorEntity.GetModule<AgentModule>();

            foreach (var behaviour in agent.Behaviours)
            {
                if (behaviour is INeedProvider)
                {
                    _needProviders.Add(behaviour as INeedProvider);
                }
            }

            UpdateAllNeeds();
        }

        /// <summary>
        /// Picks an id uniformly from gameObjectIds and increments the matching counter as a side
        /// effect.
        /// </summary>
        private string GetGameObjectId()
        {
            string id = gameObjectIds[_random.Next(gameObjectIds.Length)];

            if (id.Contains("woman"))
            {
                WomenCount++;
            }
            else if (id.Contains("man"))
            {
                MenCount++;
            }
            else if (id.Contains("girl") || id.Contains("boy"))
            {
                ChildCount++;
            }
            else
            {
                ElderCount++;
            }

            return id;
        }

        public int VisitorCount { get { return _visitorEntities.Count; } }

        /// <summary>
        /// For a registered type, builds a counting task whose progress reads the mapped statistic
        /// and which re-evaluates when that statistic changes. Any other type returns null.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask task = null;
            if (_taskStats.ContainsKey(taskType))
            {
                ITaskStat stat = _taskStats[taskType];
                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_messageBus, stat.StatField));
            }
            return task;
        }

        /// <summary>
        /// This handler supplies no task actions.
        /// </summary>
        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            return null;
        }

        /// <summary>
        /// Only the two built-in visitor task types get the visitor icon; types added through
        /// AddTaskStat get none here.
        /// </summary>
        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType == "visitorsonce" || taskType == "visitorstotal")
            {
                iTask.IconProvider = new TaskIconImageProvider("visitor_icon");
            }
        }

        /// <summary>
        /// Built-in tasks: "visitorsonce" follows the peak statistic and "visitorstotal" follows
        /// the running visitor total.
        /// </summary>
        private void InitTaskStats()
        {
            _taskStats = new ITaskStat[]
            {
                new TaskStat("visitorsonce", STATISTIC_VISITORS_AT_ONCE),
                new TaskStat("visitorstotal", "visitors"),
            }.ToDictionary(each => each.TaskType);
        }

        /// <summary>
        /// The first registration of a task type wins; later stats with the same type are ignored.
        /// </summary>
        public void AddTaskStat(ITaskStat stat)
        {
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
