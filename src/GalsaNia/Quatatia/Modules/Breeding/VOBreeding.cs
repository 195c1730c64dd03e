/*
 * Holds one breeding as the backend delivers it and links it to an enclosure entity on the client.
 * Newtonsoft maps the JSON fields by their JsonProperty names, with breeding_id written into Id
 * through a setter-only property. Setting Enclosure attaches this object to that enclosure's
 * breeding module and recomputes the waterhole and lair bonuses. BreedingProb adds those bonuses
 * to the base probability.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class VOBreeding 
    {
        private GameEntity _enclosure;
        
        public VOBreeding ()
        {
        }
        
        public int Id { get; set; }
        /// <summary>
        /// Has no getter, so it only feeds Id during deserialization.
        /// </summary>
        [JsonProperty("breeding_id")] public int BreedingId { set { this.Id = value; } }
        [JsonProperty("enclosure_instance_id")] public int? EnclosureInstanceId { get; set; }
        public bool Fodder { get; set; }
        public bool Finished { get; set; }
        [JsonProperty("breeding_prob")] public float BaseBreedingProp { get; set; }
        
        public ICard Card { get; set; }
        
        [JsonProperty("completion_delta_time")] public DeltaTime CompletionDeltaTime { get; set; }

        public bool WaterholeBonusActive { get; set; }
        public bool LairBonusActive { get; set; }
        
        public float BreedingProb
        {
            // Adds 50 for fodder, 5 for a waterhole and 10 for a lair to the base; a base of 20
            // with fodder and a lair gives 80. VOBreedingSlot.BreedingProb adds the centre bonus
            // and caps the total at 100.
            get { return BaseBreedingProp + (Fodder ? 50f : 0f) + (WaterholeBonusActive ? 5f : 0f) + (LairBonusActive ? 10f : 0f);  }
        }

        public GameEntity Enclosure
        {
            get { return _enclosure; }
            // Clears CurrentBreeding on the old enclosure's module before pointing the new one at
            // this breeding, so the old module is left without it; setting null only detaches.
            set
            {
                // update entities, entity data is seperate of the data the backend delievers
                if (_enclosure != null)
                {
                    _enclosure.GetModule<EnclosureBreedingModule>().CurrentBreeding = null;
                }
                _enclosure = value;
                if (_enclosure != null)
                {
                    _enclosure.GetModule<EnclosureBreedingModule>().CurrentBreeding = this;
                }
                
                RefreshBoni();
            }
        }

        /// <summary>
        /// Both flags are reset first and set again only when the enclosure contains a waterhole or
        /// lair object, so a removed object loses its bonus on the next call. Without an enclosure,
        /// both flags stay false.
        /// </summary>
        public void RefreshBoni()
        {
            // check for bonus modules
            WaterholeBonusActive = false;
            LairBonusActive = false;

            if (_enclosure != null)
            {
                var container = _enclosure.GetModule<EnclosureContainerModule>();
                System.Collections.Generic.IEnumerable<EnclosureObjectDataProvider> enclosureObjects = container.GetContainedModules<EnclosureObjectDataProvider>();

                foreach (EnclosureObjectDataProvider enclosureObject in enclosureObjects)
                {
                    if (enclosureObject.EnclosureObjectType == EnclosureObjectType.WATERHOLE)
                    {
                        WaterholeBonusActive = true;
                    }
                    else if (enclosureObject.EnclosureObjectType == EnclosureObjectType.LAIR)
                    {
                        LairBonusActive = true;
                    }
                }
            }
        }

        // This is set to true as soon as the animation and effect are played so the breeding is hidden and not counted for additional breedings.
        // When the breeding is finished on the backend it is cleared.
        public bool FinishedAssumed { get; set; }
    }
}
