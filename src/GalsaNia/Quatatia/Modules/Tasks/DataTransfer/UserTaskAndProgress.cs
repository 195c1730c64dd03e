/*
 * Pairs a user mini-task with its progress state. JSON keys user_task, task_done and granted_xp
 * fill the mapped properties, while Progress binds by its own name as a float.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.User;
namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    public class UserTaskAndProgress
    {
        public UserTaskAndProgress()
        {
        }

        [JsonProperty("user_task")]
        public VOUserMiniTask UserTask { get; set; }

        [JsonProperty("task_done")]
        public bool TaskDone { get; set; }

        public float Progress { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }

    }
}
