/*
 * Bus message reporting whether the game version was accepted. VersionValid is set once, in the
 * constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
	public class GameVersionValidatedMessage: MessageBase
	{

		public GameVersionValidatedMessage (object sender, bool versionValid)
			: base(sender)
		{
			VersionValid = versionValid;
		}

		public bool VersionValid {
			get;
			private set;
		}
	}
}
