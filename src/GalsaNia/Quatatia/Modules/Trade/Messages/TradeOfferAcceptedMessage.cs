/*
 * Payload-free bus message for an accepted trade offer, carrying only its sender.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferAcceptedMessage : MessageBase
	{
		public TradeOfferAcceptedMessage(object sender) : base(sender)
		{
		}
	}
}
