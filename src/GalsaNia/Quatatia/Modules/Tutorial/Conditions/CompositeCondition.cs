/*
 * Condition fulfilled once all of its child conditions are fulfilled. Init hooks and activates
 * every child, and each child's fulfillment triggers a full recount; Deinit unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class CompositeCondition : TutorialCondition
	{
		public CompositeCondition(int id, IMessageBus bus, IEnumerable<ICondition> conditions) : 
        	base(id, bus, 1)
		{
			// Stored as given, so a lazy sequence is enumerated again on each recount.
			Conditions = conditions;
		}

		public IEnumerable<ICondition> Conditions { get; private set; }

		protected override void Init()
		{
			foreach (var condition in Conditions) 
			{
				condition.OnProgress += condition_OnProgress;
				condition.OnFullfilled += condition_OnFullfilled;
				condition.Activate();
			}
		}

		protected override void Deinit()
		{
			foreach (var condition in Conditions)
			{
				condition.OnProgress -= condition_OnProgress;
				condition.OnFullfilled -= condition_OnFullfilled;
			}
		}

		void condition_OnFullfilled(object sender, ConditionEventArgs args)
		{
			// Each child's fulfillment recounts all children, so order does not matter; with no
			// children no event fires and this never becomes fulfilled.
			if (Conditions.Count(each => each.Fulfilled) == Conditions.Count())
			{
				Fulfilled = true;
			}
		}

		void condition_OnProgress(object sender, ConditionEventArgs args)
		{
		}

		public override void InitParam(IGraphSerializer param)
		{
		}
	}
}
