/*
 * Concrete backend popup that fills its widgets from BackendNotificationData. It sets the title,
 * the content and an optional subtitle, then either a card image or a sprite icon, using the icon
 * "success" when neither is given. It fills one of two price displays and a grid of
 * PopupDisplayData rows built from a prefab, and takes the close callback from the data.
 * Reposition starts coroutines that trigger the nested layout groups again one and two frames
 * later, then widen the content to fit the buttons.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

using System.Collections.Generic;
using UnityEngine;

using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
	public class StandardBackendNotification : BackendNotification<BackendNotificationData>
	{
		public UILabel TextLabel;
		public UILabel TitleLabel;
		public UILabel SubTitle;
		public UISprite Icon;
		public CardImage Card;
		public GalsaNia.Scripts.Layout.LayoutGroup ContentContainer;
		public GalsaNia.Scripts.Layout.LayoutGroup InnerContentContainer;
		public GalsaNia.Scripts.Layout.LayoutGroup TextContainer;
		public UISprite IconBackground;
		public PriceDisplayConfig PriceDisplayContainer;
		public PriceDisplayConfig PriceExchangeDisplayContainer;
		public UISprite IconOverlay;
		public GameObject DataDisplayPrefab;
		public UIGrid DataDisplayGrid;

		public StandardBackendNotification() : base()
		{
		}
	
		protected override void ProcessData(BackendNotificationData data)
		{
			base.ProcessData(data);
			_backendData = data;
			// Close and CloseInstant invoke this before teardown.
			_onClose = _backendData.OnClose;

			//textfields first
			TitleLabel.text = _backendData.Title;
			TextLabel.text = _backendData.Content;

			if (SubTitle != null) {
			 	if (!string.IsNullOrEmpty (_backendData.SubTitle)) {
					SubTitle.text = _backendData.SubTitle;
					SubTitle.gameObject.SetActive (true);
				} else {
					SubTitle.gameObject.SetActive (false);
				}
			}

			//some default settings first
			if(Icon != null) {
				Icon.gameObject.SetActive(false);
			}
			if(Card != null) {
				Card.gameObject.SetActive(false);
			}
			if(IconBackground != null) {
				// The background starts visible and is hidden below only for animal cards.
				IconBackground.gameObject.SetActive(true);
			}

			if(IconOverlay != null) {
				IconOverlay.gameObject.SetActive(false);
			}

			// Applies only when the popup has an icon or card widget and the data gives neither;
			// the fallback is written into the data object itself.
			if((Icon != null || Card != null) && (data.Card == null && string.IsNullOrEmpty(data.Icon)) ) {
				Logger.Log("[Popup] No icon or card was set! Displaying default icon!", LogLevel.Warning);
				data.Icon = "success";
			}


			// A card takes precedence over an icon when both are present.
			if (Card != null && data.Card != null) {
				Card.gameObject.SetActive (true);
				Card.Card = data.Card;

				bool cardIsAnimal = data.Card.type == CardType.Animal;

				// A card carrying CardPartInfo also counts as an animal card when its RedeemCard
				// is an animal.
				bool cardIsRedeemedFromAnimal = data.Card.HasCardInfo<CardPartInfo> () && data.Card.GetCardInfo<CardPartInfo> ().RedeemCard.type == CardType.Animal;

				if (IconBackground != null) {
					if(cardIsAnimal || cardIsRedeemedFromAnimal){
						IconBackground.gameObject.SetActive(false);
					}
				}
			}else if(Icon != null && !string.IsNullOrEmpty(data.Icon)) {
				var img = Icon.GetComponent<ShrinkSpriteIntoContainer>();
				if (img != null) {
					// With a fixed height, the shrink component is disabled so it does not
					// override the height set below.
					img.enabled = _backendData.FixedImageHeight == 0;
				}
				Icon.gameObject.SetActive(true);
				Icon.spriteName = _backendData.Icon;

				if (_backendData.FixedImageHeight != 0) {
					Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
					// With BasedOnHeight, width follows height times aspect: a height of 200 and
					// an aspect of 1.5 give a width of 300.
					Icon.aspectRatio = _backendData.FixedImageAspect;
					Icon.height = _backendData.FixedImageHeight;
				} else {
					Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				}

				Logger.Log("Trying to display Icon: " + _backendData.Icon, LogLevel.Info);

				if (IconOverlay != null && !string.IsNullOrEmpty(_backendData.IconOverlay)) {
					IconOverlay.gameObject.SetActive (true);
					IconOverlay.spriteName = _backendData.IconOverlay;
				}
			}

			// The exchange display needs both prices; otherwise Price is set to null, which hides
			// it.
			if(PriceExchangeDisplayContainer != null && _backendData.Price != null && _backendData.ExchangePrice != null) {
				PriceExchangeDisplayContainer.Price = _backendData.Price;
				PriceExchangeDisplayContainer.Price_2 = _backendData.ExchangePrice;
			} else if(PriceExchangeDisplayContainer != null) {
				PriceExchangeDisplayContainer.Price = null;
			}

			// Used only when there is no exchange price, so at most one of the two price displays
			// stays active.
			if(PriceDisplayContainer != null && _backendData.Price != null && _backendData.ExchangePrice == null) {
				PriceDisplayContainer.Price = _backendData.Price;
			} else if(PriceDisplayContainer != null) {
				PriceDisplayContainer.Price = null;
			}

			if (_backendData.AdditionalData == null) {
				// An empty list lets the row loop below run for data without rows.
				_backendData.AdditionalData = new List<PopupDisplayData>();
			}

			if(DataDisplayGrid != null) {
				foreach(Transform child in DataDisplayGrid.GetChildList()) {
					// Keeps the price container, which lives in the same grid, while removing rows
					// from the previous popup; without a price container every child is removed.
					if(PriceDisplayContainer == null || child.gameObject != PriceDisplayContainer.gameObject) {
						GameObject.Destroy(child.gameObject);
					}
				}
			}

			if(DataDisplayGrid != null && DataDisplayPrefab != null) {
				// When the price container is visible, the first row gets no spacer. Two rows
				// without a price give children 0, 1-Data, 2, 3-Data; with a price they give
				// 0-Data, 1, 2-Data.
				bool priceForceAdd = PriceDisplayContainer != null && PriceDisplayContainer.gameObject.activeInHierarchy;
				int index = 0;
				foreach (PopupDisplayData info in _backendData.AdditionalData) {
					if(!priceForceAdd) {
						NGUITools.AddChild(DataDisplayGrid.gameObject).name = index + string.Empty;
						index++;
					}else{
						priceForceAdd = false;
					}

					GameObject data0 = NGUITools.AddChild(DataDisplayGrid.gameObject, DataDisplayPrefab);
					data0.name = index+"-Data";
					index++;
					PopupDisplayViewModel vmData0 = data0.GetComponent<PopupDisplayViewModel>();
					vmData0.Data = info;
				}
				// The grid repositions once, after all rows exist.
				DataDisplayGrid.repositionNow = true;
			}
		}	


		protected override void Reposition ()
		{
			base.Reposition ();

			// The nested groups are laid out again at the end of the next frame and of the one
			// after.
			StartCoroutine(RepositionLayoutGroups(1));
			StartCoroutine(RepositionLayoutGroups(2));
		}

		//fire layout after n frames
		private System.Collections.IEnumerator RepositionLayoutGroups(int waitTimes){
			int i = 0;
			while(i < waitTimes){
				yield return new WaitForEndOfFrame();
				i++;
			}
			if(InnerContentContainer != null) {
				InnerContentContainer.repositionNow = true;
			}
			if(ContentContainer != null) {
				ContentContainer.repositionNow = true;
			}
			if (TextContainer != null) {
				TextContainer.repositionNow = true;
			}
			if(ButtonContainer != null) {
				ButtonContainer.repositionNow = true;
			}
			// Each of the two runs schedules its own width check one frame later.
			StartCoroutine(ResizeBackgroundIfNeeded(1));
		}

		private System.Collections.IEnumerator ResizeBackgroundIfNeeded(int waitTimes) {
			// Both widgets are needed for the comparison.
			if (ContentContainer == null || ButtonContainer == null) {
				yield break;
			}

			int i = 0;
			while(i < waitTimes){
				yield return new WaitForEndOfFrame();
				i++;
			}

			UIWidget buttons = ButtonContainer.GetComponent<UIWidget>();
			UIWidget content = ContentContainer.GetComponent<UIWidget>();

			// This only grows the content: buttons 420 wide and content 360 wide set the content
			// to 420.
			if(buttons.width > content.width){
				content.width = buttons.width;
				Logger.Log("[Popup] Resizing width to fit buttons. Width: " + buttons.width, LogLevel.Info);
			}
		}
	}
}
