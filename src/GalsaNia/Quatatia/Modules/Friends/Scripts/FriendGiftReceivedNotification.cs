/*
 * Shows the gifts received from friends. ProcessData sets the title, content and content-title
 * labels, then binds Gifts to a swipe list through a provider built on first use and reused
 * afterwards. UpdateSlot gives each slot its FriendGift, and ResetSlot sets Gift to null on slots
 * that have no data.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Trade;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
    using IViewModel = GalsaNia.Core.DataBinding.IViewModel;
	using GiftCardViewModel = GalsaNia.Quatatia.Modules.Friends.Scripts.GiftCardViewModel;

	internal class FriendGiftReceivedNotification : BackendNotification<FriendGiftReceivedNotificationData> 
	{
	    public UILabel ContentLabel;
		public UILabel ContentTitleLabel;
		public UILabel TitleLabel;
        public SwipeListConfig CardViewConfig;

		private SwipeListContentProvider<GiftCardViewModel, FriendGift> _cardProvider;
		private FriendGiftReceivedNotificationData _giftData;

	    protected override void ProcessData(FriendGiftReceivedNotificationData data)
	    {
            base.ProcessData(data);
		    _giftData = data;
			// Copies the caller's close callback from the data.
			_onClose = _giftData.OnClose;
            TitleLabel.text = _giftData.Title;
            ContentLabel.text = _giftData.Content;
			ContentTitleLabel.text = _giftData.ContentTitle;

			RefreshSlots();
	    }

		private void RefreshSlots()
		{
            // Created once. Later ProcessData calls reuse it and only replace the data.
            if (_cardProvider == null)
            {
                _cardProvider = new SwipeListContentProvider<GiftCardViewModel, FriendGift>(CardViewConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }

            // The new gifts are pushed first, then the provider is registered again with the
            // config.
            _cardProvider.UpdateData(_giftData.Gifts);
			CardViewConfig.UpdateDataProvider(_cardProvider);
		}

        private void UpdateSlot(GiftCardViewModel vm, FriendGift gift, int index)
        {
            vm.Gift = gift;
        }

        private void ResetSlot(GiftCardViewModel vm, int index)
        {
            vm.Gift = null;
        }
	}
}
