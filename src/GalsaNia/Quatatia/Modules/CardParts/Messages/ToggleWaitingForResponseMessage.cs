/*
 * Asks the UI to show or hide a waiting indicator. ElementType names the action that shows it,
 * REDEEM or COMPLETE, and the hide messages in this code pass no type.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
	public class ToggleWaitingForResponseMessage : MessageBase
	{
		public const string REDEEM = "redeem";
		public const string COMPLETE = "complete";

		public ToggleWaitingForResponseMessage(object sender, bool showElements, string elementType = null) : base(sender)
		{
			ShowElements = showElements;
			ElementType = elementType;
		}

		public bool ShowElements { get; set; }

		public string ElementType { get; set; }
	}
}
