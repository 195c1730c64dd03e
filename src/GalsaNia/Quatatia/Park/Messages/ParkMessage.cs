/*
 * Bus message holding just the sender passed to MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class ParkMessage : MessageBase
    {
		public ParkMessage(object sender) : base(sender)
		{
		}
	}
}
