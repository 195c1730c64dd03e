/*
 * Plain data for one popup row: the icon type, the value text, a description and an optional
 * attached object.
 */
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Notifications.Scripts {
	public class PopupDisplayData {
		public enum ValueTypes { Money, Premium, Xp, BreedingChance,Achievement }

		public ValueTypes ValueType { get; set; }
		public string Value { get; set; }
		public string Description { get; set; }
		public object ValueObject { get; set;}
	}
}
