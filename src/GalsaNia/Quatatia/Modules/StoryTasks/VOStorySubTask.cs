/*
 * Data objects for story tasks and their subtasks, filled from JSON by Newtonsoft.Json, whose
 * attributes map the snake_case keys. A subtask refers to its parent by StoryTaskId and can also
 * hold the parent object in StoryTask. VOStoryTask turns one reward string into typed reward
 * objects: its write-only reward property splits the text into entries, and ParseReward builds one
 * VOReward per entry.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.User;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public class VOStorySubTask : IStorySubTask
    {
        public VOStorySubTask()
        { 
        }

        /// <summary>
        /// Holds the parent object; JSON supplies only the parent's id, through StoryTaskId.
        /// </summary>
        public IStoryTask StoryTask { get; set; }

        public int Id
        { get; set; }

        [JsonProperty("story_task_id")]
        public int StoryTaskId
        { get; set;}

        public string Task
        { get; set; }

        public string Name { get; set; }

        [JsonProperty("progress_dependent")]
        public bool ProgressDependent { get; set; }
    }

    public class VOStoryTask : IStoryTask
    {
        public VOStoryTask()
        { 
        }

        public int Id
        { get; set; }

        public string Name
        { get; set; }

        public int Xp
        { get; set; }

        public int Level
        { get; set; }

        public VOReward[] Rewards  
        { get; set; }

        /// <summary>
        /// Write-only, so a JSON key "reward" lands here and fills Rewards. Example:
        /// "money:100;card:7" becomes an IntReward of type Money with value 100 and a CardReward
        /// holding a VOCard with Id 7.
        /// </summary>
        public string reward
        {
            set
            {
                // A null or empty string leaves Rewards as it was.
                if (value != string.Empty && value != null)
                {
                    // A trailing semicolon yields an empty last entry, and ParseReward throws on
                    // it.
                    string[] rewards = value.Split(';');
                    Rewards = new VOReward[rewards.Length];
                    for (int i = 0; i < rewards.Length; i++)
                    {
                        Rewards[i] = ParseReward(rewards[i]);
                    }
                }
            }
        }

        private VOReward ParseReward(string data)
        {
            // Text before the first colon picks the type, and the text after it is parsed as an
            // int. A known type with no colon throws IndexOutOfRangeException, and a non-numeric
            // value throws FormatException.
            string[] rewd_data = data.Split(':');
            var typeName = rewd_data[0];
            switch(typeName)
            {
                case "money":
                    return new IntReward()
                    {
                        Type = RewardType.Money,
                        Value = int.Parse(rewd_data[1])
                    };
                case "premium":
                    return new IntReward()
                    {
                        Type = RewardType.Premium,
                        Value = int.Parse(rewd_data[1])
                    };
                case "card":
                    return new CardReward()
                    {
                        Type = RewardType.Card,
                        Value = new VOCard() { Id = int.Parse(rewd_data[1]) }
                    };
				case "storedmoney":
					return new IntReward()
					{
						Type = RewardType.StoredMoney,
						Value = int.Parse 
						(rewd_data[1])
					};
                // Builds a user task with Id 0 and only the parsed TaskId set.
                case "usertask":
                    return new UserTaskReward()
                    {
                        Type = RewardType.UserTask,
                        Value = new VOUserMiniTask() { Id = 0, TaskId = int.Parse(rewd_data[1]) }
                    };
                // Any type outside the five cases stops the whole reward string from being parsed.
                default: 
                    throw new NotImplementedException("StoryTask RewardType not implemented!");
            }
        }

        public string Character
        { get; set; }

        private static Dictionary<string, int> aab;
    }
}
