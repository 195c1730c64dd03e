/*
 * Fills a popup view from a StandardNotificationData and then settles its layout over the next
 * frames. ProcessData first puts every optional widget into a neutral state. It then shows the
 * title, the text, an optional subtitle, either a card or an icon, a price in at most one of the
 * two price containers, and one grid row per additional data item. Reposition, an override of the
 * base class hook, starts two staggered coroutines. Each one flags the layout groups for relayout
 * and then widens the content to fit the buttons. TextFixer is a separate behaviour that keeps
 * requesting a fixed character set from its labels' fonts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.Layout;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class StandardNotification : AbstractNotification<StandardNotificationData>
    {
        public UISprite Icon;
        public UISprite IconOverlay;
        public UISprite IconBackground;
        /// <summary>
        /// Shown instead of Icon when the data carries a card; a card always takes precedence over
        /// an icon.
        /// </summary>
        public CardImage Card;

        public LayoutGroup ContentContainer;
        public LayoutGroup InnerContentContainer;
        public LayoutGroup TextContainer;
        public UILabel TextLabel;
        public UILabel TitleLabel;
        public UILabel SubTitle;

        /// <summary>
        /// PriceExchangeDisplayContainer gets prices only when both Price and ExchangePrice are
        /// set. PriceDisplayContainer gets one only when Price is set alone.
        /// </summary>
        public PriceDisplayConfig PriceDisplayContainer;
        public PriceDisplayConfig PriceExchangeDisplayContainer;

        //AdditionalData:
        public GameObject DataDisplayPrefab;
        /// <summary>
        /// Holds spacer objects and DataDisplayPrefab instances. Every child except the price
        /// container's object is destroyed on each ProcessData.
        /// </summary>
        public UIGrid DataDisplayGrid;

        /// <summary>
        /// The same object the caller passed in, so changes made below (default icon, empty
        /// AdditionalData list) also show up in the caller's data.
        /// </summary>
        protected StandardNotificationData _data;

        protected override void ProcessData(StandardNotificationData data)
        {
            _data = data;
            _onClose = _data.OnClose;

            TitleLabel.text = _data.Title;
            TextLabel.text = _data.Content;

            // SetDirty makes NGUI rebuild the labels with the new text.
            TitleLabel.SetDirty();
            TextLabel.SetDirty();

            // The subtitle is shown only when the view has the slot and the text is non-empty;
            // otherwise the slot is hidden.
            if (SubTitle != null && !string.IsNullOrEmpty(_data.SubTitle))
            {
                SubTitle.text = _data.SubTitle;
                SubTitle.gameObject.SetActive(true);
                SubTitle.SetDirty();
            }
            else if (SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            // Start from a neutral state: icon, card and overlay hidden, background shown. The
            // branches below switch on only what the data asks for.
            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (Card != null)
            {
                Card.gameObject.SetActive(false);
            }

            if (IconBackground != null)
            {
                IconBackground.gameObject.SetActive(true);
            }

            if (IconOverlay != null)
            {
                IconOverlay.gameObject.SetActive(false);
            }

            if (Icon != null || Card != null)
            {
                // When the view has an icon or card slot but the data has neither, the sprite name
                // "success" is written into the data as a fallback, so the icon branch below picks
                // it up.
                if (data.Card == null && String.IsNullOrEmpty(data.Icon))
                {
                    Logger.Log("[Popup] No icon or card was set! Displaying default icon!", LogLevel.WARNING);
                    data.Icon = "success";
                }
            }

            // A card wins over an icon; the icon branch runs only when no card is shown.
            if (Card != null && data.Card != null)
            {
                Card.gameObject.SetActive(true);
                Card.Card = data.Card;
            
                var isAnimal = data.Card.type == CardType.Animal;
                // A card part counts as an animal when its redeem card is an animal. For either
                // kind of animal card the icon background is hidden.
                var isCardPartAnimal = (data.Card.HasCardInfo<Quatatia.CardParts.CardPartInfo>()) && data.Card.GetCardInfo<Quatatia.CardParts.CardPartInfo>().RedeemCard.type == CardType.Animal;

                if (IconBackground != null)
                {
                    if (isAnimal || isCardPartAnimal)
                    {
                        IconBackground.gameObject.SetActive(false);
                    }
                }
            }
            else if (Icon != null && !String.IsNullOrEmpty(data.Icon))
            {
                // The shrink component is enabled only when FixedImageHeight is 0. With a fixed
                // height, the size is set explicitly below.
                var shrink = Icon.GetComponent<ShrinkSpriteIntoContainer>();
                if (shrink != null)
                {
                    shrink.enabled = _data.FixedImageHeight == 0;
                }
                
                Icon.gameObject.SetActive(true);
                Icon.spriteName = _data.Icon;

                // With a fixed height, NGUI derives the width from the height. FixedImageHeight
                // 120 and FixedImageAspect 1.5 give a 180 by 120 sprite.
                if(_data.FixedImageHeight != 0)
                {
                    Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                    Icon.aspectRatio = _data.FixedImageAspect;
                    Icon.height = _data.FixedImageHeight;
                }else
                {
                    Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                }
                    
                Logger.Log("Trying to display Icon: " + _data.Icon);

                // The overlay appears only together with an icon, never with a card.
                if (IconOverlay != null && !String.IsNullOrEmpty(_data.IconOverlay))
                {
                    IconOverlay.gameObject.SetActive(true);
                    IconOverlay.spriteName = _data.IconOverlay;
                }
            }

            // With both prices, only the exchange container gets them; with Price alone, only the
            // plain container does. A container that is not chosen gets a null Price, and with no
            // Price both do.
            if (PriceExchangeDisplayContainer != null &&  _data.Price != null && _data.ExchangePrice != null)
            {
                PriceExchangeDisplayContainer.Price = _data.Price;
                PriceExchangeDisplayContainer.Price_2 = _data.ExchangePrice;
            }else if(PriceExchangeDisplayContainer != null)
            {
                PriceExchangeDisplayContainer.Price = null;
            }

            if (PriceDisplayContainer != null && _data.Price != null && _data.ExchangePrice == null)
            {
                PriceDisplayContainer.Price = _data.Price;
            }else if(PriceDisplayContainer != null)
            {
                PriceDisplayContainer.Price = null;
            }

            //AdditionalData:

            if (_data.AdditionalData == null)
            {
                // Null becomes an empty list so the loop below needs no check. The new list is
                // also stored in the data.
                _data.AdditionalData = new List<PopupDisplayData>();
            }

            // Clears the rows from the previous run but keeps the price container, which may sit
            // in the same grid. Unity defers Destroy to the end of the frame, so the old children
            // still exist while new ones are added.
            if (DataDisplayGrid != null)
            foreach (var each in DataDisplayGrid.GetChildList())
            {
                if (PriceDisplayContainer == null || each.gameObject != PriceDisplayContainer.gameObject)
                {
                    UnityEngine.Object.Destroy(each.gameObject);
                }
            }

            if (DataDisplayGrid != null && DataDisplayPrefab != null)
            {
                // An unnamed-content spacer child precedes each data row, except the first row
                // when the price container is active in the hierarchy. Names count up from 2.
                // Without an active price container, two items give "2", "3-Data", "4", "5-Data".
                // With one, they give "2-Data", "3", "4-Data".
                var firstMarginelmentSkipped = PriceDisplayContainer != null && PriceDisplayContainer.gameObject.activeInHierarchy;
                var elementCount = 2;
                foreach (var each in _data.AdditionalData)
                {
                    if (!firstMarginelmentSkipped)
                    {
                        NGUITools.AddChild(DataDisplayGrid.gameObject).name = elementCount + string.Empty;
                        elementCount++;
                    }
                    else
                    {
                        firstMarginelmentSkipped = false;
                    }
                    var child = NGUITools.AddChild(DataDisplayGrid.gameObject, DataDisplayPrefab);
                    child.name = elementCount + "-Data";
                    elementCount++;

                    // The prefab must carry a PopupDisplayViewModel; it receives the item to
                    // display.
                    child.GetComponent<PopupDisplayViewModel>().Data = each ;
                }

                DataDisplayGrid.repositionNow = true;
            }
        }

        /// <summary>
        /// Runs the layout pass one frame and two frames after the base reposition. Each pass
        /// starts the width check a frame later, so sizes changed by the first pass are laid out
        /// again.
        /// </summary>
        protected override void Reposition()
        {
            base.Reposition();

            StartCoroutine(RepositionLayoutGroups(1));
            StartCoroutine(RepositionLayoutGroups(2));
        }

        /// <summary>
        /// Waits for waitTimes end-of-frame points, then flags the inner container, the outer
        /// content, the text and the buttons for relayout, each only if assigned.
        /// </summary>
        private IEnumerator RepositionLayoutGroups(int waitTimes)
        {

            for(int i = 0; i < waitTimes; i++){
                yield return new WaitForEndOfFrame();
            }

            if (InnerContentContainer != null)
            {
                InnerContentContainer.repositionNow = true;
            }
            if (ContentContainer != null)
            {
                ContentContainer.repositionNow = true;
            }
            if (TextContainer != null)
            {
                TextContainer.repositionNow = true;
            }
            if (ButtonContainer != null)
            {
                ButtonContainer.repositionNow = true;
            }

            StartCoroutine(ResizeBackgroundIfNeeded(1));

        }

        /// <summary>
        /// Only ever grows the content widget to the button row's width and never shrinks it:
        /// buttons 400 wide and content 320 wide make content 400. ButtonContainer must be assigned
        /// and carry a UIWidget.
        /// </summary>
        private IEnumerator ResizeBackgroundIfNeeded(int waitTimes)
        {
            for(int i = 0; i < waitTimes; i++){
                yield return new WaitForEndOfFrame();
            }

            UIWidget buttons = ButtonContainer.GetComponent<UIWidget>();

            if (ContentContainer != null)
            {
                UIWidget content = ContentContainer.GetComponent<UIWidget>();
                if (buttons.width > content.width)
                {
                    content.width = buttons.width;
                    Logger.Log("[Popup] Resizing width to fit buttons. Width: " + buttons.width);

                }
            }

        }
    }

    /// <summary>
    /// Simple hack for displaying additional translations  that may be missing inside a certain font. This class only forces the font to build all characters that should be used.
    ///
    /// <strong>Important remark:</strong><br>
    /// You have to replace these Labels with ones containing a custom Material once a custom font is created.
    /// 
    /// <b>Reason:</b> This script does use the original material instead of a custom material. So this text is not translated and you will see the wrong font.
    /// </summary>
    public class TextFixer : MonoBehaviour
    {
        public UILabel[] labels;

        /// <summary>
        /// Characters requested from each label's font texture.
        /// </summary>
        private string text = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789äöüß,.-!:;#+-?!%()";

        /// <summary>
        /// Repeats the request every frame at each label's font size and style. Every entry in
        /// labels needs a trueTypeFont.
        /// </summary>
        void Update()
        {
            foreach (var each in labels)
            {
                each.trueTypeFont.RequestCharactersInTexture(text, each.fontSize, each.fontStyle);
            }
        }
    }
}
