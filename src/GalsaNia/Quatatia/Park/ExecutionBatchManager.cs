/*
 * Sends queued park actions to the server in two batches and applies what the server returns. Both
 * the main batch and the lazy batch hand their entries to ParkService.ExecuteBatch with their own
 * id. The lazy batch is flushed from TimedUpdate once enough time has accumulated. InitializeSelf
 * must run before any response is handled, since it subscribes to the service's completion and
 * error events. Each response is matched by batch id, its results are applied entry by entry, and
 * the batch is then reset.
 */
using System;using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park {

    using GalsaNia.Core.Game.Entities;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;

    public class ExecutionBatchManager : InitializableService, IUpdatable {
        const int BATCH_TIMER_DELAY = 5;

        private ParkService _parkService;
        private ICardManager _cardManager;
        private IBalanceProvider _paymentManager;
        private GalsaNia.Core.Game.Input.IInputManager _inputManager;
        private ExecutionBatch _executionBatch;
        private ExecutionBatch _lazyBatch;
        private IUserLevelProvider _levelProvider;
        private float _lazyBatchTimer = 0f;

        public ExecutionBatchManager(IMessageBus messageBus, ParkService parkService, ICardManager cardManager, IBalanceProvider paymentManager, IInputManager inputManager, IUserLevelProvider levelProvider) : base(messageBus) {
            this._parkService = parkService;
            this._cardManager = cardManager;
            this._paymentManager = paymentManager;
            this._inputManager = inputManager;
            this._levelProvider = levelProvider;

            // Both batches share one execution delegate, so only their ids tell their responses
            // apart in executeBatch_OnComplete.
            this._executionBatch = new ExecutionBatch(1, "main");
            this._executionBatch.ExecutionDelegate = ExecuteBatch;

            this._lazyBatch = new ExecutionBatch(30, "lazy");
            this._lazyBatch.ExecutionDelegate = ExecuteBatch;
        }

        public override InitPriority Priority {
            get {
                return InitPriority.Novelty;
            }
        }

        public ExecutionBatch ImmediateBatch {
            get {
                return this._executionBatch;
            }
        }

        public ExecutionBatch LazyBatch {
            get {
                return this._lazyBatch;
            }
        }

        public void ExecuteBatch(ExecutionBatch batch, List<Dictionary<string, object>> data) {
            // The batch id is passed along so the response can be routed back to the batch that
            // sent it.
            this._parkService.ExecuteBatch(data, batch.Id);
        }

        public void SetUpdater(IUpdater updater) {
            // Registers this service for timed updates; without it the lazy batch is never flushed
            // by the timer.
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime) {
            this._lazyBatchTimer += dtime;
            // Leftover time is dropped on reset: with 4.9 accumulated and a 0.3 step, the batch
            // executes at 5.2 and the timer restarts at 0, not 0.2.
            if (this._lazyBatchTimer >= BATCH_TIMER_DELAY) {
                this._lazyBatch.Execute();
                this._lazyBatchTimer = 0;
            }
            return true;
        }

        protected override void InitializeSelf() {
            this._parkService.executeBatch.OnComplete += executeBatch_OnComplete;
            this._parkService.executeBatch.OnError += OnError;
            this.IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf() {
            // Handlers are removed first, so completions arriving afterwards no longer reach
            // either batch.
            this._parkService.executeBatch.OnComplete -= executeBatch_OnComplete;
            this._parkService.executeBatch.OnError -= OnError;
            this._executionBatch.DeInitialize();
            this._lazyBatch.DeInitialize();
        }

        private void OnError(WebError error) {
            // Any web error from batch execution ends the game with
            // TerminateError.UncaughtException.
            this._bus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, error));
        }

        private void executeBatch_OnComplete(ExecuteBatchResponse data) {
            // A response whose id matches neither batch is ignored.
            if (data.batch_id == this._executionBatch.Id) {
                ProcessBatchResult(data, this._executionBatch);
            } else if (data.batch_id == this._lazyBatch.Id) {
                    ProcessBatchResult(data, this._lazyBatch);
            }
        }

        private void ProcessBatchResult(ExecuteBatchResponse eventResult, ExecutionBatch executedBatch) {
            var i = 0;
            foreach(var result in eventResult.batch) {
                // Results are matched to entries purely by position i, so the response must hold
                // at most one result per sent entry, in sending order.
                var executedEntries = executedBatch.ExecutingBatch;
                var batchEntry = executedEntries[i];
                var target = batchEntry.Target;
                var cellX = batchEntry.CellX;
                var cellY = batchEntry.CellY;
                // Entries without a target skip only the target-entity step and still get the xp,
                // object, card, balance and placement handling.
                var targetEntity = target == null ? null : target.GetEntity();

                if (result.granted_xp != null && result.granted_xp.XpGranted > 0) {
                    XpGranted(cellX, cellY, result.granted_xp);
                }
                if (result.objects != null) {
                    UpdateObjects(result.objects, result.action);
                }

                if (result.card != null) {
                    _cardManager.UpdateUserCard(result.card);
                }

                if (result.cards != null) {
                    foreach (var card in result.cards) {
                        _cardManager.UpdateUserCard(card);
                    }
                }

                if (targetEntity != null) {
                    this.UpdateTargetEntity(targetEntity, result, batchEntry);
                }
                if (result.balance != null) {
                    BalanceGranted(cellX, cellY, result.balance);
                }
                if (batchEntry.Placement != null)
                {
                    // Placements are confirmed or canceled by the result's success flag, after all
                    // other updates for that result.
                    if (result.success)
                    {
                        batchEntry.Placement.ServerConfirmed();
                    }
                    else
                    {
                        batchEntry.Placement.ServerCanceled();
                    }
                }
                i++;
            }
            // Reset must follow the loop, because the loop reads ExecutingBatch for every result.
            executedBatch.Reset();
        }

        protected virtual void XpGranted(int cellX, int cellY, ReceivedXp xp) {
            _levelProvider.GrantedXp(xp);
        }

        protected virtual void BalanceGranted(int cellX, int cellY, BalanceChange balanceChange) {
            _paymentManager.UpdateBalance(balanceChange);
        }

        protected virtual void ActionDone(string action, GameEntity targetEntity, VOCard c, ReceivedXp xp) {
            // Actions are dispatched by ordinal prefix: an action starting with "build" publishes
            // GameEntityBuiltMessage, flagged as granting xp when xp is non-null.
            if (action.StartsWith("create", StringComparison.Ordinal) || action.StartsWith("build", StringComparison.Ordinal)) {
                _bus.Publish(new GameEntityBuiltMessage(this, targetEntity, c, xp != null));
            } else if (action.StartsWith("update", StringComparison.Ordinal)) {
                _bus.Publish(new GameEntityMovedMessage(this, targetEntity, c));
            } else if (action.StartsWith("remove", StringComparison.Ordinal)) {
                // The removing message is published before the entity leaves its manager, so
                // listeners can still reach it.
                _bus.Publish(new GameEntityRemovingMessage(this, targetEntity, c));
                targetEntity.EntityManager.RemoveEntity(targetEntity);
            } else if (action.StartsWith("update", StringComparison.Ordinal)) {
                _bus.Publish(new GameEntityUpdatedMessage(this, targetEntity, c));
            } else if (action == "useBulldozer") {
            }
        }

        protected virtual void ActionFailed(string action, ExecutionBatchEntry entry) {
            if (action.StartsWith("create", StringComparison.Ordinal) || action.StartsWith("build", StringComparison.Ordinal)) {

            } else if (action.StartsWith("update", StringComparison.Ordinal)) {

            } else if (action == "useBulldozer") {
                
            }
        }

        protected virtual void UpdateTargetEntity(GameEntity targetEntity, ExecutionBatchResult currentResult, ExecutionBatchEntry batchEntry) {
            // On success the entry's target receives the raw result first and the prefix-based
            // messages follow; failures go only to ActionFailed.
            if (currentResult.success) {
                batchEntry.Target.ActionDone(currentResult);
                ActionDone(currentResult.action, targetEntity, currentResult.card, currentResult.granted_xp);
            }
            else {
                ActionFailed(currentResult.action, batchEntry);
            }
        }

        protected virtual void UpdateObjects(JToken objects, string action) {
            UpdateEntitiesWithData(objects);
        }

        private IInstanceManager InstanceManager {
            get { return ServiceLocator.Instance.GetService<IInstanceManager>(); }
        }

        private void UpdateEntitiesWithData(JToken token) {
            // The token is an object whose property names are entity type names, each holding an
            // array of objects that carry an "id" field.
            foreach(var child in token) {
                var childProperty = child as JProperty;
                var className = childProperty.Name;
                var objects = token[className];
                foreach(var jsonObject in objects) {
                    var id = jsonObject.Value<int>("id");
                    // Scans every entity of that type and updates only the first whose
                    // ParkObjectDataProvider id matches; objects with no matching entity are
                    // skipped.
                    foreach(var entity in this.InstanceManager.Own.EntityManager.GetEntitiesOfType((GameEntityType)className)) {
                        var provider = entity.GetModule<ParkObjectDataProvider>();
                        if (provider.Id == id) {
                            provider.UpdateData(jsonObject);
                            break;
                        }
                    }
                }
            }
        }
    }
}
