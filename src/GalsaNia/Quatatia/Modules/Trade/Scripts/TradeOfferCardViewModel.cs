/*
 * Shows one side of a trade offer. Offer must be assigned before Card, because the Card setter
 * triggers Refresh, and Refresh reads Offer for random cards. A random card shows its own image
 * and name with the offer's rarity and no price or progress. A concrete card part shows its price,
 * its rarity, the owned count against the parts needed, and the card it redeems into.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using System;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeOfferCardViewModel : ViewModelBehavior
    {
        public UIToggle Toggle;
        public CardImage CardImage;
        public UILabel Name;
        public CurrencyLabel Price;
        public UILabel Rarity;

        public UIProgressBar ProgressBar;
        public UILabel ProgressLabel;

        /// <summary>
        /// Selection state is stored in the toggle itself.
        /// </summary>
        public bool Selected { get { return Toggle.value; } set { Toggle.value = value; } }

        public VOTradeOffer<ICard> Offer { get; set; }

        private ICard _card;
        public ICard Card { get { return _card; } set { _card = value; Refresh(); } }

        protected override void registerServices()
        {
            base.registerServices();
        }

        private void Refresh()
        {
            if (Card is VORandomCard)
            {
                CardImage.Card = Card;
                Name.text = Card.Translation;
                // The rarity comes from the offer's offered card, not from this card, so a random
                // request shows the rarity of the card offered against it.
                Rarity.text = ((int)Offer.Offer.rarity) + string.Empty;

                Price.gameObject.SetActive(false);
                ProgressBar.gameObject.SetActive(false);
            }
            else
            {
                Price.gameObject.SetActive(true);
                ProgressBar.gameObject.SetActive(true);

                Name.text = Card.Translation;
                Price.Price = Card.Price;
                Rarity.text = ((int)Card.rarity) + string.Empty;

                var info = Card.GetCardInfo<CardPartInfo>();
                // Float division gives the fill fraction: Count 3 with info.parts 5 gives 0.6 and
                // the label "3/5".
                ProgressBar.value = ((float)Card.Count) / ((float)info.parts);
                ProgressLabel.text = Card.Count + "/" + info.parts;

                // The image shows the card the parts redeem into, not the part itself.
                CardImage.Card = info.RedeemCard;
            }
        }
    }
}
