/*
 * Shows a card offered in the shop by wrapping a ShopCard whose Card stays in step with the view's
 * Card. The ShopCard setter assigns _shopCard before Card, so the Refresh triggered by the base
 * setter already sees it. Refresh then shows the in-park marker and shows the new label when the
 * card's minimum level equals the user's level.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.ViewModels {
	public class ShopCardViewModel : CardViewModel {
		private IUserLevelProvider _userLevelProvider;
		private ShopCard _shopCard;

		public override void Refresh() {
			base.Refresh();
			if ( _shopCard == null ) {
				return;
			}
			if ( _userLevelProvider == null ) {
				_userLevelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
			}
			if ( InPark != null ) {
				InPark.SetActive( _shopCard.InPark );
			}
			if ( NewLabel != null ) {
				NewLabel.SetActive( Card.Price.MinLevel == _userLevelProvider.Level.Level );
			}
		}

		public ShopCard ShopCard {
			get { return _shopCard; }
			set {
				_shopCard = value;
				this.Card = ( _shopCard != null ) ? _shopCard.Card : null;
			}
		}

		public override ICard Card {
			get {
				return base.Card;
			}

			set {
				if ( _shopCard != null ) {
					_shopCard.Card = value;
				}
				base.Card = value;
			}
		}
	}
}
