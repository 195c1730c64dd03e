/*
 * Shows up to two prices, each as a money or premium icon next to a label. Setting Price shows or
 * hides the whole object. Price_2 keeps the object active only when both prices are set, so Price
 * must be assigned first.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts {
	public class PriceDisplayConfig : MonoBehaviour
	{
		public UISprite MoneyIcon;
		public UISprite PremiumIcon;

		public UISprite MoneyIcon_2;
		public UISprite PremiumIcon_2;

		public UILabel PriceLabel;
		public UILabel PriceLabel_2;

		private IPrice _price;
		private IPrice _price_2;

		public PriceDisplayConfig ()
		{
		}

		public IPrice Price {
			get {
				return _price;
			}
			set {
				_price = value;

				if(_price != null){
					gameObject.SetActive (true);

					// Any currency other than Money shows the premium icon.
					if(_price.Currency == Currency.Money){
						if(PremiumIcon != null){
							PremiumIcon.gameObject.SetActive (false);
						}
						if(MoneyIcon != null){
							MoneyIcon.gameObject.SetActive (true);
						}
					}else{
						if(PremiumIcon != null){
							PremiumIcon.gameObject.SetActive (true);
						}
						if(MoneyIcon != null){
							MoneyIcon.gameObject.SetActive (false);
						}
					}

					// Concatenating string.Empty turns the price into the label text.
					PriceLabel.text = _price.Price + string.Empty;
				}else{
					gameObject.SetActive (false);
				}
			}
		}

		public IPrice Price_2 {
			get {
				return _price_2;
			}
			set {
				_price_2 = value;

				// A null Price_2, or Price still null, hides the whole object, including the first
				// price.
				if(_price != null && _price_2 != null){
					gameObject.SetActive (true);

					if(_price_2.Currency == Currency.Money){
						if(PremiumIcon_2 != null){
							PremiumIcon_2.gameObject.SetActive (false);
						}
						if(MoneyIcon_2 != null){
							MoneyIcon_2.gameObject.SetActive (true);
						}
					}else{
						if(PremiumIcon_2 != null){
							PremiumIcon_2.gameObject.SetActive (true);
						}
						if(MoneyIcon_2 != null){
							MoneyIcon_2.gameObject.SetActive (false);
						}
					}

					PriceLabel_2.text = _price_2.Price + string.Empty;
				}else{
					gameObject.SetActive (false);
				}
			}
		}
	}
}
