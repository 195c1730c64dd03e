/*
 * Holds the three lists of a story task info reply; field names match the JSON keys directly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer {
    public class GetStoryTasksInfoResponse {
        public List<VOStoryTask> story_tasks;
        public List<VOStorySubTask> story_sub_tasks;
        public List<VOUserStorySubTask> user_sub_tasks;
    }
}
