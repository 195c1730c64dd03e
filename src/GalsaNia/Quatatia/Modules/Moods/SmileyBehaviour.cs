/*
 * Follower that places itself at a grid cell when one is set and otherwise at the base position.
 * SmileyManager counts down its lifetime.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Moods {
	public class SmileyBehaviour : MoveToGameObject {
		public Cell cell = null;
		public float lifetime = 0;

		protected override Vector3 GetWorldPosition() {
			if (cell != null) {
				return cell.ToVector3();
			}
			return base.GetWorldPosition();
		}
	}
}
