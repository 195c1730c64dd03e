/*
 * Bus message whose type is its only content besides the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameTickMessage : MessageBase
    {
		public GameTickMessage(object sender) : base(sender)
		{
		}
	}
}
