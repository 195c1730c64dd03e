/*
 * Pairs a fulfilled-action type with a raw value string read from the tutorial definition.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class TutorialFulfilledAction
	{
		public const string TYPE_GENERATE_TASKS = "generateTasks";

		public TutorialFulfilledAction(FulfilledActionType type, string value)
		{
			Type = type;
			Value = value;
		}

		public FulfilledActionType Type { get; private set; }
		public string Value { get; private set; }
	}
}
