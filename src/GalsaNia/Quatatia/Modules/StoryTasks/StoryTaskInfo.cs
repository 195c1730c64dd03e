/*
 * Groups a story task with its user sub-tasks and derives completion and read state from those
 * sub-tasks.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    using System.Collections.Generic;

    public class StoryTaskInfo
	{
		public IStoryTask Task
		{
			get;
			set;
		}

		public IEnumerable<VOUserStorySubTask> SubTasks
		{
			get;
			set;
		}

		/// <summary>
		/// The task counts as fulfilled only when every sub-task reports finished, which makes it
		/// true when there are no sub-tasks.
		/// </summary>
		public bool IsFullfilled()
		{
			bool fullfilled = true;

			foreach(var sub in SubTasks)
			{
				if(!sub.IsFinished())
				{
					fullfilled = false;
					break;
				}
			}

			return fullfilled;
		}

		public bool Read
		{
			get
			{
				foreach(var sub in SubTasks)
				{
					// Fulfilled sub-tasks count as read even when their flag is unset. Setting
					// Read writes the value to every sub-task.
					if(!sub.WasFullfilled && !sub.Read)
						return false;
				}

				return true;
			}
			set
			{
				foreach(var sub in SubTasks)
				{
					sub.Read = value;
				}
			}
		}
	}
}
