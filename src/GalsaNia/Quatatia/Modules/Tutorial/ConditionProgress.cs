/*
 * JSON shapes for saved tutorial progress: a TutorialProgress holds one ProgressEntry per step,
 * and each entry lists per-condition progress counts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ConditionProgress
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("progress")]
        public int Progress { get; set; }
    }

    public class ProgressEntry
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("stepID")]
        public string StepId { get; set; }

        /// <summary>
        /// The stored key is spelled "fullfilled"; renaming it would break reading existing JSON.
        /// </summary>
        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }

        [JsonProperty("conditions")]
        public List<ConditionProgress> ConditionsProgress { get; set; }
    }

    public class TutorialProgress
    {
        /// <summary>
        /// No JsonProperty here, so the C# name is the key.
        /// </summary>
        public string Type { get; set; }

        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }

        public List<ProgressEntry> Progress { get; set; }
    }
}
