/*
 * Published when a card-part fetch, redeem or completion fails.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
	public class CardPartPurchaseFailedMessage : MessageBase
	{
		public CardPartPurchaseFailedMessage(object sender) : base(sender)
		{
		}
	}
}
