using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// ViewModel for the booster list entry in the booster window
    /// </summary>
    public class BoosterListEntryViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Label for the card name
        /// </summary>
        public UILabel CardName;

        /// <summary>
        /// Label for the card rarity
        /// </summary>
        public UILabel Rarity;

        /// <summary>
        /// Icon for when the card was revealed
        /// </summary>
        public UISprite RevealedOverlay;

        /// <summary>
        /// Currency label for the price
        /// </summary>
        public CurrencyLabel CurrencyLabel;

        /// <summary>
        /// Check-Icon for when the card was revealed
        /// </summary>
        public UISprite IconCheck;

        private VOBoosterListEntry _entry;

        /// <summary>
        /// Value object contained in this view model
        /// </summary>
        public VOBoosterListEntry Entry
        {
            get { return _entry; }
            // Setting the entry refreshes at once; null hides the whole entry.
            set
            {
                _entry = value;
                Refresh();
            }
        }
        
        /// <summary>
        /// Called when this card was revealed
        /// </summary>
        public void Revealed()
        {
            Refresh();
        }
        
        /// <summary>
        /// Each optional widget is updated only when assigned, so prefabs may leave any of them
        /// out.
        /// </summary>
        private void Refresh()
        {
            if (_entry == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            if (CardName != null)
            {
                CardName.text = Entry.Card.Translation;
                // Shrinks the name to fit the label after the text changes.
                TextUtils.MakeTextFit(CardName);
            }

            if (Rarity != null)
            {
                Rarity.text = (int)Entry.Card.rarity + string.Empty;
            }

            if (RevealedOverlay != null)
            {
                // Overlay and check icon both follow the revealed flag.
                RevealedOverlay.gameObject.SetActive(Entry.Revealed);
            }

            if (IconCheck != null)
            {
                IconCheck.gameObject.SetActive(Entry.Revealed);
            }

            if (CurrencyLabel != null)
            {
                CurrencyLabel.Price = Entry.Card.Price;
            }
        }
    }
}
