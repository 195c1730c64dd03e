/*
 * Attaches a tooltip to a UI object and passes its press, drag and hover input to the shared
 * tooltip bubble, which then calls back ShowTip, ExtendTip and EndTip. The bubble fills the three
 * delegate fields during Awake, or on the first Update after the bubble exists, and those
 * delegates are then added to each additional collider. RefreshText chooses the raw text and
 * splits it at the body keyword into a header and an optional body.
 */
using GalsaNia.Quatatia.Services;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	public class ToolTip : MonoBehaviour
	{
		/// <summary>
		/// Identifies indexes for switching between header and text
		/// </summary>
		public static string ToolTipBodyKeyword = "$extend:";

		public string LocaKey;

		/// <summary>
		/// Passed to Loca.Get only when the count is nonzero and even; with an odd count such as 3,
		/// the key is looked up without replacements.
		/// </summary>
		public string[] ManualReplacements;

		/// <summary>
		/// Colliders on other objects whose input goes to the same delegates as this object's own
		/// input.
		/// </summary>
		public List<Collider> AdditionalColliders;

		[HideInInspector]
		public string Text;

		[HideInInspector]
		public UIEventListener.BoolDelegate OnPressDelegate;

		[HideInInspector]
		public UIEventListener.VectorDelegate OnDragDelegate;

		[HideInInspector]
		public UIEventListener.BoolDelegate OnHoverDelegate;

		[HideInInspector]
		public bool Showing;

		private string _header;

		private string _body;

		/// <summary>
		/// Lets Update subscribe at most once, and makes OnDestroy unsubscribe only what was
		/// subscribed.
		/// </summary>
		private bool _subscribed;

		private void Awake()
		{
			if(ToolTipBubble.Instance != null)
			{
				SubscribeToToolTipEvents();
				_subscribed = true;
				// Must run after the subscription: += adds the delegate values held at that
				// moment, so an earlier call would add null, and later reassignments of the fields
				// do not reach the colliders.
				AddAdditionalColliderEvents();
			}

		}

		private void SubscribeToToolTipEvents()
		{
			ToolTipBubble.Instance.SubscribeToolTip(this);

			// A collider is added only when this object has none, no additional colliders are
			// given, and a UIWidget exists to size it from.
			if(collider == null)
			{
				if(AdditionalColliders == null || AdditionalColliders.Count == 0)
				{
					if(GetComponent<UIWidget>() != null)
					{
						NGUITools.AddWidgetCollider(gameObject);
					}
				}
			}
		}

		private void AddAdditionalColliderEvents()
		{
			if(AdditionalColliders != null)
			{
				foreach(Collider col in AdditionalColliders)
				{
					UIEventListener listener = UIEventListener.Get(col.gameObject);
					listener.onPress += OnPressDelegate;
					listener.onDrag += OnDragDelegate;
					listener.onHover += OnHoverDelegate;
				}
			}
		}

		public void OnPress(bool val)
		{
			if(OnPressDelegate != null)
			{
				OnPressDelegate(gameObject, val);
			}
		}

		public void OnDrag(Vector2 delta)
		{
			if(OnDragDelegate != null)
			{
				OnDragDelegate(gameObject, delta);
			}
		}

		public void OnHover(bool val)
		{
			if(OnHoverDelegate != null)
			{
				OnHoverDelegate(gameObject, val);
			}
		}

		private void OnDestroy()
		{
			if(_subscribed && ToolTipBubble.Instance != null)
			{
				ToolTipBubble.Instance.UnSubscribeToolTip(this);
			}
			_subscribed = false;
		}

		private void Update()
		{
			// Covers the case where the bubble did not exist yet during Awake.
			if(!_subscribed && ToolTipBubble.Instance != null)
			{
				SubscribeToToolTipEvents();
				_subscribed = true;
				AddAdditionalColliderEvents();
			}
		}

		public void ShowTip()
		{
			RefreshText();

			ToolTipBubble.ShowText(_header, _body);
			Showing = true;
		}

		public void ExtendTip()
		{
			ToolTipBubble.Extend();
		}

		public void EndTip()
		{
			ToolTipBubble.ShowText(string.Empty);
			Showing = false;
		}

		private void RefreshText()
		{
			// With neither source set, both parts stay empty and the bubble fades out instead of
			// showing.
			if(string.IsNullOrEmpty(LocaKey) && string.IsNullOrEmpty(Text))
			{
				_header = string.Empty;
				_body = string.Empty;

				return;
			}

			string intermediateText;

			// Text has priority
			if(!string.IsNullOrEmpty(Text))
			{
				intermediateText = Text;
			}
			else
			{
				// Manual Replacements
				if(ManualReplacements != null && ManualReplacements.Count() != 0 && ManualReplacements.Count() % 2 == 0)
				{
					intermediateText = Loca.Get(LocaKey, ManualReplacements);
				}
				else
				{
					intermediateText = Loca.Get(LocaKey);
				}
			}


			// Empty pieces around the keyword are discarded; a text without the keyword becomes
			// the header alone.
			string[] devidedText = intermediateText.Split(new[] { ToolTipBodyKeyword }, System.StringSplitOptions.RemoveEmptyEntries);

			_header = devidedText[0];

			if(devidedText.Count() > 1 && !string.IsNullOrEmpty(devidedText[1]))
			{
				_body = devidedText[1];

				return;
			}

			_body = string.Empty;
		}

		public static ToolTip FindOrCreateToolTip(GameObject go)
		{
			ToolTip tooltip = go.GetComponent<ToolTip>();

			if (tooltip == null)
			{
				tooltip = go.AddComponent<ToolTip>();
			}

			// This adds a widget collider whenever the object has none, whatever the additional
			// colliders.
			if (go.collider == null)
			{
				NGUITools.AddWidgetCollider(go);
			}
			return tooltip;
		}
	}
}
