/*
 * Payload of a level-up backend notification: the new level, the money and premium amounts
 * granted, and the card and reward lists. The lists are read under their default property names.
 */
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpInfo
    {
        [Newtonsoft.Json.JsonProperty("new_level")]
        public int NewLevel
        {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty("money_granted")]
        public int Money
        {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty("premium_granted")]
        public int Premium
        {
            get;
            set;
        }
        public List<VOCard> Cards
        {
            get;
            set;
        }
        public List<VOReward> Rewards
        {
            get;
            set;
        }
    }
}
