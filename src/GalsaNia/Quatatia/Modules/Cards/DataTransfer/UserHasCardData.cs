/*
 * Per-user card state that VOCard.UpdateUserHasCardInfos copies into a card.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer {
	public class UserHasCardData {
		public int? count;
		public int? last_action;
		public int? xp_count;
		public bool? built;
		public bool man_unlocked;

		public UserHasCardData() {

		}
	}
}
