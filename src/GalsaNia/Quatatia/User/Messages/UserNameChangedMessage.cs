/*
 * Bus message wrapping the ChangeUserNameResponse of a name change, so listeners can read its
 * State and Username.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages
{
	public class UserNameChangedMessage:MessageBase
	{

		public UserNameChangedMessage (object sender, ChangeUserNameResponse response) : 
		base(sender)
		{
			Response = response;
		}

		public ChangeUserNameResponse Response
		{
			get;
			set;
		}
	}
}
