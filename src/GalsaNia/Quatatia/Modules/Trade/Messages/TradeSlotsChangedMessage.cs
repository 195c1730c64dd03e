/*
 * Payload-free bus message saying the trade slots changed, carrying only its sender.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeSlotsChangedMessage : MessageBase
	{
		public TradeSlotsChangedMessage(object sender) : base(sender)
		{
		}
	}
}
