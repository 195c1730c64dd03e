/*
 * Holds the latest park simulation snapshot together with values derived from it. Assigning
 * ParkStateData copies the visitor mood counts, the per-job unhappy counts and coverages, the
 * modifiers and the trash amounts from the response. It then caps the pending trash and invokes
 * onDataReceived. The query methods read these copies, and most of them expect a snapshot to have
 * been assigned first.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public class ParkState
    {
        /// <summary>
        /// Unhappy visitor count per job type, refilled on each snapshot; only the six keys written
        /// in ApplyNeedCounts can be looked up by GetNormalizedNeedCount.
        /// </summary>
        private Dictionary<Modules.Jobs.JobType, int> _array = new Dictionary<Modules.Jobs.JobType, int>();

        private Dictionary<JobType, float> _coverages = new Dictionary<JobType, float>();

        public const string PARK_FEATURE_ADMINISTRATION = "administration";
        public const string PARK_FEATURE_TRANSPORT = "transport";
        public const string PARK_FEATURE_BREEDING = "breeding";
        public int AlltimeMaxVisitorCount { get; set; }
        public int TotalVisitorCount { get; set; }
        public int AngryCount { get; set; }
        public int SadCount { get; set; }
        public int NeutralCount { get; set; }
        public int HappyCount { get; set; }
        public int VeryHappyCount { get; set; }
     
        public float ParkIncome { get; set; }

        public float IncomeModifier { get; set; }

        public float AnimalNeedModifier { get; set; }

        public float PlantDecay { get; set; }

        public float TrimnessFactor { get; set; }

        public int TargetVisitorCount;

        /// <summary>
        /// This value accumulates across snapshots: each assignment adds trash_in_park, and the cap
        /// below may then lower it.
        /// </summary>
        public float TrashToSpawn;

        public int WasteCount { get; set; }

        public float TrashFillModifier { get; set; }

        public OnDataReceived onDataReceived;

        private GetParkSimulationResponse _data;

        public float bestEnclosureRating;

        public GetParkSimulationResponse ParkStateData { get { return _data; } set
        {
            _data = value;

            // Expected visitors are the response's visitors minus its angry visitors, read
            // directly from the response.
            TargetVisitorCount = _data.visitors - _data.AngryCount;

            ApplyNeedCounts();

            ApplyHappynessCounts();

            IncomeModifier = _data.income_modifier;
            ParkIncome = _data.park_income;

            AnimalNeedModifier = _data.animal_need_modifier;
            PlantDecay = _data.plant_decay;

            TrashToSpawn += _data.trash_in_park;

            TrimnessFactor = _data.trimness_factor;
            
            // Caps pending plus existing trash at 10% of target visitors plus 10. With
            // TargetVisitorCount 200 the cap is 30, so WasteCount 25 and TrashToSpawn 8 make 33,
            // and TrashToSpawn becomes 5.
            if (WasteCount + TrashToSpawn > TargetVisitorCount * 0.1 + 10)
            {
                TrashToSpawn = (int) (TargetVisitorCount*0.1f + 10) - WasteCount;
            }
            

            TrashFillModifier = _data.trash_fill_modifier;

            // The callback is invoked last, so handlers read fields that are already updated.
            if (onDataReceived != null)
            {
                onDataReceived();
            }
        } }

        private void ApplyHappynessCounts()
        {
            VeryHappyCount = _data.VeryHappyCount;
            HappyCount = _data.HappyCount;
            NeutralCount = _data.NeutralCount;
            SadCount = _data.SadCount;

            AngryCount = _data.AngryCount;

            TotalVisitorCount = _data.total_visitors;
            AlltimeMaxVisitorCount = _data.alltime_max_visitors;
        }

        /// <summary>
        /// Returns the weighted mean of non-angry visitors (very happy 1, happy 0.75, neutral 0.5,
        /// sad 0.25) minus 0.25, so results run from 0 to 0.75, or 1 when there are no such
        /// visitors. For example, 2 very happy and 2 sad give 2.5 / 4 - 0.25 = 0.375.
        /// </summary>
        public float CalcHappynessLevel()
        {
            var happyCustomers = HappyCount + NeutralCount + SadCount + VeryHappyCount;

            if (happyCustomers == 0)
            {
                return 1f;
            }

            float happyness = 0;
            happyness += VeryHappyCount * 1;
            happyness += HappyCount * 0.75f;
            happyness += NeutralCount * 0.5f;
            happyness += SadCount * 0.25f;

            happyness = happyness / happyCustomers - 0.25f;

            return happyness;
        }

        private void ApplyNeedCounts()
        {
            _array[JobType.Souvenirs] = _data.unhappy_visitors_souvenir;
            _array[JobType.Toilets] = _data.unhappy_visitors_toilet;
            _array[JobType.Wastebins] = _data.unhappy_visitors_trash;
            _array[JobType.Food] = _data.unhappy_visitors_food;
            _array[JobType.Enclosures] = _data.unhappy_visitors_animal;
            _array[JobType.Decorations] = _data.unhappy_visitors_decoration;

            _coverages[JobType.Souvenirs] = _data.coverage_souvenir;
            _coverages[JobType.Toilets] = _data.coverage_toilet;
            _coverages[JobType.Wastebins] = _data.coverage_trash;
            _coverages[JobType.Food] = _data.coverage_food;
            _coverages[JobType.Enclosures] = _data.coverage_animal;
            _coverages[JobType.Decorations] = _data.coverage_decoration;
        }

        /// <summary>
        /// A feature counts as present when its coverage is positive, and unknown names give false.
        /// </summary>
        public bool HasFeature(string feature)
        {
            switch (feature)
            {
                case PARK_FEATURE_ADMINISTRATION: return _data.coverage_administration > 0;
                case PARK_FEATURE_BREEDING: return _data.coverage_breeding > 0;
                case PARK_FEATURE_TRANSPORT: return _data.coverage_transport > 0;
                default: return false;
            }
        }

        /// <summary>
        /// Scales this need's share of all unhappy visitors to half of visualVisitorCount, rounding
        /// up, then clamps the result to the raw need and to visualVisitorCount. For example, a
        /// need of 10 out of 40 with 20 visible gives ceil(2.5) = 3. When every count is zero the
        /// result is 0.
        /// </summary>
        public int GetNormalizedNeedCount(Modules.Jobs.JobType need, int visualVisitorCount)
        {
            var neededTotal = 0;
            foreach (var entry in _array.Keys)
            {
                neededTotal += _array[entry];
            }

            var normalizedNeed = 0;
            if (neededTotal != 0)
            {
                normalizedNeed = (int) System.Math.Ceiling(_array[need] * visualVisitorCount * 0.5f / neededTotal);
            }

            return System.Math.Min(System.Math.Min(normalizedNeed, _array[need]), visualVisitorCount);
        }

        /// <summary>
        /// Converts TypeString back to a BuildingType and compares it with each known constant; any
        /// type without a matching coverage field gives 0.
        /// </summary>
        public float GetBuildingCoverage(BuildingType buildingType)
        {
            if ((BuildingType)buildingType.TypeString == BuildingType.TRASH)
            {
                return ParkStateData.coverage_trash;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.FOOD)
            {
                return ParkStateData.coverage_food;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.SOUVENIR)
            {
                return ParkStateData.coverage_souvenir;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.TOILET)
            {
                return ParkStateData.coverage_toilet;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.ADMINISTRATION)
            {
                return ParkStateData.coverage_administration;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.BREEDING)
            {
                return ParkStateData.coverage_breeding;
            }

            if ((BuildingType)buildingType.TypeString == BuildingType.TRANSPORT)
            {
                return ParkStateData.coverage_transport;
            }

            return 0;
        }

        /// <summary>
        /// Uses the same sum as the happiness denominator, so angry visitors are left out.
        /// </summary>
        public int CountVisitors()
        {
            return HappyCount + NeutralCount + SadCount + VeryHappyCount;
        }
    }
}
