/*
 * Lets the player choose a trade partner from their friends or trade with anyone. Init subscribes
 * to FriendsChangedMessage and asks the friends manager to refresh; the friends arrive through
 * that message and fill the swipe list. LateInit then resets the choice to anyone, so
 * SelectedFriend starts out null. A click selects a friend only when the slot holds a friend who
 * can trade.
 */
using System;
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Friends.Messages;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradePartnerSelectionViewModel : ViewModelBehavior
    {
        public UIToggle TradeAll;

        /// <summary>
        /// Null while the trade-with-anyone toggle is chosen; otherwise the friend picked by the
        /// last valid click.
        /// </summary>
        public IFriend SelectedFriend { get; set; }

        public SwipeListConfig SwipeListConfig;

        /// <summary>
        /// Built once in Init. Its rows are TradeFriendViewModel slots filled by UpdateFriend and
        /// cleared by ResetFriend.
        /// </summary>
        private SwipeListContentProvider<TradeFriendViewModel, IFriend> _pageContentProvider;

        private IFriendsManager _friends;

        protected override void registerServices()
        {
            base.registerServices();
            _friends = _serviceLocator.GetService<IFriendsManager>();
        }

        protected override void Init()
        {
            base.Init();

            // The friend list is filled only from this message, not from a direct read of the
            // manager.
            AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));

            // No page-change handler is attached here, so nothing is selected automatically when
            // the page turns.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<TradeFriendViewModel, IFriend>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateFriend,
                    ResetDelegate = ResetFriend
                };
            }

            // The reply comes back as FriendsChangedMessage, which OnFriendsChanged pushes into
            // the list.
            _friends.RefreshFriends();
        }

        protected override void LateInit()
        {
            base.LateInit();
            // Runs after Init so the anyone option is the starting choice.
            TradeWithAnyone();
        }

        private void UpdateFriend(TradeFriendViewModel vm, IFriend data, int index)
        {
            vm.Friend = data;
        }

        private void ResetFriend(TradeFriendViewModel vm, int index)
        {
            vm.Friend = null;
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ticks the anyone toggle and clears the chosen friend, so a null SelectedFriend and the
        /// ticked toggle go together.
        /// </summary>
        public void TradeWithAnyone()
        {
            TradeAll.value = true;
            SelectedFriend = null;
        }

        /// <summary>
        /// Reads the clicked slot's view model through its Binder.
        /// </summary>
        public void FriendSelected(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel();
            var friend = (vm as TradeFriendViewModel);
            // Empty slots and friends who cannot trade are ignored, leaving the current selection
            // unchanged.
            if (friend.Friend != null && friend.Friend.TradingPossible)
            {
                SelectedFriend = friend.Friend;
                friend.Selected = true;
            }
        }

        private void OnFriendsChanged(FriendsChangedMessage message)
        {
            // Replaces the provider's data with the friends carried by the message, then hands the
            // provider to the list config so the rows are rebuilt.
            _pageContentProvider.UpdateData(message.Friends);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }
    }
}
