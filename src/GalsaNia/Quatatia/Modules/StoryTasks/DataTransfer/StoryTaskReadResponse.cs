/*
 * Binds the story_task_id of the reply to a story task read.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer {
    public class StoryTaskReadResponse {
        [JsonProperty("story_task_id")]
        public int StoryTaskId { get; set; }

    }
}
