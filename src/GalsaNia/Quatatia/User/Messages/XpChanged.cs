/*
 * Bus message with the xp before and after a change, plus the ILevel to show it against. All
 * values are settable.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
	public class XpChanged:MessageBase
	{
		public XpChanged (object sender, long oldXp, long newXp, ILevel levelInfo) : base (sender)
		{
			OldXp = oldXp;
			NewXp = newXp;
			LevelInfo = levelInfo;
		}

		public long OldXp
		{
			get;
			set;
		}

		public long NewXp
		{
			get;
			set;
		}

		public ILevel LevelInfo
		{
			get;
			set;
		}
	}
}
