/*
 * A user's instance of an achievement. Template and Task are filled in by AchievementManager after
 * deserialization, and a non-null Finished timestamp alone marks it finished.
 */
using System;
using JetBrains.Annotations;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class VOUserAchievement : IUserAchievement
    {
        public int Id { get; set; }

        public DateTime? Finished { get; set; }

        [JsonProperty("achievement_id")]
        public int AchievementTemplateId { get; set; }

        public IAchievement Template { get; set; }

        public bool IsFinished()
        {
            return Finished != null;
        }

        public ITask Task { get; set; }
    }
}
