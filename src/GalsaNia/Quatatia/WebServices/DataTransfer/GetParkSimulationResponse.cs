#region using

using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetParkSimulationResponse
    {
        public int visitors { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_food { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_trash { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_toilet { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_souvenir { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_decoration { get; set; }

        /// <summary>
        /// The current level of unhappy #guests
        /// </summary>
        public int unhappy_visitors_animal { get; set; }

        /// <summary>
        /// All-time-max of humans in Park
        /// </summary>
        public int alltime_max_visitors { get; set; }

        /// <summary>
        /// All-time-total humans in Park
        /// </summary>
        public int total_visitors { get; set; }

        /// <summary>
        /// Amount of Humans to be added to Park
        /// </summary>
        public int new_visitors { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_food { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_trash { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_toilet { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_souvenir { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_decoration { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_animal { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_administration { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_transport { get; set; }

        /// <summary>
        /// Amount of sustainable Humans
        /// </summary>
        public int coverage_breeding { get; set; }

        /// <summary>
        /// Different level of happy people
        /// </summary>
        /// <example>
        /// {"veryhappy":127,"happy":131,"neutral":18,"sad":178,"angry":840}
        /// </example>
        public JToken happiness { get
            {
                // The getter always returns the integer 0 as a token; only the setter matters, and
                // it spreads the object into the five counts below.
                return 0;
            }
            set
            {
                // Every key must be present, because the explicit int cast throws when a key is
                // missing or null.
                VeryHappyCount = (int)value["veryhappy"];
                HappyCount = (int)value["happy"];
                NeutralCount = (int)value["neutral"];
                SadCount = (int)value["sad"];
                AngryCount = (int)value["angry"];
            }
        }

        public int VeryHappyCount;

        public int HappyCount;

        public int NeutralCount;

        public int SadCount;

        public int AngryCount;

        /// <summary>
        /// The fields below are taken from the server simulation as they are sent.
        /// </summary>
        public float income_modifier { get; set; }

        public float park_income { get; set; }

        public float animal_need_modifier { get; set; }

        public float plant_decay { get; set; }

        public float trash_in_park { get; set; }

        public float trash_fill_modifier { get; set; }

        public float trimness_factor { get; set; }

        /// <summary>
        /// Employees
        /// </summary>
        /// <example>
        /// {"0":{"veterinary":45,"administration":0,"transport":0,"breeding":0}}
        /// </example>
        [JsonProperty("absence_employee_work")]
        public Dictionary<string, int> EmployeeData;
    }
}
