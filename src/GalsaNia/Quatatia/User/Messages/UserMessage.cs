/*
 * Bus message that carries only its sender and no data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
	public class UserMessage:MessageBase
	{

		public UserMessage (object sender) :
			base(sender)
		{
		}
	}
}
