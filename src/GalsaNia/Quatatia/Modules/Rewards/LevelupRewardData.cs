/*
 * Describes one level's reward entry. Setting Reward turns a compact "type:value;type:value"
 * string into a JSON array, and RewardConverter deserializes that array into Rewards. Rewards
 * stays null until a non-empty string is set. An empty string keeps whatever was parsed before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelupRewardData
    {
        public int Level
        {
            get;
            set;
        }
        public int Money
        {
            get;
            set;
        }
        private IEnumerable<VOReward> _rewardData;
        public IEnumerable<VOReward> Rewards
        {
            get { return _rewardData; }
        }
        private string _rewardString;
        public string Reward
        {
            get { return _rewardString; }
            set
            {
                _rewardString = value;
                if (_rewardString != string.Empty)
                {
                    // The conversion and the parse run on every set, so Rewards always follows the
                    // latest non-empty string.
                    string jsonValue = RewardStringToJson(_rewardString);
                    _rewardData = JsonConvert.DeserializeObject<List<VOReward>>(jsonValue, new RewardConverter());
                }
            }
        }

        /// <summary>
        /// Turns "a:5;b" into [{"type":"a","value":"5"},{"type":"b","value":"0"}]. A missing value
        /// becomes "0", and any text after a second colon is dropped. Every value is written as a
        /// JSON string, so RewardConverter makes IntReward for numeric ones and StringReward for
        /// the rest.
        /// </summary>
        private string RewardStringToJson(string rewardString)
        {
            string[] rewards = rewardString.Split(';');

            rewardString = "[";
            for (int i = 0; i < rewards.Length; i++)
            {
                string reward = rewards[i];
                if (i > 0)
                {
                    rewardString += ",";
                }

                string[] split = reward.Split(':');
                rewardString += "{\"type\":\"" + split[0] + "\",";
                rewardString += "\"value\":\"" + (split.Count() > 1 ? split[1] : "0") + "\"}";

            }
            rewardString += "]";
            Logger.Log("RewardString: " + rewardString);
            return rewardString;
        }
    }
}
