/*
 * Optional color, position and type settings for an effect; each may be null.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects {
	public class EffectConfig {

		public Color? EffectColor { get; set; }
		public Vector2? Position { get; set; }
		public EffectType? EffectType { get; set; }
	}
}
