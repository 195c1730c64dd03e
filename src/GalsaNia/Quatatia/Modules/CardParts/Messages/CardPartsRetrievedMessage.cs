/*
 * Published after card parts have been loaded and updated from the server.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
	public class CardPartsRetrievedMessage : MessageBase
	{
		public CardPartsRetrievedMessage(object sender) : base(sender)
		{
		}
	}
}
