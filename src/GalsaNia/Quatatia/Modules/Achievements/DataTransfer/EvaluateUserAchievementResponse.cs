/*
 * Reply to evaluateUserAchievement giving the server's verdict, real progress, rewards and granted
 * XP.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
    public class EvaluateUserAchievementResponse
    {
        [JsonProperty("user_achievement_id")]
        public int UserAchievementId { get; set; }

        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }

        /// <summary>
        /// Without JsonProperty, Newtonsoft binds this by property name.
        /// </summary>
        public bool Error { get; set; }

        [JsonProperty("progress")]
        public int RealProgress { get; set; }


        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
    }
}
