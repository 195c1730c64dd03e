/*
 * Helpers for task strings: GetTarget reads the number after the last colon, and GetTaskText
 * localizes a "task_" key with the task's target as "amount".
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public static class TaskUtils
	{
		/// <summary>
		/// Example: "build:animal:5" splits into three parts and "5" parses to 5f; text with no
		/// colon is parsed whole, and non-numeric text throws from Single.Parse.
		/// </summary>
		public static float GetTarget(string task)
		{
			var parts = task.Split(':');
			var length = parts.Count();

			if (length > 0)
			{
				var target = parts[length - 1];
				return Single.Parse(target);
			}

		    return 0;
		}

        public static String GetTaskText(string taskName, ITask task)
        {
            return Loca.Get("task_" + taskName, new[] { "amount", task.Target + string.Empty });
        }
	}
}
