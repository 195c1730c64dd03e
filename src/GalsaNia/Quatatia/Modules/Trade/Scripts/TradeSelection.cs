/*
 * Lets the player pick which card part to ask for in exchange for their own part, in a paged swipe
 * list. Init builds the content provider once and fills it with every part that is in trade, and
 * the filter method narrows the list to one rarity. When the chosen rarity equals the own card's
 * rarity, pages shrink to eleven parts, and the reset delegate fills the freed slot with a
 * random-part card of that rarity. Tapping a slot or turning a page writes the choice into
 * TradeCard and marks the matching view model as selected.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeSelection : ViewModelBehavior
    {
        private const int ITEMS_PER_PAGE = 12;
        /// <summary>
        /// One less than ITEMS_PER_PAGE; while _showRandom is set, ResetCard puts the random-part
        /// card into the slot whose index equals this value.
        /// </summary>
        private const int ITEMS_PER_PAGE_RANDOM = 11;

        public TradeCardViewModel OwnCard;
        public TradeCardViewModel TradeCard;
        public UILabel RequestLabel;

        public UIToggle ToggleShowAll;

        public SwipeListConfig SwipeListConfig;
        private SwipeListContentProvider<CardPartSelectionViewModel, ICard> _pageContentProvider;
        
        private ICardPartManager _cardParts;
        /// <summary>
        /// Set by the two list methods and read by ResetCard to decide whether an empty slot gets
        /// the random-part card or is cleared.
        /// </summary>
        private bool _showRandom;
        private ILocalization _loca;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void registerServices()
        {
            base.registerServices();
            _cardParts = _serviceLocator.GetService<ICardPartManager>();
            _loca = _serviceLocator.GetService<ILocalization>();

        }

        protected override void Init()
        {
            base.Init();

            // The provider is built and subscribed only once, so repeated Init calls don't stack
            // OnPageChanged handlers.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<CardPartSelectionViewModel, ICard>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateCard,
                    ResetDelegate = ResetCard
                };
                _pageContentProvider.OnSubsetChanged += OnPageChanged;
            }

            ShowAllCardParts();
        }

        protected override void LateInit()
        {
            base.LateInit();
            ToggleShowAll.value = true;
        }

        void UpdateCard(CardPartSelectionViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }

        void ResetCard(CardPartSelectionViewModel vm, int index)
        {
            // Example: the filter rarity matches the own card, so _showRandom is true; the slot at
            // index 11 gets a VORandomCard whose id is "random_part_" plus the lower-case rarity
            // name, and every other reset slot gets null.
            if (index == ITEMS_PER_PAGE_RANDOM && _showRandom)
            {
                vm.Card = new VORandomCard("random_part_" + OwnCard.Card.rarity.ToString().ToLower(),
                    OwnCard.Card.rarity);
            }
            else
            {
                vm.Card = null;
            }
        }

        public void CardPartSelected(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            CardPartSelectionViewModel cardVm =  vm as CardPartSelectionViewModel;
            // Empty slots carry a null card and are ignored, so TradeCard keeps its previous
            // value.
            if (cardVm.Card != null)
            {
                TradeCard.Card = cardVm.Card;
                cardVm.Selected = true;
            }
        }

        IEnumerator SelectCard(ICard data)
        {
            // Waits for the end of the frame, so the current page's view models are looked up only
            // after this frame's updates.
            yield return new WaitForEndOfFrame();
            TradeCard.Card = data;
            var vms = _pageContentProvider.GetComponentsForCurrentPage();
            foreach (CardPartSelectionViewModel vm in vms)
            {
                // ICard is an interface, so == compares references; only the very same card object
                // is marked.
                if (vm.Card == data)
                {
                    vm.Selected = true;
                }
            }
        }

        public void ShowAllCardParts()
        {
            SwipeListConfig.ItemsPerPage = ITEMS_PER_PAGE;
            _showRandom = false;
            // Only parts flagged in_trade are listed, whatever their rarity.
            _pageContentProvider.UpdateData( _cardParts.AllCardParts.Where
                (each => each.in_trade));
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            RequestLabel.text = _loca.GetString("rarity_parts_all");
            
        }

    
        public void FilterByCardRarityComponent(CardRarityFilterComponent rarity)
        {

            // The random-part slot is offered only for the own card's rarity.
            if (rarity.CardRarity == OwnCard.Card.rarity)
            {
                SwipeListConfig.ItemsPerPage = ITEMS_PER_PAGE_RANDOM;
                _showRandom = true;
            }
            else
            {
                SwipeListConfig.ItemsPerPage = ITEMS_PER_PAGE;
                _showRandom = false;
            }
            
            
            
            _pageContentProvider.UpdateData(
                _cardParts.AllCardParts.Where(
                    each => each.in_trade &&
                            each.rarity == rarity.CardRarity));
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            // The rarity's integer value fills the "stage" placeholder; for example, a rarity that
            // casts to 3 gives stage "3".
            RequestLabel.text = _loca.GetString("rarity_parts",
                "stage", ((int)rarity.CardRarity).ToString());
        }


        void OnPageChanged(object sender, EventArgs e)
        {
            var current = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex);
            // An empty page selects nothing; otherwise the page's first card is selected one frame
            // later.
            if (current.Count() > 0)
            {
                StartCoroutine(SelectCard(current.First()));
            }
        }
    }
}
