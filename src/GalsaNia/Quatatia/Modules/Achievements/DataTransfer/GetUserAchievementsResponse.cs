/*
 * The user-achievements reply is a JSON array; each entry pairs a user achievement with its finish
 * state, progress and rewards, as read by AchievementManager.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
    public class GetUserAchievementsResponse : List<UserAchievementData>
    {
       
    }

    public class UserAchievementData
    {
        [JsonProperty("user_achievement")]
        public VOUserAchievement UserAchievement { get; set; }

        [JsonProperty("was_finished")]
        public bool WasFinished { get; set; }

        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }

        /// <summary>
        /// Error and Progress carry no JsonProperty, so Newtonsoft binds them by property name.
        /// </summary>
        public bool Error { get; set; }

        public float Progress { get; set; }

        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }
    }
}
