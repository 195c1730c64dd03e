/*
 * Deserialized by Newtonsoft.Json from the reply to a story sub task evaluation. Most properties
 * bind to snake_case keys; the rewards object is routed through the write-only RewardData setter,
 * which fills BalanceGain, BalancePremiumGain and the Rewards array from its nested keys.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer {
    public class EvaluateUserStorySubTaskResponse {
        [JsonProperty("sub_task_done")]
        public bool SubTaskDone { get; set; }
        [JsonProperty("user_story_sub_task_id")]
        public int UserStorySubTaskId { get; set; }
        public DateTime Completed { get; set; }
        [JsonProperty("story_task_id")]
        public int StoryTaskId { get; set; }
        [JsonProperty("story_task_done")]
        public bool StoryTaskDone { get; set; }
        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
        public VOReward[] Rewards;

        [JsonProperty("rewards")]
        public JToken RewardData {
            set {
                BalanceGain = Int32.Parse(value["balance_gain"].ToString());
                BalancePremiumGain = Int32.Parse(value["balance_premium_gain"].ToString());
                // An empty inner rewards array leaves Rewards null rather than an empty array, so
                // readers must handle null.
                if (value["rewards"].ToString() != "[]") {
                    var arr = value["rewards"].ToArray();
                    Rewards = new VOReward[arr.Length];

                    for (int i = 0; i < arr.Length; i++) {
                        Rewards[i] = ParseReward(arr[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the reward type string to a typed reward. Int32.Parse throws FormatException on
        /// non-integer text, and an unknown type throws NotImplementedException, which aborts
        /// deserializing the whole response.
        /// </summary>
        private VOReward ParseReward(JToken data) {
            var type = data["type"].ToString();
            switch (type) {
                case "card":
                    return new CardReward {
                        Type = RewardType.Card,
                        Value = new Cards.VOCard {Id = Int32.Parse(data["value"].ToString())}
                    };
                case "storedmoney":
                    return new IntReward { Type = RewardType.StoredMoney, Value = Int32.Parse(data["value"].ToString()) };
                // usertask values are objects carrying both an id and a task_id, not a plain
                // integer.
                case "usertask":
                    return new UserTaskReward {
                        Type = RewardType.UserTask,
                        Value = new Tasks.VOUserMiniTask {Id = Int32.Parse(data["value"]["id"].ToString()), TaskId = Int32.Parse(data["value"]["task_id"].ToString())}
                    };
                default:
                    throw new NotImplementedException("StoryTask RewardType not implemented!");
            }
        }

        public int BalanceGain { get; set; }
        public int BalancePremiumGain { get; set; }
        public float Progress { get; set; }
    }
}
