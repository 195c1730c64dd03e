/*
 * Shows the trade manager's offers as a paged swipe list and drives the accept and decline buttons
 * for the selected offer. Init subscribes to bus messages and asks the manager to refresh offers
 * and fetch the insert price. The answers arrive later as TradeOffersChangedMessage and
 * InsertPriceReceivedMessage: the first fills the list, the second updates the fee display. An
 * offer is selected either by clicking an offer card or, after each page change, by a coroutine
 * that picks the page's first offer at end of frame. Each selection change and each price update
 * ends in CheckButtonsEnabled, which reads both SelectedOffer and InsertPrice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class OffersOverviewViewModel : ViewModelBehavior
    {
        public UIButton AcceptOfferButton;
        public ToolTip AcceptButtonToolTip;
        public UIButton DeclineOfferButton;
        public CurrencyLabel CurrencyLabel;
        public UILabel AcceptLabel;
        public LayoutGroup FeeDisplay;
        public UILabel SlotsOccupiedLabel;

        /// <summary>
        /// Offer that the accept and decline buttons act on. It stays null until a card is clicked
        /// or a page change selects the first offer on a page, and while it is null
        /// CheckButtonsEnabled turns both buttons off.
        /// </summary>
        public VOTradeOffer<ICard> SelectedOffer { get; set; }

        /// <summary>
        /// Large preview that mirrors the card of the current selection.
        /// </summary>
        public TradeCardViewModel SelectedCard;
        public TradeWindow TradeWindow;

        public SwipeListConfig SwipeListConfig;

        /// <summary>
        /// Built once in Init and reused after that. UpdateOffer and ResetOffer bind offers to
        /// TradeOfferViewModel rows page by page.
        /// </summary>
        private SwipeListContentProvider<TradeOfferViewModel, VOTradeOffer<ICard>> _pageContentProvider;
        private ITradeManager<ICard> _trade;
        private ICardPartManager _parts;
        private ILocalization _loca;
        /// <summary>
        /// Identifier and InsertPrice are set together from the last InsertPriceReceivedMessage and
        /// passed unchanged to AcceptOffer. A null InsertPrice keeps the accept button disabled.
        /// </summary>
        public string Identifier { get; set; }
        public IPrice InsertPrice { get; set; }

        protected override void registerServices()
        {
            base.registerServices();
            _trade = _serviceLocator.GetService<ITradeManager<ICard>>();
            _parts = _serviceLocator.GetService<ICardPartManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();

            // Each subscription is registered for cleanup so it ends with this view model. Every
            // handler below either reloads data or re-evaluates the buttons.
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOffersChangedMessage>(OnTradeOffersChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<InsertPriceReceivedMessage>(OnInsertPriceReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferDeclinedMessage>(OnOfferDeclined));
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferAcceptedMessage>(OnOfferAccepted));

            // A paid acceptance reloads offers and the insert price, the same as a plain
            // acceptance message.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(OnTradeSuccess));

            // The null check stops a repeated Init from creating a second provider and attaching
            // OnOfferPageChanged twice.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<TradeOfferViewModel, VOTradeOffer<ICard>>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateOffer,
                    ResetDelegate = ResetOffer
                };
                _pageContentProvider.OnSubsetChanged += OnOfferPageChanged;
            }

            // Results come back later through the subscribed messages. CheckButtonsEnabled here
            // only sets the starting state from the selection and price that exist at this moment.
            RefreshOffers();
            CheckButtonsEnabled();
        }

        void OnTradeSuccess(PaymentSuccessMessage<AcceptTradeOfferResponse> req)
        {
            RefreshOffers();
        }

        private void OnOfferAccepted(TradeOfferAcceptedMessage req)
        {
            RefreshOffers();
        }

        /// <summary>
        /// Binds an offer to a pooled row. ResetOffer clears a row whose slot has no offer.
        /// </summary>
        private void UpdateOffer(TradeOfferViewModel vm, VOTradeOffer<ICard> data, int index)
        {
            vm.Offer = data;
        }

        private void ResetOffer(TradeOfferViewModel vm, int index)
        {
            vm.Offer = null;
        }

        /// <summary>
        /// Requests both the offer list and the insert price. The message handlers, not this
        /// method, update the UI.
        /// </summary>
        public void RefreshOffers()
        {
            _trade.RefreshOffers();
            _trade.GetInsertPrice();
        }

        /// <summary>
        /// An offer that requests a random card needs the player to choose which of their own cards
        /// to give, so it opens the selection window instead. Any other offer is accepted at once
        /// with the price and identifier from the last price message.
        /// </summary>
        public void AcceptOffer()
        {
            if (SelectedOffer.Request is VORandomCard)
            {
                TradeWindow.ShowTradeAcceptSelection();
            }
            else
            {
                _trade.AcceptOffer(SelectedOffer, InsertPrice, Identifier);
            }
        }

        public void DeclineOffer()
        {
            _trade.DeclineOffer(SelectedOffer);
        }

        /// <summary>
        /// Reads the clicked card's view model through its Binder, mirrors its card in the preview,
        /// marks it selected, adopts its offer, then re-evaluates the buttons.
        /// </summary>
        public void OfferCardSelected(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel() as TradeOfferCardViewModel;
            SelectedCard.Card = vm.Card;
            vm.Selected = true;
            SelectedOffer = vm.Offer;
            CheckButtonsEnabled();
        }

        /// <summary>
        /// Accept is enabled only when an insert price is known and the player can deliver the
        /// request. For a random-card request, the player needs at least one card part whose rarity
        /// matches the offered card; otherwise the requested card's Count must be above zero.
        /// Decline is enabled only for personal offers. Example: offered rarity Rare, player owns
        /// two Rare parts, price received, so accept is enabled. The same case with no price gives
        /// a disabled button.
        /// </summary>
        private void CheckButtonsEnabled()
        {
            if (SelectedOffer != null)
            {
                if (SelectedOffer.Request is VORandomCard)
                {
                    AcceptOfferButton.isEnabled = _parts.GetUserCardParts().Where(each => each.rarity == SelectedOffer.Offer.rarity).Count() > 0 && InsertPrice != null;
                    AcceptLabel.text = _loca.GetString("trade_offers_overview_button_choose_accept_card");
                    AcceptButtonToolTip.Text = Loca.Get("tt_trade_offer_button_choose_accept_card");
                }
                else
                {
                    AcceptOfferButton.isEnabled = SelectedOffer.Request.Count > 0 && InsertPrice != null;
                    AcceptLabel.text = _loca.GetString("trade_offers_overview_button_accept");
                    AcceptButtonToolTip.Text = Loca.Get("tt_trade_offer_button_accept");
                }
                
                DeclineOfferButton.isEnabled = SelectedOffer.IsPersonalOffer;
            }
            else
            {
                // With no selection both buttons are off and the tooltip is cleared, while
                // AcceptLabel keeps its previous text.
                AcceptOfferButton.isEnabled = false;
                DeclineOfferButton.isEnabled = false;
                AcceptButtonToolTip.Text = string.Empty;
            }
        }

        /// <summary>
        /// Waits until end of frame so the new page's rows are already bound to their offers. It
        /// then selects the given offer and ticks the offered card of the row whose offer is the
        /// same object.
        /// </summary>
        private IEnumerator SelectOfferCard(VOTradeOffer<ICard> data)
        {
            yield return new WaitForEndOfFrame();

            SelectedCard.Card = data.Offer;
            SelectedOffer = data;

            var vms = _pageContentProvider.GetComponentsForCurrentPage();
            foreach(var vm in vms)
            {
                if (vm.Offer == data)
                {
                    vm.OfferedCard.Selected = true;
                }
            }
            CheckButtonsEnabled();
        }

        /// <summary>
        /// Auto-selects the first offer on the page just shown. An empty page leaves the previous
        /// selection in place.
        /// </summary>
        private void OnOfferPageChanged(object sender, EventArgs e)
        {
            var offers = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex);
            if (offers.Count() > 0)
            {
                StartCoroutine( SelectOfferCard( offers.First() ) );
            }
        }

        /// <summary>
        /// Pushes the manager's current offers into the provider, then hands the provider to the
        /// list config so the visible rows are rebuilt.
        /// </summary>
        private void OnTradeOffersChanged(TradeOffersChangedMessage message)
        {
            _pageContentProvider.UpdateData(_trade.Offers);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        /// <summary>
        /// Identifier and price are stored before the displays are toggled, so CheckButtonsEnabled
        /// at the end sees the new price. A null price hides the fee display and shows the
        /// slots-occupied label instead.
        /// </summary>
        private void OnInsertPriceReceived(InsertPriceReceivedMessage message)
        {
            Identifier = message.Identifier;
            InsertPrice = message.Price;
            if (InsertPrice == null)
            {
                FeeDisplay.gameObject.SetActive(false);
                SlotsOccupiedLabel.gameObject.SetActive(true);
            }
            else
            {
                FeeDisplay.gameObject.SetActive(true);
                SlotsOccupiedLabel.gameObject.SetActive(false);
                CurrencyLabel.Price = InsertPrice;
            }

            CheckButtonsEnabled();
        }

        /// <summary>
        /// Only the offers are reloaded here. Unlike RefreshOffers, this does not request the
        /// insert price again.
        /// </summary>
        private void OnOfferDeclined(TradeOfferDeclinedMessage message)
        {
            _trade.RefreshOffers();
        }

    }
}
