/*
 * Extends NGUI's UIScrollView to fade edge overlays and arrows in or out as content reaches past
 * the top or bottom of the clipped view. Every frame it recomputes the bounds, compares them with
 * the panel's clip region and plays a side's tweens only when that side's state flips.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
	public class ScrollViewFader : UIScrollView {
		public TweenAlpha UpperFade;
		public TweenAlpha LowerFade;
		public TweenAlpha ArrowUp;
		public TweenAlpha ArrowDown;

		bool _upperActive = false;
		bool _lowerActive = false;

		void Update()
		{
			UpdateScrollbars(false);
		}
		
		void Awake ()
		{
			// Cache the transform and the panel
			mTrans = transform;
			mPanel = GetComponent<UIPanel>();
			
			// A panel with no clipping is switched to constrain-without-clip, so scroll limits
			// still apply.
			if (mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		}

		public override void UpdateScrollbars (bool recalculateBounds)
		{
			if (mPanel == null)
				return;

			if (this.UpperFade || this.LowerFade || this.ArrowUp || this.ArrowDown)
			{
				// Clearing this flag forces the bounds to be recalculated, since the content may
				// have moved.
				mCalculatedBounds = false;
				Bounds b = bounds;
				Vector2 contentMin = b.min;
				Vector2 contentMax = b.max;
				
				Vector4 clip = mPanel.finalClipRegion;
				int intViewSize = Mathf.RoundToInt(clip.w);
				// The view height is made even so half of it is whole; e.g. a clip height of 301
				// gives 300, then 150.
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				
				float contentMinY = contentMin.y;
				float contentMaxY = contentMax.y;
				
				float viewMinY = clip.y - halfViewSize;
				float viewMaxY = clip.y + halfViewSize;
				
				bool prevU = _upperActive;
				bool prevL = _lowerActive;
				
				// A positive value means content hangs past that edge of the view, which turns
				// that side's fade on.
				contentMinY = viewMinY - contentMinY;
				contentMaxY = contentMaxY - viewMaxY;
				
				_upperActive = contentMaxY > 0f;
				_lowerActive = contentMinY > 0f;
				
				if (prevU != _upperActive)
				{
					if (this.UpperFade) UpperFade.Play(_upperActive);
					if (this.ArrowUp) ArrowUp.Play(_upperActive);
				}
				
				if (prevL != _lowerActive)
				{
					if (this.LowerFade) LowerFade.Play(_lowerActive);
					if (this.ArrowDown) ArrowDown.Play(_lowerActive);
				}
			}
		}
	}
}
