/*
 * Each physics step, sets this renderer's material render queue, and optionally its direct
 * children's, to just in front of or just behind a UI panel's starting queue plus an offset, or to
 * a fixed queue when there is no panel. The parents are searched for a panel only while
 * ManualRenderQueue is -1.
 */
using UnityEngine;


public class RenderQueueModifier : MonoBehaviour {

	public enum RenderType
	{
		INFRONT_OF_PANEL,
		BEHIND_PANEL
	}

		public UIPanel Target;
		public RenderType Type = RenderType.BEHIND_PANEL;
		public int ManualRenderQueue = -1;
		public bool AffectChildren = true;
		public int ManualRenderQueueOffset = 0;

		private Material mMat;

		private void FixedUpdate()
		{
			int renderQueue = 0;
			if (Target == null && ManualRenderQueue == -1) {
				Target = NGUITools.FindInParents<UIPanel>(gameObject);
			}

			if (Target != null) {
				renderQueue = Target.startingRenderQueue + ManualRenderQueueOffset;
				// E.g. a panel starting at 3000 with offset 0 and BEHIND_PANEL gives 2999.
				renderQueue += (Type == RenderType.INFRONT_OF_PANEL)? +1 : -1;
			} else {
				renderQueue = ManualRenderQueue;
			}

			// A queue of -1 means there is nothing to apply, so the materials are left as they
			// are.
			if (this.renderer != null && renderQueue != -1) {
				// A copy of the shared material is made so the queue change doesn't affect other
				// objects using it. The copy is only made when the queue differs.
				if (renderer.sharedMaterial.renderQueue != renderQueue) {
					mMat = new UnityEngine.Material(renderer.sharedMaterial);
					mMat.renderQueue = renderQueue;
					renderer.material = mMat;
				}
					if (AffectChildren) {
						foreach (Transform child in transform) {
							if (child.renderer == null || child.renderer.sharedMaterial.renderQueue == renderQueue) continue;
							mMat = new UnityEngine.Material(child.renderer.sharedMaterial);
							mMat.renderQueue = renderQueue;
							child.renderer.material = mMat;
						}
					}
			}
		}
	
		private void OnDestroy()
		{
			if (mMat != null) {
				Object.Destroy(mMat);
			}
		}
}
