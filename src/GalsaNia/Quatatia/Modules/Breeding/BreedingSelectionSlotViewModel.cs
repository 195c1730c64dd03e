/*
 * UI slot for the breeding selection that shows the card of a BreedingSelectionData and formats
 * its duration and price for display. Setting Data also sets the inherited Card, and Refresh shows
 * the overlay for every state other than Possible and the selectable border only for Possible.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Cards.Scripts;

    public class BreedingSelectionSlotViewModel : AnimalSlot
    {
        public UIToggle Toggle;

        private BreedingSelectionData _data;

        public BreedingSelectionData Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // Clearing Data also clears the card shown by the base slot.
                Card = _data != null ? _data.Card : null;
            }
        }

        protected override void Refresh()
        {
            base.Refresh();

            // Without data only the base refresh runs, so overlay and border keep their previous
            // state.
            if (_data == null)
            {
                return;
            }

            if (Overlay != null)
            {
                Overlay.gameObject.SetActive(_data.State != BreedingState.Possible);
            }
            if (SelectableBorder != null)
            {
                SelectableBorder.gameObject.SetActive(_data.State == BreedingState.Possible);
            }
        }

        /// <summary>
        /// The breeding duration (display)
        /// </summary>
        public string BreedingDurationLabel
        {
            get
            {
                // BreedingDuration is multiplied by 60 before formatting; for example 90 is passed
                // on as 5400.
                return DateUtils.timeSpanString(_data.BreedingDuration * 60, true);
            }
        }

        /// <summary>
        /// The breeding price (display)
        /// </summary>
        public string BreedingPriceLabel
        {
            get
            {
                return StringUtils.FormatNumber(_data.BreedingPrice.Price);
            }
        }
    }
}
