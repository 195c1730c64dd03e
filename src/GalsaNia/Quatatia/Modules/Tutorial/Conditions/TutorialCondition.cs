/*
 * Base for tutorial conditions: a subclass subscribes in Init through Subscribed and raises
 * Progress, whose setter fires OnProgress on each rise below the target or sets Fulfilled once the
 * target is reached. Fulfilling disposes every recorded subscription, calls Deinit and raises
 * OnFullfilled. Activate initializes only an unfulfilled, inactive condition; DeActivate tears
 * down regardless.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;


namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public abstract class TutorialCondition : ICondition
    {
        protected abstract void Init();
        protected abstract void Deinit();
        public int Id { get; private set; }
        public abstract void InitParam(IGraphSerializer param);
        public event ConditionProgressed OnProgress;
        public event ConditionFullfilled OnFullfilled;

        private int _progress = 0;

        public int Progress
        {
            get { return _progress; }
            set
            {
                int oldProgress = _progress;
                _progress = value;
                // With target 3, moving from 1 to 2 raises OnProgress with 2; any value of 3 or
                // more sets Fulfilled instead, each time it is assigned; a drop raises nothing.
                if (_progress >= _target)
                {
                    Fulfilled = true;
                }
                else
                {
                    if (OnProgress != null && _progress > oldProgress)
                        OnProgress(this, new ConditionEventArgs(this, _progress));
                }
            }
        }

        private bool _fulfilled = false;

        public bool Fulfilled
        {
            get { return _fulfilled; }
            set
            {
                // Setting false only stores the flag; it does not resubscribe.
                _fulfilled = value;
                if (_fulfilled)
                {
                    Deinitialize();
                    if (OnFullfilled != null)
                        OnFullfilled(this, new ConditionEventArgs(this, 0));
                }
            }
        }

        protected int _target;
        private bool _initialized;
        protected IMessageBus _bus;
        private List<MessageSubscriptionToken> _tokens;

        public TutorialCondition(int id, IMessageBus bus, int target = 1)
        {
            Id = id;
            _target = target;
            _bus = bus;
            _tokens = new List<MessageSubscriptionToken>();
        }

        public void Activate()
        {
            // The _initialized check keeps repeated Activate calls from running Init twice and
            // subscribing twice.
            if (!Fulfilled && !_initialized)
            {
                Initialize();
            }
        }

        public void DeActivate()
        {
            Deinitialize();
        }

        void Deinitialize()
        {
            _initialized = false;
            _tokens.ForEach(action => { action.Dispose(); });
            _tokens.Clear();
            Deinit();
        }

        void Initialize()
        {
            _initialized = true;
            Init();
        }

        /// <summary>
        /// Subclasses must pass every bus token here, or Deinitialize cannot dispose it.
        /// </summary>
        protected void Subscribed(MessageSubscriptionToken token)
        {
            _tokens.Add(token);
        }
    }
}
