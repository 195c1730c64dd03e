/*
 * Bus message that forwards a deserialized ReceivedXp, with its old and new xp and level, to
 * listeners.
 */
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
	public class XpReceivedMessage:MessageBase
	{
		public XpReceivedMessage (object sender, ReceivedXp receivedXp) : base (sender)
		{
			ReceivedXp = receivedXp;
		}

		public ReceivedXp ReceivedXp
		{
			get;
			set;
		}
	}
}
