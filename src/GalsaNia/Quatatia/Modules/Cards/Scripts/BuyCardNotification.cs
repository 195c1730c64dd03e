/*
 * A dialog for buying a card in a chosen amount. ProcessData stores the data, resets the amount to
 * 1, fills the labels and image, and prices the order. It must run first, because UpdatePrice
 * reads _data.Card. The increase, decrease and text-input handlers change Amount and then call
 * UpdatePrice. UpdatePrice clamps Amount to 1–999, writes it back to the input, and shows unit
 * price times amount.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class BuyCardNotification : AbstractNotification<BuyCardNotificationData>
	{
		[HideInInspector]
		public int Amount;

		public CardImage Image;

		public UILabel PriceLabel;

		public UIInput TextInput;

		public UILabel TextLabel;

		public UILabel TitleLabel;

		protected BuyCardNotificationData _data;

		protected override void ProcessData(BuyCardNotificationData data)
		{
			this._data = data;
			this.Amount = 1;
			this.TitleLabel.text = this._data.Title;
			this.TextLabel.text = this._data.Content;
			if (this.Image != null)
			{
				if (data.Card != null)
				{
					this.Image.gameObject.SetActive(true);
					this.Image.Card = data.Card;
				}
				else
				{
					this.Image.gameObject.SetActive(false);
				}
			}
			this.UpdatePrice();
		}

		public void IncreaseAmount()
		{
			this.Amount++;
			this.UpdatePrice();
		}

		public void DecreaseAmount()
		{
			this.Amount--;
			this.UpdatePrice();
		}

		public void AmountLabelChanged()
		{
			// Non-numeric text resets to 1. A number outside the range is clamped by UpdatePrice,
			// so "1500" becomes 999.
			if (!int.TryParse(this.TextInput.value, out this.Amount))
			{
				this.TextInput.value = "1";
				this.Amount = 1;
			}
			this.UpdatePrice();
		}

		public void UpdatePrice()
		{
			// Decreasing from 1 gives 0, which is raised back to 1 here.
			if (this.Amount <= 0)
			{
				this.Amount = 1;
			}
			else if (this.Amount > 999)
			{
				this.Amount = 999;
			}
			this.TextInput.value = string.Empty + this.Amount;
			// For example, a unit price of 250 at amount 4 shows 1000.
			this.PriceLabel.text = string.Empty + this._data.Card.Price.Price * this.Amount;
		}
	}
}
