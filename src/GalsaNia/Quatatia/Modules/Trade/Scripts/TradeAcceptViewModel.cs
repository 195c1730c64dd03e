/*
 * Lets the player pick which of their own card parts to give for an offer that requests a random
 * card. SelectedOffer must be set before Init runs, because its setter copies the offered card
 * into TradeCard. Init then filters the player's parts by that card's rarity and fills the labels
 * from the offer. Choosing a part, by click or by the automatic pick of a page's first part,
 * writes it into SelectedOffer.Request, so the choice is stored on the shared offer object.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeAcceptViewModel : ViewModelBehavior
    {
        public UIToggle RarityCommon;
        public UIToggle RarityUncommon;
        public UIToggle RarityRare;
        public UIToggle RarityUnique;

        public UILabel OfferLabel;
        public UILabel RequestLabel;

        public TradeCardViewModel OwnCard;
        public TradeCardViewModel TradeCard;

        private VOTradeOffer<ICard> _selectedOffer = null;
        /// <summary>
        /// The setter dereferences the value at once, so assigning null throws. Setting it also
        /// updates the partner card preview.
        /// </summary>
        public VOTradeOffer<ICard> SelectedOffer { get { return _selectedOffer; } set { _selectedOffer = value; TradeCard.Card = _selectedOffer.Offer; } }

        public SwipeListConfig SwipeListConfig;
        private SwipeListContentProvider<CardPartDetailViewModel, ICard> _pageContentProvider;
        private ICardPartManager _cardParts;
        private ILocalization _loca;

        protected override void registerServices()
        {
            base.registerServices();
            _cardParts = _serviceLocator.GetService<ICardPartManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();
            // Guarded so a repeated Init reuses the provider and does not attach OnPageChanged
            // twice.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<CardPartDetailViewModel, ICard>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateCard,
                    ResetDelegate = ResetCard
                };

                _pageContentProvider.OnSubsetChanged += OnPageChanged;
            }

            FilterCards();

            OfferLabel.text = _loca.GetString("trade_partner_card_label", "name", SelectedOffer.Username);
            // The stage parameter is the integer value of the offered card's rarity enum, turned
            // into a string.
            RequestLabel.text = _loca.GetString("rarity_parts", "stage", ((int)SelectedOffer.Offer.rarity).ToString());
        }

        /// <summary>
        /// Runs after Init and ticks the toggle that matches the offered rarity. A rarity outside
        /// the four cases leaves every toggle unchanged.
        /// </summary>
        protected override void LateInit()
        {
            base.LateInit();
            switch (SelectedOffer.Offer.rarity)
            {
                case CardRarity.Common:
                    RarityCommon.value = true;
                    break;
                case CardRarity.Uncommon:
                    RarityUncommon.value = true;
                    break;
                case CardRarity.Rare:
                    RarityRare.value = true;
                    break;
                case CardRarity.Unique:
                    RarityUnique.value = true;
                    break;
            }
        }

        /// <summary>
        /// Lists only the player's parts flagged in_trade whose rarity equals the partner card's
        /// rarity, then hands the data to the swipe list.
        /// </summary>
        private void FilterCards()
        {
            _pageContentProvider.UpdateData(_cardParts.GetUserCardParts().Where(each => each.in_trade && each.rarity == TradeCard.Card.rarity));
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        private void UpdateCard(CardPartDetailViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }

        private void ResetCard(CardPartDetailViewModel vm, int index)
        {
            vm.Card = null;
        }

        /// <summary>
        /// Deferred to end of frame so the new page's rows are bound before being searched. The
        /// matching row is found by reference and marked selected.
        /// </summary>
        private IEnumerator SelectCard(ICard data)
        {
            yield return new WaitForEndOfFrame();

            OwnCard.Card = data;
            SelectedOffer.Request = data;

            var vms = _pageContentProvider.GetComponentsForCurrentPage();
            foreach(var vm in vms)
            {
                if (vm.Card == data)
                {
                    vm.Selected = true;
                }
            }
        }

        /// <summary>
        /// Takes the part from the clicked row's view model via its Binder, shows it as the
        /// player's card and records it as the offer's request.
        /// </summary>
        public void CardPartSelected(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel();
            var cardViewModel = (vm as CardPartDetailViewModel);
            OwnCard.Card = cardViewModel.Card;
            cardViewModel.Selected = true;
            SelectedOffer.Request = cardViewModel.Card;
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
        /// Because the first part is picked on every page change, turning a page replaces the
        /// player's earlier choice. An empty page keeps it.
        /// </summary>
        private void OnPageChanged(object sender, EventArgs e)
        {
            var cards = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex);
            if (cards.Count() > 0)
            {
                StartCoroutine(SelectCard(cards.First()));
            }
        }

    }
}
