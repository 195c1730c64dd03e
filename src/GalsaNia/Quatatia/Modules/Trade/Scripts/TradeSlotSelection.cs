/*
 * Shows the player's trade slots as a paged list and records which slot was chosen. Init
 * subscribes to the slot and cancel messages and asks the trade manager to refresh; the
 * slots-changed message then pushes the manager's current TradeSlots into the provider.
 * Selectability is a flag that Show sets and that is copied into each slot view model only when
 * its data is bound, so changing it later does not alter slots already on screen. A chosen slot is
 * stored in SelectedTradeSlot, and the window moves on to the part selection.
 */
using System;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeSlotSelection : ViewModelBehavior
    {
        public TradeWindow TradeWindow;
        public PagedListConfig PagedListConfig;
        private PagedListProvider<VOTradeSlot<ICard>, TradeSlotViewModel> _pageContentProvider;
        private ITradeManager<ICard> _trade;
        private bool _selectionEnabled;

        public VOTradeSlot<ICard> SelectedTradeSlot { get; set; }

        protected override void registerServices()
        {
            base.registerServices();
            _trade = _serviceLocator.GetService<ITradeManager<ICard>>();
        }

        protected override void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<TradeSlotsChangedMessage>(OnSlotsChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferCanceledMessage>(OnOfferCanceled));

            // The provider is created only once, even if Init runs again.
            if (_pageContentProvider == null)
            {
                _pageContentProvider =
                    new PagedListProvider<VOTradeSlot<ICard>, TradeSlotViewModel>(PagedListConfig)
                    {
                        UpdateDelegate = UpdateSlot,
                        ResetDelegate = ResetSlot
                    };
            }

            // The list is filled only when TradeSlotsChangedMessage arrives, not here.
            _trade.RefreshTradeSlots();
        }

        void UpdateSlot(TradeSlotViewModel vm, VOTradeSlot<ICard> data)
        {
            // Selectable is set before TradeSlot because the slot view model reads it while
            // redrawing on assignment.
            vm.Selectable = _selectionEnabled;
            vm.TradeSlot = data;
        }

        void ResetSlot(TradeSlotViewModel vm)
        {
            vm.TradeSlot = null;
        }

        public void Show(bool slotsSelectable)
        {
            _selectionEnabled = slotsSelectable;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SlotSelected(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            TradeSlotViewModel tradeSlot = vm as TradeSlotViewModel;
            // With selection disabled, taps are ignored and SelectedTradeSlot keeps its previous
            // value.
            if (_selectionEnabled)
            {
                SelectedTradeSlot = tradeSlot.TradeSlot;
                TradeWindow.ShowTradeSelection();
            }
        }

        public void CancelOffer(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            TradeSlotViewModel tradeSlot = vm as TradeSlotViewModel;
            // Only queues the cancel; the list is reloaded when TradeOfferCanceledMessage triggers
            // another refresh.
            _trade.CancelOffer(tradeSlot.TradeSlot.Offer.Id);
        }

        void OnSlotsChanged(TradeSlotsChangedMessage message)
        {
            _pageContentProvider.UpdateData(_trade.TradeSlots);
        }

        void OnOfferCanceled(TradeOfferCanceledMessage message)
        {
            _trade.RefreshTradeSlots();
        }
    }
}
