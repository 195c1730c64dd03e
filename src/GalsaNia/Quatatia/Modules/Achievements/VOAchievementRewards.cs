/*
 * Rewards for an achievement; AchievementManager applies BalanceGain and BalancePremiumGain
 * through the balance provider.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class VOAchievementRewards
    {
        /// <summary>
        /// Has no JsonProperty, so it binds by property name.
        /// </summary>
        public List<VOReward> Rewards { get; set; }

        [JsonProperty("balance_gain")]
        public int BalanceGain { get; set; }

        [JsonProperty("balance_premium_gain")]
        public int BalancePremiumGain { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
    }
}
