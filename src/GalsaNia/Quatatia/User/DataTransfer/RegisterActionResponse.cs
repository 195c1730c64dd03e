/*
 * Holds a Username and a Password, both bound by property name.
 */
namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class RegisterActionResponse
	{
		public RegisterActionResponse () {}
		
		public string Username
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}
	}
}
