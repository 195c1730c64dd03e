/*
 * Fills a payment success notification from its data: title, text, icon and card heading go to
 * labels and a sprite. When cards are present they are bound through a swipe list content provider
 * and the panel grows to fit them. Otherwise the list is hidden, the heading is cleared and the
 * panel shrinks.
 */
using Assets.Quatatia.Payment.Notifications;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotification : BackendNotification<PaymentSuccessfulNotificationData>
    {
        SwipeListContentProvider<CardViewModel, ICard> _content;

        public UIWidget ContentWidget;
        public UISprite Image;
        public SwipeListConfig SwipeListConfig;
        public UILabel Title;
        public UILabel Text;
        public UILabel CardsTitle;
        public Transform CardListTransform;
        
        protected override void ProcessData(PaymentSuccessfulNotificationData data)
        {
            base.ProcessData(data);
            Title.text = data.Title;
            Text.text = data.Content;
            CardsTitle.text = data.CardsTitle;
            Image.spriteName = data.Icon;

            // data.Cards must be non-null here. The values 904 and 260 are the panel heights with
            // and without the card list.
            if (data.Cards.Count > 0)
            {
                CardListTransform.gameObject.SetActive(true);
                _content = new SwipeListContentProvider<CardViewModel, ICard>(SwipeListConfig);
                // The provider calls these delegates to bind a card to a slot's view model and to
                // clear it when the slot is reset.
                _content.UpdateDelegate = UpdateCardSlot;
                _content.ResetDelegate = ResetCardSlot;
                _content.UpdateData(data.Cards);
                SwipeListConfig.UpdateDataProvider(_content);
                
                ContentWidget.height = 904;
            }
            else
            {
                CardListTransform.gameObject.SetActive(false);
                CardsTitle.text = string.Empty;

                ContentWidget.height = 260;
            }
        }

        private void UpdateCardSlot(CardViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }
        private void ResetCardSlot(CardViewModel vm, int index)
        {
            vm.Card = null;
        }
    }
}
