/*
 * Two messages, one for each stage of waiting on a server confirmation of a placement. Each takes
 * the placement input mode as sender and also exposes it through a settable Placement property.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.Messages
{
	public class ServerConfirmationReceivedMessage : MessageBase
	{
		public ServerConfirmationReceivedMessage(IPlacementInputMode sender) : base(sender)
		{
			Placement = sender;
		}

		public IPlacementInputMode Placement { get; set; }
	}

	public class WaitingForServerConfirmationMessage : MessageBase
	{
		public WaitingForServerConfirmationMessage(IPlacementInputMode sender) : base(sender)
		{
			Placement = sender;		
		}


		public IPlacementInputMode Placement { get; set; }
	}
}
