/*
 * Payload-free bus message; only its type and sender carry meaning.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameResumedMessage : MessageBase
    {
		public GameResumedMessage(object sender) : base(sender)
		{
		}
	}
}
