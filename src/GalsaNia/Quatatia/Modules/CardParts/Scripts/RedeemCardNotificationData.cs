/*
 * Standard notification data that also carries a card, exposed as PartCard.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
	public class RedeemCardNotificationData : StandardNotificationData
	{
		public ICard PartCard
		{
			get;
			set;
		}
	}
}
