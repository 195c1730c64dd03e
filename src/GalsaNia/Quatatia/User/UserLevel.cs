/*
 * Mutable ILevel for the user, starting at level 1 with zero xp and zero thresholds.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User
{
	public class UserLevel:ILevel
	{
		private int _level;
		private long _xp;
		private long _currentLevelXp;
		private long _nextLevelXp;

		public UserLevel () {
			_level = 1;
		}

		public int Level
		{
			get { return _level; }
			set{ _level = value; }
		}

		public long Xp
		{
			get { return _xp; }
			set { _xp = value; }
		}

		public long CurrentLevelXp
		{
			get { return _currentLevelXp; }
			set { _currentLevelXp = value;}
		}

		public long NextLevelXp
		{
			get { return _nextLevelXp; }
			set { _nextLevelXp = value; }
		}

		public void Update(ILevel level)
		{
			Level = level.Level;
			Xp = level.Xp;
			// Level and Xp are always copied, but thresholds only move up. For example, a stored
			// NextLevelXp of 300 stays 300 when the incoming value is -1 or 200.
			if(level.CurrentLevelXp > CurrentLevelXp)
				CurrentLevelXp = level.CurrentLevelXp;
			if(level.NextLevelXp > NextLevelXp)
				NextLevelXp = level.NextLevelXp;
		}
	}
}
