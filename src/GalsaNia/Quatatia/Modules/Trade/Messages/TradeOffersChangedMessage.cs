/*
 * Payload-free bus message saying the trade offers changed; only the sender travels with it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOffersChangedMessage : MessageBase
	{
		public TradeOffersChangedMessage(object sender) : base(sender)
		{
		}
	}
}
