/*
 * ITask implementation whose working parts are the constructor and Target, which returns the value
 * given at construction. Every other method and property accessor throws NotImplementedException.
 * The two events are declared but never raised here, so callers can only read Target.
 */
using System;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class FinishedTask : ITask
    {
        /// <summary>
        /// Set once in the constructor and never changed.
        /// </summary>
        private float _target;

        public FinishedTask(float target)
        {
            this._target = target;
        }

        public event TaskProgress OnTaskProgress;
        public event TaskFullfilled OnTaskFullfilled;

        public float Target
        {
            get
            {
                return _target;
            }
        }

        /// <summary>
        /// AddTrigger, Done, UpdateProgress and DoAction all throw, so no progress can be recorded
        /// or acted on through this object.
        /// </summary>
        public void AddTrigger(ITaskTrigger trigger)
        {
            throw new System.NotImplementedException();
        }

        public void Done()
        {
            throw new System.NotImplementedException();
        }

        public void UpdateProgress(float newProgress)
        {
            throw new System.NotImplementedException();
        }

        public void DoAction()
        {
            throw new System.NotImplementedException();
        }

        public string TaskString
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        } 

        public DoTaskAction Action
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        public float CurrentProgress
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public string ProgressText
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// VOUserStorySubTask.IsFinished reads this when WasFullfilled is false, so with this class
        /// as its evaluator that call throws.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public float ProgressPercent
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }


        public TaskIconProvider.ITaskIconProvider IconProvider
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
