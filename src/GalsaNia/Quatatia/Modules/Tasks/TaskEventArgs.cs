/*
 * Event data carrying the task that raised a progress or fulfilled event.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class TaskEventArgs : EventArgs
	{
		public TaskEventArgs (ITask task)
		{
			this.Task = task;
		}
	
		public ITask Task { get; set; }
	}
}
