/*
 * Payload-free bus message for an inserted trade offer, carrying nothing but the sender.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferInserted : MessageBase
	{

		public TradeOfferInserted(object sender) : base(sender)
		{
		}
	}
}
