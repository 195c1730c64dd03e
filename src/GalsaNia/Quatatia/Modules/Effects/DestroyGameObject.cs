/*
 * Destroys its own GameObject through NGUI when DestroyObject is called.
 */
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Effects {
	public class DestroyGameObject : UnityEngine.MonoBehaviour {

		public void DestroyObject() {
			NGUITools.Destroy( gameObject );
		}
	}
}
