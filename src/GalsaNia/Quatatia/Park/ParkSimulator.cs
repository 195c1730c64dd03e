/*
 * Drives the park's two clocks from an external updater. Every 3 seconds of accumulated time it
 * runs a local game tick on all registered simulation listeners and publishes GameTickMessage.
 * Every 60 seconds it requests a fresh park simulation from ParkService and publishes
 * SimTickMessage. The server response is stored in one shared ParkState, handed to the own
 * instance's ParkManager, used to advance every listener, and then used to spread employee work
 * across job-providing buildings. Listeners are collected from entity modules as entities are
 * added or removed through the message bus, and nothing ticks until IsInitialized is true.
 */
using GalsaNia.Core.WebServices;
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Park
{
    public class ParkSimulator : InitializableService, IUpdatable
    {
        /// <summary>
        /// Seconds between game ticks and between server refreshes; TimedUpdate compares the
        /// accumulators below against these.
        /// </summary>
        const float gameTickDelta = 3;
        const float simTickDelta = 60;
        
        /// <summary>
        /// The single ParkState instance returned by GetCurrentParkState; each server response
        /// overwrites its data in place, so anyone holding the reference sees the latest state.
        /// </summary>
        ParkState _mainParkState;
        ParkService _parkService;
        readonly IInstanceManager _instanceManager;
        float _gameTickDelta;
        float _simTickDelta;
        
        /// <summary>
        /// A set, so registering the same module twice has no effect and removing an absent one
        /// does nothing.
        /// </summary>
        HashSet<ISimulationListener> _simulationListeners;
        
        public ParkSimulator(IMessageBus messageBus, ParkService service, IInstanceManager instanceManager) : base(messageBus)
        {
            _parkService = service;
            _instanceManager = instanceManager;
            _mainParkState = new ParkState();
            _simulationListeners = new HashSet<ISimulationListener>();
        }
        
        public override InitPriority Priority { get { return InitPriority.After; } }

        public override void InitPhase(InitPriority phase)
        {
            base.InitPhase(phase);
            // At the post phase one sim tick message goes out and the first server refresh starts
            // at once, without waiting 60 seconds.
            if (phase == InitPriority.Post)
            {
                _bus.Publish(new SimTickMessage(this));
                RefreshMainParkSimulation();
            }
        }
        
        protected override void InitializeSelf() {
            // These handlers stay attached until DeInitializeSelf detaches them, so responses to
            // every GetParkSimulation request are handled in getParkSimulation_OnComplete.
            _parkService.getParkSimulation.OnComplete += getParkSimulation_OnComplete;
            _parkService.getParkSimulation.OnError += onError;
            
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(OnEntityAdded));
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved));

            AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));
            
            IsInitializedSelf = true;
        }

        void OnGameResumed (GameResumedMessage msg)
        {
            if (IsInitialized == true)
            {
                Logger.Log("[Game:b]Park Simulator resuming - Getting state from server", LogLevel.Information);
                // Setting the accumulator to the full interval makes the next TimedUpdate call
                // trigger a server refresh straight away.
                _simTickDelta = simTickDelta;
            }
        }
        
        protected override void DeInitializeSelf() {
            _parkService.getParkSimulation.OnComplete -= getParkSimulation_OnComplete;
            _parkService.getParkSimulation.OnError -= onError;
        }

        public void RegisterSimulationListener (ISimulationListener module)
        {
            _simulationListeners.Add(module);
        }

        public void DeregisterSimulationListener (ISimulationListener module)
        {
            _simulationListeners.Remove(module);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            if (IsInitialized == true)
            {
                // Both accumulators grow by the elapsed time. At most one game tick runs per call,
                // and subtracting the interval keeps the surplus: 2.5 + 1.0 = 3.5 ticks once and
                // leaves 0.5.
                _gameTickDelta += dtime;
                _simTickDelta += dtime;
                if (_gameTickDelta >= gameTickDelta)
                {
                    GameTick();
                    _gameTickDelta -= gameTickDelta;
                }
                // The sim accumulator is reset to zero inside RefreshMainParkSimulation rather
                // than reduced, so any surplus over 60 seconds is dropped. SimTickMessage is
                // published right after the request is issued, not when its response is handled.
                if (_simTickDelta >= simTickDelta)
                {
                    Logger.Log("SIMTICK", LogLevel.Information);
                    RefreshMainParkSimulation();
                    _bus.Publish(new SimTickMessage(this));
                }
            }
            return true;
        }

        public ParkState GetCurrentParkState()
        {
            return _mainParkState;
        }

        void GameTick()
        {
            UpdateSimulationListeners();
            _bus.Publish(new GameTickMessage(this));
        }

        void RefreshMainParkSimulation()
        {
            // Restarting the count here keeps both callers, InitPhase and TimedUpdate, on one
            // 60-second schedule.
            _simTickDelta = 0;
            
            _parkService.GetParkSimulation();
        }

        void getParkSimulation_OnComplete(GetParkSimulationResponse result)
        {
            // Order matters: the new data goes into the shared state before ParkManager and the
            // listeners read it, and employee work is distributed only after the listeners have
            // advanced.
            _mainParkState.ParkStateData = result;
            _instanceManager.Own.ParkManager.UpdateParkState(_mainParkState);
            AdvanceSimulationListeners(_mainParkState);

            // EmployeeData maps job type keys to job counts; ExecuteAbsenceEmployeeWork counts
            // these down in place as it assigns them.
            if (result.EmployeeData != null)
            {
                ExecuteAbsenceEmployeeWork(result.EmployeeData); 
            }   
        }
        
        void onError(WebError error) {
        }
        
        void OnEntityAdded(EntitiesAddedMessage message)
        {
            // Each listener module of a new entity joins the tick set; OnEntityRemoved mirrors
            // this so removed entities stop being ticked.
            foreach (GameEntity entity in message.Entities)
            {
                foreach (ISimulationListener module in entity.GetModules<ISimulationListener>())
                {
                    RegisterSimulationListener(module);
                }
            }
        }

        void OnEntityRemoved(EntitiesRemovedMessage message)
        {
            foreach (GameEntity entity in message.Entities)
            {
                foreach (ISimulationListener module in entity.GetModules<ISimulationListener>())
                {
                    DeregisterSimulationListener(module);
                }
            }
        }
        
        void UpdateSimulationListeners()
        {
            foreach (ISimulationListener module in _simulationListeners)
            {
                module.UpdateSimulation();
            }
        }
        
        void AdvanceSimulationListeners (ParkState state)
        {
            foreach (ISimulationListener module in _simulationListeners)
            {
                module.AdvanceSimulation(state);
            }
        }

        void ExecuteAbsenceEmployeeWork (Dictionary<string, int> employeeWork)
        {
            // Candidate buildings are all entities with at least one IJobProvider module; each is
            // visited at most once, because it is removed from the list after its turn.
            List<GameEntity> buildings = _instanceManager.Own.EntityManager.GetEntities().Where(each => each.HasModule<IJobProvider>()).ToList();

            // The loop stops when all counts reach zero or no building is left; work that no
            // building can take stays in the dictionary unassigned.
            while (employeeWork.Values.Sum() > 0 && buildings.Count > 0)
            {
                // Random.value can be exactly 1, which would index one past the end; the Min
                // clamps it, so with 4 buildings 1.0 * 4 = 4 becomes 3.
                int index = (int)UnityEngine.Mathf.Min(UnityEngine.Random.value * buildings.Count, buildings.Count - 1);

                GameEntity building = buildings[index];
                foreach (IJobProvider jobProvider in building.GetModules<IJobProvider>())
                {
                    // Keys are copied first because decrementing employeeWork[key] modifies the
                    // dictionary, which must not happen while its key collection is being
                    // enumerated.
                    string[] keys = employeeWork.Keys.ToArray();
                    foreach (string key in keys)
                    {
                        var jobType = (JobType)key;

                        // One job of this type is taken per pass until either its count is spent
                        // or this provider has no more such jobs.
                        while (employeeWork[key] > 0 && jobProvider.HasJob(jobType)) {
                            employeeWork[key]--;
                            jobProvider.DoJob(jobType);
                        }
                    }
                }

                buildings.RemoveAt(index);
           }
        }
    }
}
