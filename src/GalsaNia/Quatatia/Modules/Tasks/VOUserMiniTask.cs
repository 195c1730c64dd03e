/*
 * A user's instance of a mini task. The JSON names count, progress and task_id map to ServerCount,
 * ServerProgress and TaskId, while the other properties keep default naming.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class VOUserMiniTask : IUserMiniTask
	{
		public int Id { get; set; }
		[JsonProperty("count")]
		public float ServerCount { get; set; }
		[JsonProperty("progress")]
		public float ServerProgress { get; set; }
		[JsonProperty("task_id")]
		public int TaskId { get; set; }
	    public ITask Task { get; set; }
        public IMiniTask TaskTemplate { get; set; }
	    public bool Evaluating { get; set; }

		public VOUserMiniTask()
		{
		}
	}
}
