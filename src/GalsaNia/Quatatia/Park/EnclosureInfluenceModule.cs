/*
 * Sets an enclosure's influence on the Enclosures job from how its animals compare with the
 * best-rated enclosure in the park. Each simulation tick divides this enclosure's log-scaled
 * rating by the park's bestEnclosureRating and stores the ratio as the influence value.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park
{
	public class EnclosureInfluenceModule : InfluenceModule, ISimulationListener
	{
		/// <summary>
		/// Incremented by each constructor and decremented by the finalizer.
		/// </summary>
		public static int InstanceCount = 0;
		
		public EnclosureInfluenceModule(IInfluenceMap influenceMap, InfluenceData influenceData)
			: base(influenceMap, influenceData)
		{
			InstanceCount++;
		}
		
		~EnclosureInfluenceModule ()
		{
			 InstanceCount--;
		}
		
		public void AdvanceSimulation(ParkState state)
		{
			var raw = state.bestEnclosureRating;

			// With a best rating of zero or below, nothing is set, which also avoids dividing by
			// zero; the earlier influence value stays.
			if (raw > 0)
			{
				// A raw rating of 0.5 against a best of 2 gives 0.25.
				var ratio = GetRawRating() / state.bestEnclosureRating;
				SetInfluenceValue(JobType.Enclosures, ratio);
			}
		}
		
		public float GetRawRating()
		{
			// Starting at 1 makes an empty enclosure rate log10(1) = 0. Two animals, each with
			// popularity 3 and mood factor 1.5, give 1 + 4.5 + 4.5 = 10, so the rating is 1.
			float result = 1;

			var containerModule = Owner.GetModule<EnclosureContainerModule>();
			var animals = containerModule
				.ContainedUnits
				.Select( containedUnit => containedUnit.GetModule<AnimalDataProvider>())
				.Where( each => each != null);
				
			foreach (var animal in animals)
			{
				result += animal.Popularity * animal.CurrentMoodFactor;
			}
			
			return (float)Math.Log10(result);
		}
		
		
		public void UpdateSimulation()
		{
		}
	}
}
