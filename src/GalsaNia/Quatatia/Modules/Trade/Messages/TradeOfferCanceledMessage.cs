/*
 * Payload-free bus message for a canceled trade offer, carrying only its sender.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferCanceledMessage : MessageBase
	{

		public TradeOfferCanceledMessage(object sender) : base(sender)
		{
		}
	}
}
