/*
 * Row view for one ChargeModule. Assigning Charge refreshes the card image, its translated name,
 * the inactive overlay and a charges bar; the card is looked up by the card id from the owner's
 * EnclosureObjectDataProvider.
 */
using UnityEngine;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts {
	public class ChargeOptionViewModel : ViewModelBehavior 
	{
		public UILabel NameLabel;
		public CardImage Image;
		public UIToggle RadioButton;
		public UIWidget InactiveOverlay;
		public UIProgressBar ChargesLeft;

		private ChargeModule _charge;
		private ICardManager _cards;

		public ChargeOptionViewModel () : base()
		{
		}

		public ChargeModule Charge
		{
			get
			{
				return _charge;
			}
			set
			{
				_charge = value;
				Refresh ();
			}
		}

		protected override void registerServices ()
		{
			base.registerServices ();
			_cards = _serviceLocator.GetService<ICardManager> ();
		}

		private void Refresh() {
			ICard card = _cards.GetCard(_charge.Owner.GetModule<EnclosureObjectDataProvider>().CardId);
			Image.Card = card;

			NameLabel.text = card.Translation;

			InactiveOverlay.gameObject.SetActive (!_charge.IsChargable);

			// A non-chargeable option gets toggle group 0, is unchecked and is hidden, so it
			// cannot stay selected among the radio options.
			if (!_charge.IsChargable) {
				RadioButton.group = 0;
				RadioButton.value = false;
				RadioButton.gameObject.SetActive (false);
			}

			// The bar shows the current charges divided by a game constant that is read again on
			// each refresh.
			ChargesLeft.value = _charge.Charges / _serviceLocator.GetService<IGameConstants>().GetNumber("enclosure_object_misc_big_fodder");
		}

	}
}
