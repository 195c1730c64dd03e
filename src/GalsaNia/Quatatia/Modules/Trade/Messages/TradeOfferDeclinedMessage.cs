/*
 * Payload-free bus message for a declined trade offer; only the sender is carried.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferDeclinedMessage : MessageBase
	{
		public TradeOfferDeclinedMessage(object sender) : base(sender)
		{
		}
	}
}
