/*
 * Shows one card part in a selectable slot. Setting Card redraws the view: null shows the empty
 * state, and a part shows its localized name, price, rarity, collection progress and the image of
 * the card it redeems into. _loca is assigned in registerServices, so Card must be set after that
 * has run.
 */
using UnityEngine;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.CardParts.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
	public class CardPartDetailViewModel : ViewModelBehavior
	{
		#region editor properties
		public GameObject OccupiedState;
		public GameObject EmptyState;
		public UIToggle Toggle;
		public CardImage CardImage;
		public UILabel Name;
		public CurrencyLabel Price;
		public UILabel Rarity;
		public UIProgressBar ProgressBar;
		public UILabel ProgressLabel;
		#endregion

		#region protected member
		private ILocalization _loca;
		private ICard _card;
		#endregion

		#region public properties
		/// <summary>
		/// Mirrors the toggle's state in both directions.
		/// </summary>
		public bool Selected
		{
			get { return Toggle.value; }
			set { Toggle.value = value; }
		}

		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
		}

		private void Refresh()
		{
			if (Card == null) {
				OccupiedState.SetActive(false);
				EmptyState.SetActive(true);
			} else {
				OccupiedState.SetActive(true);
				EmptyState.SetActive(false);
				//set the name 
				Name.text = _loca.GetString("part_name", "name", _loca.GetString(Card.name + "_name"));
				//set the price.
				Price.Price = Card.Price;
				//set the rarity.
				Rarity.text = (int)Card.rarity.Value + "";
				//set the collection progress.
				CardPartInfo cardPartInfo = Card.GetCardInfo<CardPartInfo>();
				// Progress is owned count over required parts; for example, 3 of 8 gives 0.375 and
				// the label "3/8".
				ProgressBar.value = Card.Count / (float)(cardPartInfo.parts);
				ProgressLabel.text = Card.Count + "/" + cardPartInfo.parts;
				// The image shows the redeem card, not the part card.
				CardImage.Card = cardPartInfo.RedeemCard;
			}
		}
		#endregion

		#region getters and setters
		public ICard Card
		{
			get {
				return _card;
			}
			// Every assignment redraws the view, even when the same card is set again.
			set {
				_card = value;
				Refresh();
			}
		}
		#endregion
	}
}
