/*
 * Holds one breeding slot and merges fresh backend data into the existing instance, so that its
 * breeding stays linked to an enclosure. BreedingProb combines the breeding centre's upgrade bonus
 * with the breeding's own probability, capped at 100.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class VOBreedingSlot 
    {
        public VOBreedingSlot ()
        {
        }
        
		public int Id { get; set; }
		public bool Locked { get; set; }
        public VOPrice SlotPrice { get; set; }
        public VOBreeding Breeding { get; set; }
		public BreedingCentre BreedingCentre { get; set; }

		/// <summary>
		/// When the new data keeps the same breeding Id, the enclosure link moves onto the new
		/// breeding object. When the new data has no breeding, the old one is detached from its
		/// enclosure. Breeding and centre are replaced in every case.
		/// </summary>
		public void Update(VOBreedingSlot newSlot)
		{
            Locked = newSlot.Locked;
            SlotPrice = newSlot.SlotPrice;

            if (this.Breeding != null)
            {
                if (newSlot.Breeding != null)
                {
                    if (newSlot.Breeding.Id == this.Breeding.Id)
                    {
                        newSlot.Breeding.Enclosure = this.Breeding.Enclosure;
                    }
                    else 
                    {
                        GalsaNia.Core.Utils.Logger.Log("[Breeding]Trying to update VOBreedingSlot. Breeding Id somehow changed!", GalsaNia.Core.Utils.LogLevel.CRITICAL);
                    }
                }
                else
                {
                    this.Breeding.Enclosure = null;
                }
            }

			this.Breeding = newSlot.Breeding;
			this.BreedingCentre = newSlot.BreedingCentre;
		}
		
        public float BreedingProb 
        {
            // Needs both BreedingCentre and Breeding to be set; for example, a bonus of 30 plus a
            // breeding probability of 80 gives 110, which is capped to 100.
            get { return System.Math.Min(BreedingCentre.BonusCurrentUpgrades + Breeding.BreedingProb, 100f); }
        }
    }
}
