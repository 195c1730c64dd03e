/*
 * Server reply after a user task is evaluated, bound by Newtonsoft.Json using the snake_case names
 * in the attributes. Progress binds by its own name, and new_tasks lists further user mini-tasks
 * included in the reply.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Achievements;
namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    public class EvaluateUserTaskResponse
    { 
        public EvaluateUserTaskResponse(){}

        [JsonProperty("user_task_id")]
        public int UserTaskId { get; set; }

        [JsonProperty("task_done")]
        public bool TaskDone { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
        public int Progress { get; set; }

        [JsonProperty("new_tasks")]
        public List<VOUserMiniTask> newTasks { get; set; }
    }
}
