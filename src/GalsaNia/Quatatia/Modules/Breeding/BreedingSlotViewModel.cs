/*
 * Shows one breeding slot by switching between three widgets (empty, locked or occupied) and
 * filling the labels of the active one. Assigning Slot runs Refresh right away, so the services
 * from registerServices must already be registered when a locked or occupied slot is assigned.
 * Refresh delegates the countdown text to RefreshFinishingLabel, which RefreshInterval also calls,
 * so a periodic caller can update only the remaining time without rebuilding the rest.
 * BreedingSelection copies texts from this view model's labels, so its data is only as current as
 * the last refresh here.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// View model that dispays a single slot according to its state (empty, locked or occupied)
    /// </summary>
    public class BreedingSlotViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Backing field for Slot. Writing it directly skips Refresh.
        /// </summary>
        private VOBreedingSlot _slot;

        /// <summary>
        /// Empty, Locked and Occupied are dereferenced without null checks in every non-null branch
        /// of Refresh, so all three must be assigned. The labels below are optional and skipped
        /// when null.
        /// </summary>
        public UIWidget Empty;
        public UIWidget Locked;
        public UIWidget Occupied;

        public UILabel AnimalName;
        public UILabel ProbLabel;

        public UILabel FinishingLabel;
        public UILabel FinishedLabel;
        public CardImage Image;
        public UIToggle Toggle;

        public UILabel PremiumLabel;
        public UILabel ProbGainLabel;

        /// <summary>
        /// The slot value object to display
        /// </summary>
        public VOBreedingSlot Slot
        {
            get
            {
                return _slot;
            }
            set
            {
                _slot = value;
                // Each assignment redraws at once, including reassigning the same object after its
                // fields changed.
                Refresh();
            }
        }

        private ILocalization _loca;
        #region Services

        /// <summary>
        /// Registers services used by this view model.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();
            // Refresh reads _loca for the locked and occupied states, so this must run before such
            // a slot is assigned.
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        #endregion

        private void Refresh()
        {
            if (Slot == null)
            {
                // Hides the whole view model. No branch of Refresh activates the game object
                // again, so a later non-null slot leaves it inactive unless something else
                // re-enables it.
                gameObject.SetActive(false);
                return;
            }

            if (Slot.Locked)
            {
                Empty.gameObject.SetActive(false);
                Occupied.gameObject.SetActive(false);
                Locked.gameObject.SetActive(true);

                if (PremiumLabel != null)
                {
                    // Fills the price and currency placeholders. The price is turned into text by
                    // concatenating it with an empty string, and the currency name is itself
                    // looked up through the slot price's currency key.
                    PremiumLabel.text = _loca.GetString("breeding_slot_item_renderer_breeding_price", "price", Slot.SlotPrice.Price + string.Empty, "currency", _loca.GetString(Slot.SlotPrice.GetCurrencyLocaKey()));
                }
                if (ProbGainLabel != null)
                {
                    // The gain amount is the fixed number 5, shown as "5".
                    ProbGainLabel.text = _loca.GetString("breeding_slot_item_renderer_breeding_station_improvement_prob_gain", "amount", 5f + string.Empty);
                }
            }
            else if (Slot.Breeding != null)
            {
                Empty.gameObject.SetActive(false);
                Occupied.gameObject.SetActive(true);
                Locked.gameObject.SetActive(false);

                if (AnimalName != null) { AnimalName.text = Slot.Breeding.Card.Translation; }
                if (ProbLabel != null)
                {
                    // Localized prefix, a space, then BreedingProbLabel, for example "<prefix>
                    // 35%". The label is hidden once the breeding is finished.
                    ProbLabel.text = _loca.GetString("breeding_slot_view_model_breeding_chance") + " " + BreedingProbLabel;
                    ProbLabel.gameObject.SetActive(!Slot.Breeding.Finished);
                }
                if (FinishedLabel != null) { FinishedLabel.gameObject.SetActive(Slot.Breeding.Finished); }
                if (Image != null) { Image.Card = Slot.Breeding.Card; }

                // Shows the remaining time, or hides the finishing label when the breeding has
                // finished.
                RefreshFinishingLabel();
            }
            else
            {
                Empty.gameObject.SetActive(true);
                Occupied.gameObject.SetActive(false);
                Locked.gameObject.SetActive(false);
            }
        }

        private void RefreshFinishingLabel()
        {
            if (FinishingLabel != null)
            {
                if (Slot != null && Slot.Breeding != null && !Slot.Breeding.Finished)
                {
                    // A time that is zero or already past gives the short-time text instead of a
                    // formatted countdown.
                    if (Slot.Breeding.CompletionDeltaTime.GetRemainingSeconds() > 0)
                    {
                        FinishingLabel.text = _loca.GetString("breeding_slot_view_model_finished_in", "time", DateUtils.timeString(Slot.Breeding.CompletionDeltaTime.GetRemainingSeconds()));
                    }
                    else
                    {
                        FinishingLabel.text = _loca.GetString("breeding_slot_view_model_finished_in_short_time");
                    }
                    FinishingLabel.gameObject.SetActive(true);
                }
                else
                {
                    FinishingLabel.gameObject.SetActive(false);
                }
            }
        }

        public string BreedingProbLabel
        {
            get
            {
                // Uses the slot's BreedingProb, not the card's: a value of 35 gives "35%". It
                // returns an empty string when there is no slot or no breeding.
                return Slot != null && Slot.Breeding != null ? Slot.BreedingProb + "%" : string.Empty;
            }
        }

        public void RefreshInterval()
        {
            // Only the finishing label changes here. BreedingSelection.RefreshInterval copies this
            // label's text, so this call has to run first for the copy to be current.
            RefreshFinishingLabel();
        }
    }
}
