/*
 * Message carrying a mood transition and the cell where it happened. SmileyManager turns supported
 * transitions into floating smiley sprites.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Moods {
	public class MoodChanged : MessageBase {
		public readonly Happyness oldMood;
		public readonly Happyness newMood;
		public readonly Cell location;

		public MoodChanged(object sender, Happyness oldMood, Happyness newMood, Cell location) : base(sender) {
			this.oldMood = oldMood;
			this.newMood = newMood;
			this.location = location;
		}
	}
}
