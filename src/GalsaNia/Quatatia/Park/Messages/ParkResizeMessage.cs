/*
 * Sender-only bus message; receivers react to its type alone.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class ParkResizeMessage : MessageBase
    {
		public ParkResizeMessage(object sender) : base(sender)
		{
		}
	}
}
