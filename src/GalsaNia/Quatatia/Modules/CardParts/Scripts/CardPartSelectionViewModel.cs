/*
 * Shows one card-part slot. Setting Card refreshes the visuals: a null card shows the empty state,
 * and any other card shows the occupied state with its image. Selected reads and writes the
 * toggle's value directly.
 */
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
	public class CardPartSelectionViewModel : ViewModelBehavior
	{
		public GameObject OccupiedState;
		public GameObject EmptyState;
		public CardImage CardImage;
		public UIToggle Toggle;
		public bool Selected
		{
			get
			{
				return this.Toggle.value;
			}
			set
			{
				this.Toggle.value = value;
			}
		}
		private void Refresh()
		{
			if (this.Card == null)
			{
				this.OccupiedState.SetActive(false);
				this.EmptyState.SetActive(true);
				return;
			}
			this.OccupiedState.SetActive(true);
			this.EmptyState.SetActive(false);
			// If the card carries CardPartInfo, the image shows RedeemCard, the card those parts
			// redeem into. Otherwise it shows the card itself.
			this.CardImage.Card = ((!this.Card.HasCardInfo<CardPartInfo>()) ? this.Card : this.Card.GetCardInfo<CardPartInfo>().RedeemCard);
		}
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
	}
}
