/*
 * Holds a task type string and a stat field string, both fixed at construction because their
 * setters are private.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class TaskStat : ITaskStat
	{
		public string TaskType { get; private set; }
		public string StatField { get; private set; }

		public TaskStat(string taskType, string statField)
		{
			TaskType = taskType;
			StatField = statField;
		}

	}
}
