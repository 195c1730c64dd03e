/*
 * Carries a newly assigned story task's id and its user sub tasks, bound from story_task_id and
 * sub_tasks.
 */
using GalsaNia.Quatatia.Modules.StoryTasks;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer {
    public class NewUserStoryTask {
        [JsonProperty("story_task_id")]
        public int StoryTaskId;
        [JsonProperty("sub_tasks")]
        public List<VOUserStorySubTask> UserSubTasks;

    }
}
