/*
 * Shows one tooltip bubble at a time on top of the base UITooltip and runs the timing for
 * touch-driven tooltips. Each ToolTip sends its press and drag input here through delegates set in
 * SubscribeToolTip. A press arms a delay after which Update calls the tip's ShowTip, and a further
 * delay triggers ExtendTip; a release or a drag schedules EndTip after DisplayTime. ShowText sizes
 * the background to the header, places the bubble at the mouse and tweens it inside the parent
 * screen area; ExtendBubble then grows the background and scales the body label in. The three
 * timestamps and _currentToolTip are the shared state, and zero means not scheduled.
 */
using System.Collections;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	public class ToolTipBubble : UITooltip
	{
		public float TweenDuration = 1;

		public float TouchDelay = 1;

		public float TouchExtendTextDelay = 1;

		public float DisplayTime = 3;

		public Vector2 BorderOffset = (Vector2)Vector3.zero;

		public bool ShowOnHover = true;

		public UILabel TextBody;

		public UIWidget HeadContainer;

		public UIWidget BodyContainer;

		public BoxCollider ToolTipCollider;

		private UIWidget _mainGui;

		private float _tipStartTime;

		private float _extendStartTime;

		private float _tipEndTime;

		private ToolTip _currentToolTip;

		/// <summary>
		/// Null when the base singleton is absent or is not a ToolTipBubble.
		/// </summary>
		public static ToolTipBubble Instance
		{
			get
			{
				return mInstance as ToolTipBubble;
			}
		}

		protected override void Start()
		{
			mTrans = transform;
			mWidgets = mTrans.GetComponentsInChildren<UIWidget>();
			mPos = mTrans.localPosition;

			if (uiCamera == null)
			{
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			}

			// The bubble starts fully transparent until a text is shown.
			SetAlpha(0f);
		}

		public static void ShowText(string tooltipText)
		{
			if(UITooltip.mInstance != null && UITooltip.mInstance is ToolTipBubble)
			{
				(UITooltip.mInstance as ToolTipBubble).SetText(tooltipText);
			}
			else if(UITooltip.mInstance != null)
			{
				UITooltip.ShowText(tooltipText);
			}
		}

		/// <summary>
		/// With a plain UITooltip as the singleton, only the header is shown and the body is
		/// dropped.
		/// </summary>
		public static void ShowText(string tooltipText, string tooltipBody)
		{
			if(UITooltip.mInstance != null && UITooltip.mInstance is ToolTipBubble)
			{
				(UITooltip.mInstance as ToolTipBubble).SetText(tooltipText, tooltipBody);
			}
			else if(UITooltip.mInstance != null)
			{
				UITooltip.ShowText(tooltipText);
			}
		}

		public static void Extend()
		{
			if(UITooltip.mInstance != null && UITooltip.mInstance is ToolTipBubble)
			{
				(UITooltip.mInstance as ToolTipBubble).ExtendBubble();
			}
		}

		protected override void SetText(string tooltipText)
		{
			// Restarts the fade from 0 towards 1; an empty text sets the target to 0, so the
			// bubble fades out instead, which is how EndTip hides it.
			mTarget = 1f;
			mCurrent = 0f;
			SetAlpha(0f);

			if(text != null && !string.IsNullOrEmpty(tooltipText))
			{
				text.text = tooltipText;

				HeadContainer.UpdateAnchors();

				// The background takes the header container's size, so the anchors must be
				// refreshed first.
				background.SetDimensions(HeadContainer.width, HeadContainer.height);


				RepositionOnMouse();
				Reposition(HeadContainer.width, HeadContainer.height);

			}
			else
			{
				mTarget = 0f;
			}
		}

		private void SetText(string tooltipText, string tooltipBody)
		{
			mTarget = 1f;
			mCurrent = 0f;
			SetAlpha(0f);

			if(text != null && TextBody != null && !string.IsNullOrEmpty(tooltipText) && !string.IsNullOrEmpty(tooltipBody))
			{
				text.text = tooltipText;
				TextBody.text = tooltipBody;

				HeadContainer.UpdateAnchors();
				BodyContainer.UpdateAnchors();
				TextBody.alpha = 1f;
				// The body is filled but hidden; only ExtendBubble shows it, and until then the
				// background is sized to the header alone.
				TextBody.gameObject.SetActive(false);

				background.SetDimensions(HeadContainer.width, HeadContainer.height);

				RepositionOnMouse();
				Reposition(HeadContainer.width, HeadContainer.height);
			}
			else if(text != null && !string.IsNullOrEmpty(tooltipText))
			{
				// Clearing the body makes a later ExtendBubble find it empty and do nothing.
				TextBody.text = string.Empty;

				SetText(tooltipText);
			}
			else
			{
				mTarget = 0f;
			}
		}

		public void ExtendBubble()
		{
			SetAlpha(1f);
			if(text != null && TextBody != null && !string.IsNullOrEmpty(text.text) && !string.IsNullOrEmpty(TextBody.text))
			{
				// E.g. a header 180 wide and a body 240 wide give a background 240 wide and as
				// tall as the body container.
				int width = Mathf.Max(BodyContainer.width, HeadContainer.width);

				TweenDimensions(width, BodyContainer.height, background, OnTweenFinished);
				TextBody.gameObject.SetActive(true);
				// The body grows from zero to full size over TweenDuration while the background
				// tweens.
				TextBody.transform.localScale = new Vector3(0, 0, 1f);
				TweenScale.Begin(TextBody.gameObject, TweenDuration, new Vector3(1f, 1f, 1f));
				Reposition(width, BodyContainer.height);
			}
		}

		private void OnTweenFinished()
		{
			TextBody.alpha = 1;
		}

		private void TweenDimensions(int width, int height, UIWidget targetWidget, EventDelegate.Callback onFinished)
		{
			TweenWidth widthTween = TweenWidth.Begin(targetWidget, TweenDuration, width);
			if(onFinished != null)
			{
				widthTween.AddOnFinished(onFinished);
			}
			// With ignoreTimeScale false the tweens follow Time.timeScale, so pausing game time
			// also pauses the resize.
			widthTween.ignoreTimeScale = false;
			TweenHeight heightTween = TweenHeight.Begin(targetWidget, TweenDuration, height);
			heightTween.ignoreTimeScale = false;
		}

		private void Reposition(float width, float height)
		{
			Vector3 pos = CalcOnScreenPosition(width, height);
			TweenPosition.Begin(gameObject, TweenDuration, pos);
		}

		private void RepositionOnMouse()
		{
			// Mouse pixels become 0–1 viewport coordinates, e.g. (960, 540) on a 1920×1080 screen
			// gives (0.5, 0.5), which uiCamera turns into a world point.
			mPos = UnityEngine.Input.mousePosition;
			mPos.x = mPos.x / Screen.width;
			mPos.y = mPos.y / Screen.height;

			mTrans.position = uiCamera.ViewportToWorldPoint(mPos);

			mPos = mTrans.localPosition;
			// Local coordinates are rounded to whole units.
			mPos.x = Mathf.Round(mPos.x);
			mPos.y = Mathf.Round(mPos.y);
			mTrans.localPosition = mPos;
		}

		private Vector3 CalcOnScreenPosition(float width, float height)
		{
			if(_mainGui == null)
			{
				// The grandparent widget serves as the screen area and is cached on first use.
				_mainGui = mTrans.parent.parent.GetComponent<UIWidget>();
			}

			float halfWidth = _mainGui.width / 2;
			float halfheight = _mainGui.height / 2;
			Vector3 pos = new Vector3(mTrans.localPosition.x, mTrans.localPosition.y, 0f);

			// Each edge is tested against the current local position; e.g. with half width 500, x
			// 400 and width 200 overflow the right edge, so x becomes 500 - 200 - BorderOffset.x.
			// The bubble hangs down from its y, which is why the height is checked against the
			// bottom edge.
			if(mTrans.localPosition.x + width > halfWidth)
			{
				pos.x = halfWidth - width - BorderOffset.x;
			}

			if(mTrans.localPosition.x < -halfWidth)
			{
				pos.x = -halfWidth + BorderOffset.x;
			}

			if(mTrans.localPosition.y - height < -halfheight)
			{
				pos.y = -halfheight + height + BorderOffset.y;
			}

			if(mTrans.localPosition.y > halfheight)
			{
				pos.y = halfheight - BorderOffset.y;
			}

			return pos;
		}

		/// <summary>
		/// Overwrites the tip's delegates, so each ToolTip holds the handlers of one bubble only.
		/// </summary>
		public void SubscribeToolTip(ToolTip instance)
		{
			instance.OnDragDelegate = OnToolTipDragMoved;
			instance.OnPressDelegate = OnToolTipTouched;
			instance.OnHoverDelegate = OnToolTipHovered;
		}

		public void UnSubscribeToolTip(ToolTip instance)
		{
			instance.OnDragDelegate = null;
			instance.OnPressDelegate = null;
			instance.OnHoverDelegate = null;
		}

		private void OnToolTipHovered(GameObject go, bool val)
		{

		}

		private void OnToolTipTouched(GameObject go, bool val)
		{
			// A press on the bubble's own collider keeps the current tip; any other object becomes
			// current, with the ToolTip looked up on the object or, failing that, on its parent.
			if(go != ToolTipCollider.gameObject)
			{
				if(_currentToolTip == null || (_currentToolTip.gameObject != go && _currentToolTip.gameObject != go.transform.parent.gameObject))
				{
					_currentToolTip = go.GetComponent<ToolTip>();

					if(_currentToolTip == null)
					{
						_currentToolTip = go.transform.parent.GetComponent<ToolTip>();
					}

					if(_currentToolTip == null)
					{
						return;
					}

					// Switching tips cancels all pending timers and blanks the bubble.
					_tipStartTime = 0;
					_extendStartTime = 0;
					_tipEndTime = 0;
					SetAlpha(0);
					text.text = string.Empty;
					TextBody.text = string.Empty;
				}
			}

			if(val)
			{
				// A press arms the show after TouchDelay, e.g. pressed at time 10 with a delay of
				// 1, the tip shows on the first Update after 11.
				_tipStartTime = Time.time + TouchDelay;
			}
			else
			{
				_tipStartTime = 0;
				_extendStartTime = 0;
				_tipEndTime = Time.time + DisplayTime;
				// A release cancels a pending show or extend and keeps the tip visible for
				// DisplayTime.
				StartCoroutine(EnableClickDelayed());
			}
		}

		private IEnumerator EnableClickDelayed()
		{
			yield return new WaitForEndOfFrame();
			// Deactivation waits for the end of the frame before the bubble's collider is switched
			// off.
			ToolTipCollider.gameObject.SetActive(false);
		}

		private void OnToolTipDragMoved(GameObject go, Vector2 delta)
		{
			// A drag longer than 0.01 cancels a pending show or extend, just as a release does.
			if(delta.magnitude > 0.01f)
			{
				_tipStartTime = 0;
				_extendStartTime = 0;
				_tipEndTime = Time.time + DisplayTime;
			}

		}

		protected override void Update()
		{
			if(mCurrent != mTarget)
			{
				// Fades towards the target at appearSpeed in unscaled time and snaps once within
				// 0.001; the alpha is the square, e.g. 0.5 gives 0.25.
				mCurrent = Mathf.Lerp(mCurrent, mTarget, RealTime.deltaTime * appearSpeed);
				if(Mathf.Abs(mCurrent - mTarget) < 0.001f)
				{
					mCurrent = mTarget;
				}
				SetAlpha(mCurrent * mCurrent);
			}
			
			//process mouse input
			if(mCurrent > 1f || (_currentToolTip != null && _tipStartTime + _tipEndTime + _extendStartTime != 0 && (!string.IsNullOrEmpty(_currentToolTip.LocaKey) || !string.IsNullOrEmpty(_currentToolTip.Text))))
			{
				// Reached while any timer is set on a tip that has a key or text; the timestamps
				// are game times, so zero means unset. Only the first due step runs per frame:
				// show, then arm the extension after TouchExtendTextDelay and enable the bubble's
				// collider.
				if(_tipStartTime != 0 && _tipStartTime < Time.time)
				{
					_currentToolTip.ShowTip();
					_tipStartTime = 0;
					_extendStartTime = Time.time + TouchExtendTextDelay;
					ToolTipCollider.gameObject.SetActive(true);
				}
				else if(_extendStartTime != 0 && _extendStartTime < Time.time)
				{
					_currentToolTip.ExtendTip();
					_tipStartTime = 0;
					_extendStartTime = 0;
				}
				else if(_tipEndTime != 0)
				{
					// Any key press also closes the tip early, and releasing the current tip makes
					// the next press start fresh.
					if(_tipEndTime < Time.time || UnityEngine.Input.anyKeyDown)
					{
						_currentToolTip.EndTip();
						_tipStartTime = 0;
						_extendStartTime = 0;
						_tipEndTime = 0;
						_currentToolTip = null;
					}
				}
			}
		}
	}
}
