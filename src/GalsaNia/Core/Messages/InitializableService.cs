using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Base of the game's managers. The initializer calls Initialize once the Dependencies are
    /// initialized; the subclass starts its work in InitializeSelf and sets IsInitializedSelf when it
    /// is done (often later, on a server answer). Subscriptions handed to AddSubscribtionForCleanup
    /// are disposed on de-initialization.
    /// </summary>
    public abstract class InitializableService : IInitializable
    {
        protected IMessageBus _bus;

        private readonly List<MessageSubscriptionToken> _subscriptions = new List<MessageSubscriptionToken>();
        private bool _isInitializedSelf;

        protected InitializableService(IMessageBus bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// Raised when IsInitializedSelf changes, so the initializer learns of asynchronous completion.
        /// </summary>
        internal event Action<InitializableService> InitializedChanged;

        public virtual InitPriority Priority
        {
            get { return InitPriority.NORMAL; }
        }

        /// <summary>
        /// True once this service and every one of its dependencies are initialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return IsInitializedSelf && GetDependencies().All(each => each == null || each.IsInitialized); }
        }

        protected bool IsInitializedSelf
        {
            get
            {
                return _isInitializedSelf;
            }
            set
            {
                if (_isInitializedSelf == value)
                {
                    return;
                }
                _isInitializedSelf = value;
                var handler = InitializedChanged;
                if (handler != null)
                {
                    handler(this);
                }
            }
        }

        protected virtual IEnumerable<IInitializable> Dependencies
        {
            get { return Enumerable.Empty<IInitializable>(); }
        }

        internal IEnumerable<IInitializable> GetDependencies()
        {
            return Dependencies ?? Enumerable.Empty<IInitializable>();
        }

        public virtual void InitPhase(InitPriority phase)
        {
        }

        public void Initialize()
        {
            InitializeSelf();
        }

        public void DeInitialize()
        {
            DeInitializeSelf();
            foreach (var token in _subscriptions)
            {
                token.Dispose();
            }
            _subscriptions.Clear();
            IsInitializedSelf = false;
        }

        protected virtual void InitializeSelf()
        {
        }

        protected virtual void DeInitializeSelf()
        {
        }

        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            _subscriptions.Add(token);
        }
    }
}
