/*
 * Achievement template from getAchievements; user achievements link to it by Id, and its Task
 * string is passed to the task factory.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements 
{
    public class VOAchievement : IAchievement
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public AchievementQuality Quality { get; set; }
        public string Task { get; set; }

        [JsonProperty("task_name")]
        public string TaskName { get; set; }
    }
}
