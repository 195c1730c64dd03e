/*
 * Bus message that carries nothing beyond its sender, named for closing the popup on screen.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class CloseCurrentPopupMessage : MessageBase
	{
		public CloseCurrentPopupMessage(object sender) 
			: base(sender)
		{
		}
	}
}
