/*
 * Queues pending actions and hands them to ExecutionDelegate as a list of dictionaries once the
 * queue reaches the batch size. Only one batch is in flight at a time. Execute moves the queue
 * into ExecutingBatch, and no further batch is sent until Reset clears it. Pause holds back
 * automatic sends and Resume rechecks. Multi-instance entries merge the data of every call with
 * the same action into one entry.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;

namespace Galsania.Quatatia.WebServices.Batches
{
    public class ExecutionBatch
    {
        /// <summary>
        /// Created lazily; null means nothing has been queued since the last send.
        /// </summary>
        private List<ExecutionBatchEntry> _queuedBatch;
        /// <summary>
        /// Non-null while a sent batch is outstanding, which blocks Execute.
        /// </summary>
        public List<ExecutionBatchEntry> ExecutingBatch;

        /// <summary>
        /// Must be set before a batch is sent; Execute calls it without a null check.
        /// </summary>
        public VoidDelegate ExecutionDelegate;

        private int _batchSize;

        private bool _paused;

        public readonly string Id;

        /// <summary>
        /// size is the send threshold, e.g. with 3 the third queued entry triggers Execute, unless
        /// paused or a batch is in flight.
        /// </summary>
        public ExecutionBatch(int size,string id)
        {
            _batchSize = size;
            Id = id;
        }

        public void AddBatchActionForEntity(IExecutionBatchTarget target, int cellX, int cellY, Dictionary<string,object> data, IPlacementInputMode placement = null)
        {
            var entry = new ExecutionBatchEntry();
            entry.Target = target;
            entry.CellX = cellX;
            entry.CellY = cellY;
            entry.Data = data;
            entry.UseMultipleDataInstances = false;
            entry.Placement = placement;
            AddBatchAction(entry);
        }

        public void AddEntityToMultiBatchAction(IExecutionBatchTarget target,string action, int id, Dictionary<string, object> data = null)
        {
            if (_queuedBatch == null)
            {
                InitQueuedBatch();
            }

            if (data == null)
            {
                data = new Dictionary<string, object>();
            }

            // Adds "id" to the caller's own dictionary, so a dictionary that already has an "id"
            // key throws ArgumentException.
            data.Add("id", id);

            bool found = false;
            // Matching is by action name only, so calls for different targets share the first
            // entry's Target and cell.
            foreach (var queuedBatch in _queuedBatch)
            {
                if (queuedBatch.Action == action)
                {
                    // Merging does not grow the queue count, so it never moves the queue toward
                    // the batch size.
                    queuedBatch.DataInstances.Add(data);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                ExecutionBatchEntry newEntry = new ExecutionBatchEntry();
                newEntry.Target = target;
                newEntry.CellX = target.GetEntity().Spatial.Cell.X;
                newEntry.CellY = target.GetEntity().Spatial.Cell.Y;
                newEntry.Action = action;
                newEntry.UseMultipleDataInstances = true;
                newEntry.DataInstances = new List<Dictionary<string, object>>() {data};
                _queuedBatch.Add(newEntry);
            }
            CheckExecutionBatch();
        }

        public void AddBatchAction(ExecutionBatchEntry newEntry)
        {
            if (_queuedBatch == null)
            {
                InitQueuedBatch();
            }

            _queuedBatch.Add(newEntry);
            CheckExecutionBatch();
        }

        public void Execute()
        {
            // Does nothing while a batch is in flight or the queue is empty; a direct call ignores
            // the pause flag.
            if (ExecutingBatch == null && _queuedBatch != null && _queuedBatch.Count>0)
            {
                // The queue is handed over and cleared before the delegate runs, so actions added
                // during the callback start a new queue.
                ExecutingBatch =_queuedBatch;
                _queuedBatch = null;
                var batch = new List<Dictionary<string, object>>();
                for (int i = 0; i < ExecutingBatch.Count; i++)
                {
                    batch.Add(ExecutingBatch[i].GetServerCallOutput());
                }
                // The batch itself is passed so the callback can call Reset on it when the server
                // has answered.
                ExecutionDelegate(this,batch);
            }
        }

        /// <summary>
        /// Drops queued and in-flight entries without sending them.
        /// </summary>
        public void DeInitialize()
        {
            ExecutingBatch = null;
            _queuedBatch = null;
        }

        public void Reset()
        {
            ExecutingBatch = null;
            // Clearing the in-flight batch lets a queue that filled up meanwhile be sent right
            // away.
            CheckExecutionBatch();
        }

        private void InitQueuedBatch()
        {
            _queuedBatch = new List<ExecutionBatchEntry>();
        }

        private void CheckExecutionBatch()
        {
            if (!_paused)
            {
                if (_queuedBatch != null)
                {
                    // A size of 1 or less sends each action as soon as it is queued.
                    if (_queuedBatch.Count >= _batchSize)
                    {
                        Execute();
                    }
                }
            }
        }


        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
            // Sends at once if the queue reached the batch size while paused.
            CheckExecutionBatch();
        }


        public delegate void VoidDelegate(ExecutionBatch batch,List<Dictionary<string, object>> serverCallOutpit);
    }


    public class ExecutionBatchEntry
    {
        public IExecutionBatchTarget Target;
        public int CellX;
        public int CellY;
        public bool UseMultipleDataInstances;
        public Dictionary<string, object> Data;
        public string Action;
        public List<Dictionary<string, object>> DataInstances;
        public IPlacementInputMode Placement;

        /// <summary>
        /// Multi-instance entries yield {"action": Action, "instances": DataInstances}; single
        /// entries return their Data dictionary reference as is.
        /// </summary>
        public Dictionary<string, object> GetServerCallOutput()
        {
            if (UseMultipleDataInstances)
            {
                return new Dictionary<string, object>
                {
                    {"action", Action},
                    {"instances", DataInstances}
                };
            }
            return Data;
        }
    }
}
