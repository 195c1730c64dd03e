/*
 * Holds the title, text, card and user balance for the buy-card dialog, plus notification
 * settings. ShowWhenWindowOpen is fixed at true; every other property can be set.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class BuyCardNotificationData : INotificationData
	{
		public IBalance UserMoney;

		public string Title
		{
			get;
			set;
		}

		public string Content
		{
			get;
			set;
		}

		public PopupPriority Priority
		{
			get;
			set;
		}

		public bool ShowWhenWindowOpen
		{
			get
			{
				return true;
			}
		}

		public ICard Card
		{
			get;
			set;
		}

		public bool ShowInForeignPark
		{
			get;
			set;
		}
	}
}
