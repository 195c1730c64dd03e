/*
 * Result of a finished friend job: open and done job counts plus granted XP, mapped from
 * snake_case JSON names.
 */
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class JobDoneResult
    {
        [JsonProperty("jobs_open")]
        public int JobsOpen { get; set; }

        [JsonProperty("jobs_done")]
        public int JobsDone { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
    }
}
