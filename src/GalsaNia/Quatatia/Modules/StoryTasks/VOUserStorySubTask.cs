/*
 * Holds one user's progress on a story subtask. Server fields arrive either through the
 * JsonProperty-mapped properties or through the write-only user_story_sub_task setter, which reads
 * a nested JSON object field by field. IsFinished trusts the server's WasFullfilled flag first and
 * otherwise asks an attached ITask evaluator.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Tasks;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public class VOUserStorySubTask
    {
        public ITask TaskEvaluator { get; set; }
        public IStorySubTask StorySubTask;

        public VOUserStorySubTask()
        {
        }

        public JObject user_story_sub_task
        {
            set
            {
                // Each field is read as text and then parsed, so either a number or a numeric
                // string works; a missing key throws.
                Id = int.Parse(value["id"].ToString());
                UserId = int.Parse(value["user_id"].ToString());
                StorySubTaskId = int.Parse(value["story_sub_task_id"].ToString());
                Count = int.Parse(value["count"].ToString());
                // Only the text "1" sets Read; any other value leaves it false.
                Read = value["read"].ToString() == "1";
                // Formatting.None keeps the raw JSON, so a null reads as "null" and a date keeps
                // its quotes for DeserializeObject<DateTime>. On null, CompleteDate keeps its
                // default value.
                var iscomplete = value["completed"].ToString(Newtonsoft.Json.Formatting.None);
                if (iscomplete != "null")
                {
                    CompleteDate = JsonConvert.DeserializeObject<DateTime>(iscomplete);
                }
            }
        }
        public int Id { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("story_sub_task_id")]
        public int StorySubTaskId { get; set; }
        public int Count { get; set; }
        public bool Read { get; set; }
        public DateTime CompleteDate { get; set; }

        [JsonProperty("was_fullfilled")]
        public bool WasFullfilled { get; set; }

        [JsonProperty("sub_task_done")]
        public bool SubTaskDone { get; set; }

        public float Progress { get; set; }
        public float Target { get; set; }
        public ReceivedXp granted_xp { get; set; }
        public VOAchievementRewards rewards { get; set; }

        public bool IsFinished()
        {
            return WasFullfilled || (TaskEvaluator != null && TaskEvaluator.IsFinished);
        }
    }
}
