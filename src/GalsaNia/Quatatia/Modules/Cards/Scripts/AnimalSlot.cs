/*
 * Shows a card in a slot, or a placeholder when the slot is empty. Setting Card calls Refresh. For
 * null, Refresh hides the image, both overlays and the selectable border, and shows the
 * placeholder. For a card, it hides the placeholder and passes the card to CardImage. It leaves
 * Overlay and SelectableBorder as they were.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class AnimalSlot : ViewModelBehavior
	{
	    public CardImage CardImage;
		public UISprite CardOverlay;

		public UISprite Overlay;

		public UISprite SelectableBorder;

		public UISprite Placeholder;
	    private ICard _card;

		public ICard Card
		{
			get
			{
                return this._card;
			}
			set
			{
                this._card = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// The Card setter calls whichever override a derived class provides.
		/// </summary>
		protected virtual void Refresh()
		{
			if (this.Card == null)
			{
                if (this.CardImage != null)
				{
                    this.CardImage.gameObject.SetActive(false);
				}
				if (this.CardOverlay != null)
				{
					this.CardOverlay.gameObject.SetActive(false);
				}
				if (this.Overlay != null)
				{
					this.Overlay.gameObject.SetActive(false);
				}
				if (this.Placeholder != null)
				{
					this.Placeholder.gameObject.SetActive(true);
				}
				if (this.SelectableBorder != null)
				{
					this.SelectableBorder.gameObject.SetActive(false);
				}
				return;
			}
			if (this.Placeholder != null)
			{
				this.Placeholder.gameObject.SetActive(false);
			}
            if (this.CardImage != null)
			{
                this.CardImage.Card = this.Card;
                this.CardImage.gameObject.SetActive(true);
			}
			if (this.CardOverlay != null)
			{
				// CardOverlay is shown only when a CardImage is assigned.
				this.CardOverlay.gameObject.SetActive(this.CardImage != null);
			}
		}
	}
}
