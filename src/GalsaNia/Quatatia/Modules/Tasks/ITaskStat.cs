/*
 * Pairs a stat field name with a task type; both are read-only strings.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public interface ITaskStat
	{
		String StatField { get; }
		String TaskType { get; }
	}
}
