/*
 * Keeps the user's statistics as a name-to-float map fetched from the server through UserService,
 * and turns them into tasks for the task system. InitializeSelf hooks the server completion
 * events, requests the full list and registers itself as a task handler on the bus; the list's
 * arrival replaces the map and marks the service initialized. Every change to a single stat, local
 * or from the server, goes through setStat, which publishes a StatisticChangedMessage that
 * counting tasks built by CreateTask listen for. Stat actions are delegated to registered
 * IStatActionProvider instances, and CreateTaskAction picks a park entity to focus for a task
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Quatatia.User;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Statistics {

    /// <summary>
    /// Handles retrieving and refreshing of statistics during a session.
    /// </summary>
    public class Statistics : InitializableService, IStatistics, ITaskHandler {
        private UserService _userService;
        /// <summary>
        /// Null until the full statistics response arrives, so every read and write of a stat here
        /// needs that response first.
        /// </summary>
        private Dictionary<string, float> _stats;
        /// <summary>
        /// Kept in registration order; for amount queries the first provider that offers an action
        /// is the one that answers.
        /// </summary>
        private List<IStatActionProvider> _actionProvider;
        /// <summary>
        /// Maps a task type to the stat field its counting task tracks; seeded by initTaskStats and
        /// extended by AddTaskStat.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;

        /// <summary>
        /// Not injected; fetched from the ServiceLocator on the first CreateTaskAction call and
        /// reused afterwards.
        /// </summary>
        private IInstanceManager _instanceManager;
        /// <summary>
        /// Single write path for stats: stores the value, adding the key if absent, then publishes
        /// the change, so task triggers see every update.
        /// </summary>
        protected void setStat(string stat, float value) {
            _stats[stat] = value;
            notifyStatChanged(stat, value);
        }

        private void notifyStatChanged(string stat, float newValue) {
            _bus.Publish<StatisticChangedMessage>(new StatisticChangedMessage(this, stat, newValue));
        }

        public Statistics(UserService userService, IMessageBus bus) : base(bus) {
            _userService = userService;
            // Subscribed at construction, so stat actions reach the providers even before
            // InitializeSelf runs.
            _bus.Subscribe<UpdateStatActionMessage>(UpdateStatAction);
            _actionProvider = new List<IStatActionProvider>();
            // Built in the constructor so CreateTask and AddTaskStat work before the service is
            // initialized.
            initTaskStats();
        }

        public override InitPriority Priority {
            get {
                return InitPriority.NORMAL;
            }
        }

        /// <summary>
        /// Only unhooks the server completion events; the bus subscription made in the constructor
        /// stays in place.
        /// </summary>
        protected override void DeInitializeSelf() {
            Unregister();
        }
        /// <summary>
        /// Initializes the stats, if not done yet - request them from the server,
        /// otherwise just proceed.
        /// </summary>
        protected override void InitializeSelf() {
            // The completion handlers are hooked before the request is sent so the response is not
            // missed.
            Register();
            RefreshStatistics();
            _bus.Publish(new RegisterTaskHandlerMessage(this));
        }

        /// <summary>
        /// Requests the listing of the statistics from the server.
        /// </summary>
        private void RefreshStatistics() {
            _userService.GetStatistics();
        }

        /// <summary>
        /// Connect to server-request responses.
        /// </summary>
        private void Register() {
            _userService.getStatistics.OnComplete += getStatistics_OnComplete;
            _userService.getStatistic.OnComplete += getStatistic_OnComplete;
        }

        /// <summary>
        /// Disconnects from server-request responses.
        /// </summary>
        private void Unregister() {
            _userService.getStatistics.OnComplete -= getStatistics_OnComplete;
            _userService.getStatistic.OnComplete -= getStatistic_OnComplete;
        }

        /// <summary>
        /// Statistics item, when were initially requested and received.
        /// </summary>
        /// <param name="response">All user statistics.</param>
        private void getStatistics_OnComplete(Dictionary<string, float> response) {
            // Replaces the whole map with the response instance, discarding any values set locally
            // before the list arrived.
            _stats = response;

            _bus.Publish(new StatisticsReceivedMessage(this));
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Statistics item has been requested and received.
        /// </summary>
        /// <param name="response">Statistics item result.</param>
        private void getStatistic_OnComplete(GetStatisticResponse response) {
            // A single-stat refresh overwrites that field and publishes the change exactly like a
            // local write.
            setStat(response.Field, response.Value);
        }

        /// <summary>
        /// Receive a user statistic entry.
        /// </summary>
        /// <param name="field">Statistic entry to get</param>
        /// <returns>The stat requested.</returns>
        public float GetStatistic(string field) {
            // Missing fields read as 0, unlike GetStatValue, which throws KeyNotFoundException.
            if (_stats.ContainsKey(field)) {
                return _stats[field];
            }

            return 0f;
        }

        public void AddActionProvider(IStatActionProvider provider) {
            // Duplicates are ignored so one provider is never advanced twice for the same action
            // in UpdateStatAction.
            if (!_actionProvider.Contains(provider)) {
                _actionProvider.Add(provider);
            }
        }

        public int GetActionAmount(string action, int id) {
            foreach (IStatActionProvider provider in _actionProvider) {
                // Only the first provider offering the action is asked; 0 is returned when none
                // offers it.
                if (provider.ProvidesAction(action)) {
                    return provider.GetActionAmount(action, id);
                }
            }

            return 0;
        }

        public int GetActionSetAmount(string action) {
            foreach (IStatActionProvider provider in _actionProvider) {
                if (provider.ProvidesAction(action)) {
                    return provider.GetActionSetAmount(action);
                }
            }

            return 0;
        }

        public void SetStat(string statName, float value) {
            this.setStat(statName, value);
        }

        public void IncrementStat(string statName, float amount) {
            // Absent stats start from the amount: incrementing a missing stat by 3 gives 3, while
            // an existing 5 becomes 8. Both paths publish a change.
            if (HasStat(statName)) {
                setStat(statName, _stats[statName] + amount);
            } else {
                setStat(statName, amount);
            }
        }

        public bool HasStat(string statName) {
            return _stats.ContainsKey(statName);
        }

        public float GetStatValue(string statName) {
            // Throws KeyNotFoundException for a missing stat; check HasStat first or use
            // GetStatistic for a 0 default.
            return _stats[statName];
        }

        public void RefreshStat(string statName) {
            // Asynchronous: the new value arrives later through getStatistic_OnComplete, which
            // stores and publishes it.
            _userService.GetStatistic(statName);
        }

        private void UpdateStatAction(UpdateStatActionMessage message) {
            foreach (var provider in _actionProvider) {
                // Unlike the amount queries, every provider offering the action is advanced, not
                // just the first.
                if (provider.ProvidesAction(message.Action)) {
                    provider.ProgressAction(message.Action, message.Data, message.Progress);
                }
            }

            // Marks the service initialized only once the statistics list has arrived.
            if (_stats != null) {
                IsInitializedSelf = true;
            }
            // Published for every message, whether or not any provider handled the action.
            _bus.Publish(new StatActionChangedMessage(this, message.Action));
        }

        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target) {
            ITask task = null;

            // Task types without a registered stat produce no task and return null.
            if (_taskStats.ContainsKey(taskType)) {
                var stat = _taskStats[taskType];

                // For example taskType "feed" tracks "animals_fed": progress reads that stat
                // through this service, and the trigger listens on the bus for changes to that
                // field.
                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(this, stat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
            }

            return task;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param) {
            ITaskAction action = null;
            if (_instanceManager == null) {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }

            GameEntity entity = null;


            // Each branch takes the first matching entity of the own park and stops searching; the
            // chosen entity's cell becomes the focus target at the end.
            if (taskType == "clean" || taskType == "entertain" || taskType == "feed") {
                IEnumerable<GameEntity> animals = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);

                foreach (GameEntity e in animals) {
                    AnimalDataProvider prov = e.GetModule<AnimalDataProvider>();

                    // Task types map to animal needs: clean to care, entertain to fun, feed to
                    // food.
                    if ((taskType == "clean" && prov.MayHandleNeed("care")) ||
                        (taskType == "entertain" && prov.MayHandleNeed("fun")) ||
                        (taskType == "feed" && prov.MayHandleNeed("food"))) {
                        entity = e;
                        break;
                    }

                }
            }

            // collect needs a building with a visible collect pin; accel needs a building whose
            // construction may be accelerated.
            if (taskType == "collect" || taskType == "accel") {
                IEnumerable<GameEntity> buildings = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);

                foreach (GameEntity e in buildings) {
                    BuildingDataProvider prov = e.GetModule<BuildingDataProvider>();

                    if ((taskType == "collect" && prov.IsPinVisible("collect")) ||
                        (taskType == "accel" && e.GetModule<ConstructionModule>().Data.MayAccelerate)) {
                        entity = e;
                        break;
                    }
                }
            }

            if (taskType == "water") {
                IEnumerable<GameEntity> decorations = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);

                foreach (GameEntity e in decorations) {
                    DecorationDataProvider prov = e.GetModule<DecorationDataProvider>();

                    if ((taskType == "water" && prov.HasJob(JobType.Gardening))) {
                        entity = e;
                        break;
                    }
                }
            }

            // Scans all entities for the one carrying the park entrance module and focuses its
            // owner.
            if (taskType == "collect_park") {
                IEnumerable<GameEntity> entities = _instanceManager.Own.EntityManager.GetEntities();

                foreach (GameEntity e in entities) {
                    ParkEntranceModule prov = e.GetModule<ParkEntranceModule>();
                    if (prov != null) {
                        entity = prov.Owner;
                        break;
                    }
                }
            }

            // expand focuses the first expansion button right away and sets no entity, so this
            // type returns no action.
            if (taskType == "expand") {
                ParkExpansions openParkButton = GameObject.FindObjectOfType<ParkExpansions>();
                if (openParkButton != null && openParkButton.ExpansionButtons != null) {
                    var focusParkButton = openParkButton.ExpansionButtons.FirstOrDefault();
                    if (focusParkButton != null) {
                        focusParkButton.GetComponent<ExpansionButton>().Focus();
                    }
                }
            }

            // Takes the first enclosure found, without checking its state.
            if (taskType == "expandenclosures") {
                var enclosures = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
                GameEntity enclosure = enclosures.FirstOrDefault();
                if (enclosure != null) {
                    entity = enclosure;
                }
            }

            // Types with no matching entity, or outside every branch above such as trade or
            // playedinrow, yield null.
            if (entity != null) {
                action = new FocusGameObjectAction(new FocusMessage(entity.Spatial.Cell, this), _bus);
            }

            return action;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param) {
            // Icon names do not always equal the task type: clean uses care and collect_park uses
            // collectMoney. Types in the empty branches and any unlisted type keep whatever
            // IconProvider the task already has.
            if (taskType == "clean") {
                iTask.IconProvider = new TaskIconImageProvider("care");
            } else if (taskType == "entertain") {
                iTask.IconProvider = new TaskIconImageProvider("entertain");
            } else if (taskType == "feed") {
                iTask.IconProvider = new TaskIconImageProvider("feed");
            } else if (taskType == "collect" || taskType == "accel" || taskType == "emptycans" || taskType == "removetrash") {
             //do nothing
            } else if (taskType == "water") {
            //do nothing
            } else if (taskType == "collect_park") {
                var provider = new TaskIconImageProvider("collectMoney");
                iTask.IconProvider = provider;
            } else if (taskType == "expand") {
                iTask.IconProvider = new TaskIconImageProvider("park_extend");
            } else if (taskType == "expandenclosures") {
                iTask.IconProvider = new TaskIconImageProvider("expand_enclosure");
            } else if (taskType == "playedinrow") {
                iTask.IconProvider = new TaskIconImageProvider("days_played_in_row");
            }
        }

        private void initTaskStats() {
            // ToDictionary keys by TaskType and throws on a duplicate key, so each type must
            // appear once in this list.
            _taskStats = new ITaskStat[]{new TaskStat("collect",              "collected_money"),
                               new TaskStat("collect_park",         "collected_money_park"),
                               new TaskStat("expand",               "zoo_extensions"),
                               new TaskStat("playedinrow",          "played_in_row"),
                               new TaskStat("trade",                "trades"),
                               new TaskStat("accel",                "buildings_accelerated"),
                               new TaskStat("expandenclosures",     "enclosure_extensions"),
                               new TaskStat("feed",                 "animals_fed"),
                               new TaskStat("clean",                "animals_cleaned"),
                               new TaskStat("entertain",            "animals_entertained"),
                               new TaskStat("water", "plants_watered")}.ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(GalsaNia.Quatatia.Modules.Tasks.ITaskStat stat) {
            // The first stat registered for a type wins; later ones for the same type, including
            // the built-in ones, are silently ignored.
            if (!_taskStats.ContainsKey(stat.TaskType)) {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
