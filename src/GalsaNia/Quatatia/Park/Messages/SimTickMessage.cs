/*
 * Bus message without data apart from the sending object.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class SimTickMessage : MessageBase
    {
		public SimTickMessage(object sender) : base(sender)
		{
		}
	}
}
