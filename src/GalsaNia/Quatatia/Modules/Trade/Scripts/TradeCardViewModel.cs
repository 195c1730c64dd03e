/*
 * Extends the card view for random-card placeholders. These render their own image, name, rarity
 * text and description, with the price and animal info hidden. Every other card first makes the
 * price label visible again and then falls back to the base view.
 */
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment.Scripts;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeCardViewModel : CardViewModel
    {
        public override void Refresh()
        {
            // The random-card branch sets the fields directly and skips base.Refresh. Each
            // optional part is null-checked because a given view may not have it.
            if (Card != null && Card is VORandomCard)
            {
                // Includes inactive children, and only the first CardImage found receives the
                // card.
                var images = GetComponentsInChildren<CardImage>(true);
                var image = images.FirstOrDefault();
                if (image != null)
                {
                    image.Card = Card;
                }
                if (Title != null)
                {
                    Title.text = Card.Translation;
                }
                if (Rarity != null)
                {
                    Rarity.text = "Rarity: " + Card.rarity.ToString();
                }
                if (CardDescription != null)
                {
                    CardDescription.gameObject.SetActive(true);
                    CardDescription.text = Card.Description;
                }
                if (CurrencyLabel != null)
                {
                    this.CurrencyLabel.gameObject.SetActive(false);
                }
                if (AnimalInfo != null)
                {
                    this.AnimalInfo.gameObject.SetActive(false);
                }
            }
            else
            {
                // Re-shows the price label that an earlier random card may have hidden, since the
                // same view can show both kinds in turn.
                if (CurrencyLabel != null)
                {
                    this.CurrencyLabel.gameObject.SetActive(true);
                }
                base.Refresh();
            }
        }
    }
}
