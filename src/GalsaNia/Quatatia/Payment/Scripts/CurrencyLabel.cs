/*
 * Displays up to two amounts, each with a default or premium currency icon. Each write-only price
 * property sets its label to the formatted amount, activates the icon matching the currency and
 * deactivates the other. It then asks the shared layout to reposition.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.Layout;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment.Scripts {
	public class CurrencyLabel : MonoBehaviour {
		public UILabel Value;
		public GameObject IconDefault;
		public GameObject IconPremium;

		public LayoutGroup Layout;

		public UILabel SecondValue;
		public GameObject SecondIconDefault;
		public GameObject SecondIconPremium;

		public IPrice Price {
			set {
				Value.text = StringUtils.FormatNumber(value.Price);
				// The icons are optional and checked for null, but the value label and Layout are
				// not, so those must be assigned. Any currency other than Default shows the
				// premium icon.
				if (value.Currency == Currency.Default) {
					if (IconDefault != null) {
						IconDefault.SetActive(true);
					}
					if (IconPremium != null) {
						IconPremium.SetActive(false);
					}
				} else {
					if (IconDefault != null) {
						IconDefault.SetActive(false);
					}
					if (IconPremium != null) {
						IconPremium.SetActive(true);
					}
				}
				Layout.repositionNow = true;
			}
		}

		public IPrice SecondPrice {
			set {
				SecondValue.text = StringUtils.FormatNumber(value.Price);
				if (value.Currency == Currency.Default) {
					if (SecondIconDefault != null) {
						SecondIconDefault.SetActive(true);
					}
					if (SecondIconPremium != null) {
						SecondIconPremium.SetActive(false);
					}
				} else {
					if (SecondIconDefault != null) {
						SecondIconDefault.SetActive(false);
					}
					if (SecondIconPremium != null) {
						SecondIconPremium.SetActive(true);
					}
				}
				Layout.repositionNow = true;
			}
		}
	}
}
