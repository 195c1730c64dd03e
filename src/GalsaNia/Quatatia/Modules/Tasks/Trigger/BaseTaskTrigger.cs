/*
 * Base for task triggers. Subclasses subscribe to bus messages through AddSubscription, which
 * creates the token list on first use. Trigger calls OnTrigger only when a callback is set. Remove
 * disposes every collected token, which ends those subscriptions.
 */
using System.Collections.Generic;

using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
	public abstract class BaseTaskTrigger : ITaskTrigger
	{
		private List<MessageSubscriptionToken> _subscriptionTokens;

		public TriggerCallback OnTrigger { get; set; }

		protected BaseTaskTrigger()
		{
			
		}

		protected void Trigger()
		{
			if (OnTrigger != null) OnTrigger();
		}

		protected void AddSubscription(MessageSubscriptionToken token)
		{
			if (_subscriptionTokens == null)
			{
				_subscriptionTokens = new List<MessageSubscriptionToken>();
			}

			_subscriptionTokens.Add(token);
		}

		public virtual void Remove()
		{
			if (_subscriptionTokens != null)
			{
				foreach (var subscriptionToken in _subscriptionTokens)
				{
					subscriptionToken.Dispose();
				}

				// Clearing the list makes a second Remove do nothing, and later AddSubscription
				// calls start a fresh set.
				_subscriptionTokens.Clear();
			}
		}
	}
}
