/*
 * Drives a shop window that shows cards in a paged swipe list and lets the user select one, then
 * buy, unlock, sell or place it. Tab filters, text search and the owned-cards library all rebuild
 * the page data through ShowFilteredCards, which filters either the cached shop cards or the
 * user's cards, depending on _libraryActive. Button states are recomputed by UpdateButtonsEnabled
 * from the selected card's view model. Buy and unlock requests go to the payment manager, and the
 * payment and card-change messages arriving on the bus re-enable buying and refresh the cached
 * cards. Init calls the card manager, so it depends on registerServices having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.ViewModels;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Cards.ViewModels;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;

public class ShopWindow : BaseWindow<ShopWindowAction>, IFilteredCardList
{
    #region Public fields

    public UIButton ButtonBuy;

    public UIButton ButtonPlace;

    public UIButton ButtonSell;

    public UIButton ButtonStorage;

    public UIButton ButtonUnlock;

    /// <summary>
    /// Played by PlayCardBoughtAnimation whenever a card's owned count goes up.
    /// </summary>
    public UIPlayAnimation CardBoughtAnimation;

    /// <summary>
    /// Carries the CardViewModel that holds the currently selected card, which every button handler
    /// reads.
    /// </summary>
    public GameObject CardSelection;

    /// <summary>
    /// ShowFilteredCards shows this pager or TextPager depending on its textPager flag, and assigns
    /// the visible one to SwipeListConfig.
    /// </summary>
    public SwipeListPager DotPager;

    public SwipeListPager TextPager;

    public CardFilterList LibraryFilters;

    public ParticleSystem ParticleSystem;

    /// <summary>
    /// Preselect searches the children of this widget, including inactive ones, for the tab that
    /// matches a filter.
    /// </summary>
    public UIWidget PreselectableTabs;

    /// <summary>
    /// Shows how many of the listed cards are collected, as a fraction and as a "have/total" label.
    /// </summary>
    public ProgressBarWithText ProgressBar;

    public UIInput SearchField;

    public SwipeListConfig SwipeListConfig;

    /// <summary>
    /// If left unassigned, it is fetched lazily from ButtonUnlock the first time a locked card is
    /// shown.
    /// </summary>
    public ToolTip UnlockToolTip;

    /// <summary>
    /// Spinner that the TmpDisableBuy setter shows while a buy request is pending.
    /// </summary>
    public UISprite WaitingForResponse;

    #endregion

    #region Private fields

    private IBalanceProvider _balanceProvider;

    // services
    private ICardManager _cardManager;

    private CardPaymentService _cardPaymentService;

    /// <summary>
    /// Shop cards ordered by minimum level; ShowSearchResults temporarily replaces this with a
    /// narrowed query and then rebuilds it through RefreshCards.
    /// </summary>
    private IEnumerable<ICard> _cards;

    /// <summary>
    /// Filter applied by ShowFilteredCards; it is replaced whenever the tab, the search or the
    /// library view changes.
    /// </summary>
    private ICardFilter _currentFilter;

    private IFactoryManager _factoryManager;

    /// <summary>
    /// Disposed and cleared in OnDestroy; Init subscribes only while it is null.
    /// </summary>
    private MessageSubscriptionToken _failToken;

    private IInputManager _inputManager;

    private IUserLevelProvider _levelProvider;

    /// <summary>
    /// When true, ShowFilteredCards filters _userCards instead of _cards, and card-change messages
    /// can trigger a rebuild.
    /// </summary>
    private bool _libraryActive;

    /// <summary>
    /// Cached on first use by UpdateCardStates and never refreshed afterwards.
    /// </summary>
    private UITable[] _listRoots;
    private ILocalization _loca;

    private SwipeListContentProvider<ShopCardViewModel, ShopCard> _pageContentProvider;

    private IPaymentManager _paymentManager;

    /// <summary>
    /// The Card on this view model becomes an empty VOCard when a filter yields no cards, so Card
    /// is not null after such a rebuild.
    /// </summary>
    private CardViewModel _selectedCard;
    private ISettingsManager _settings;

    /// <summary>
    /// The list last built by ShowFilteredCards; it is also the basis for the collection progress.
    /// </summary>
    private List<ShopCard> _shopCards;

    private MessageSubscriptionToken _successToken;

    /// <summary>
    /// True from the moment a buy request is sent until its success or failure message arrives;
    /// UpdateButtonsEnabled leaves ButtonBuy alone while it is set.
    /// </summary>
    private bool _tmpDisableBuy;

    private TutorialProvider _tutorial;

    /// <summary>
    /// Owned cards with a non-zero count, most recently acted on first.
    /// </summary>
    private IEnumerable<ICard> _userCards;

    /// <summary>
    /// The setter also toggles the waiting spinner, so the flag and its visual indicator stay in
    /// step.
    /// </summary>
    private bool TmpDisableBuy
    {
        get
        {
            return _tmpDisableBuy;
        }
        set
        {
            _tmpDisableBuy = value;
            if (WaitingForResponse != null)
            {
                WaitingForResponse.gameObject.SetActive(value);
            }
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Match predicate handed to JumpToItem in Preselect; it finds the card whose Id equals the
    /// card id requested by the window action.
    /// </summary>
    public bool FindData(ShopCard data)
    {
        return data.Card.Id == _windowAction.CardId;
    }

    /// <summary>
    /// OK callback of the premium amount popup. The cast assumes the popup was opened with
    /// BuyCardNotification, as OnBuyClicked does. Buying is blocked until OnPaymentSuccess or
    /// OnPaymentFailed clears the flag.
    /// </summary>
    public void OnAmountSelected(INotification notification)
    {
        var buyCardNotification = (BuyCardNotification) notification;

        int amount = buyCardNotification.Amount;
        var request = new BuyCardRequest(_selectedCard.Card, amount, _cardPaymentService);

        SetButtonEnabled(ButtonBuy, false);
        TmpDisableBuy = true;
        _paymentManager.ExecuteRequest(request);
    }

    /// <summary>
    /// Sets the default filter to Animal cards with category 1. The provider is created only once,
    /// so OnSubsetChanged is never hooked twice.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        _libraryActive = false;
        _selectedCard = CardSelection.GetComponent<CardViewModel>();
        _currentFilter = new CardFilter(CardType.Animal, 1);
        if (_pageContentProvider == null)
        {
            _pageContentProvider = new SwipeListContentProvider<ShopCardViewModel, ShopCard>(SwipeListConfig)
            {
                UpdateDelegate = UpdateCard,
                ResetDelegate = ResetCard
            };

            _pageContentProvider.OnSubsetChanged += PageChanged;
        }
    }

    /// <summary>
    /// Unlocked premium-priced cards open a popup in which the amount is chosen, and
    /// OnAmountSelected sends that request. Every other card sends a request for exactly one card
    /// at once. The stack size is wrapped in parentheses for the text, for example "(5)".
    /// </summary>
    public void OnBuyClicked(GameObject go)
    {
        if (_selectedCard.Card != null)
        {
            // check if premium or not
            if (!_selectedCard.Locked && _selectedCard.Card.Price.Currency == Currency.Premium)
            {
                _bus.Publish(new ShowPopupMessage(this,
                    new NotificationConfig(typeof (BuyCardNotification),
                        new[]
                        {
                            new NotificationButton(Loca.Get("alert_button_ok"), OnAmountSelected),
                            new NotificationButton(Loca.Get("alert_button_cancel"), null)
                        }, new BuyCardNotificationData
                        {
                            Title =
                                Loca.Get("popup_buy_card_title",
                                    new[]
                                    {
                                        "item", _selectedCard.Card.Translation, "stacksize",
                                        "(" + _selectedCard.Card.stack_size + ")"
                                    }),
                            Content =
                                Loca.Get("popup_buy_card_premium_text",
                                    new[]
                                    {
                                        "item", _selectedCard.Card.Translation, "stacksize",
                                        "(" + _selectedCard.Card.stack_size + ")"
                                    }),
                            Card = _selectedCard.Card,
                            UserMoney = _balanceProvider.Balance,
                        })));
            }
            else
            {
                var request = new BuyCardRequest(_selectedCard.Card, 1, _cardPaymentService);
                TmpDisableBuy = true;
                SetButtonEnabled(ButtonBuy, false);
                _paymentManager.ExecuteRequest(request);
            }
        }
    }

    public void OnCardBoughtAnimationDone()
    {
        ParticleSystem.Play();
    }

    /// <summary>
    /// Reads the view model through the clicked object's Binder; clicks on anything that is not a
    /// CardViewModel are ignored. Only the models on the current page are deselected, because they
    /// are the only ones fetched here.
    /// </summary>
    public void OnCardSelected(GameObject go)
    {
        IViewModel vm = go.GetComponent<Binder>().GetViewModel();

        var cardVM = vm as CardViewModel;
        if (cardVM == null)
        {
            return;
        }
        this._selectedCard.Card = cardVM.Card;
        cardVM.Selected = true;
        if (_pageContentProvider != null)
        {
            // deselect all other models
            foreach (ShopCardViewModel model in _pageContentProvider.GetComponentsForCurrentPage())
            {
                if (model != cardVM)
                {
                    model.Selected = false;
                }
            }
        }


        UpdateButtonsEnabled();
    }

    /// <summary>
    /// Shows an insufficient-funds popup only when the balance cannot cover the card's price in its
    /// own currency; otherwise the click does nothing.
    /// </summary>
    public void OnDisabledBuyClicked()
    {
        if (!_balanceProvider.Balance.IsSufficient(_selectedCard.Card.Price.Currency, _selectedCard.Card.Price.Price))
        {
             _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof (StandardNotification),
                    new[] {new NotificationButton(Loca.Get("alert_button_ok"), null)},
                    new StandardNotificationData
                    {
                        Title = Loca.Get("popup_insufficient_funds_title"),
                        Content = Loca.Get("popup_insufficient_funds_content"),
                        Icon = "error"
                    })));
        }
    }

    /// <summary>
    /// The two checks are independent. A card that may be unlocked but is unaffordable gets the
    /// funds popup, and a card that may not be unlocked gets the level-difference popup.
    /// </summary>
    public void OnDisabledUnlockClicked()
    {
        if (_selectedCard.MayUnlock && 
            !_balanceProvider.Balance.IsSufficient(Currency.Premium, _cardManager.CalcUnlockPriceForCard(_selectedCard.Card).Price))
        {
             _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof (StandardNotification),
                    new[] {new NotificationButton(Loca.Get("alert_button_ok"), null)},
                    new StandardNotificationData
                    {
                        Title = Loca.Get("popup_insufficient_funds_title"),
                        Content = Loca.Get("popup_insufficient_funds_content"),
                        Icon = "error"
                    })));
        }

        if (!_selectedCard.MayUnlock)
        {
            // The localized text is split at the "$extend:" marker, which is rewritten to '#': the
            // part before it becomes the title and the part after it the content. Without a
            // marker, both title and content use the whole text.
            String info = Loca.Get("tt_shop_card_selection_unlock_card_disabled", "level", Const.Get("unlock_shop_card_max_level_difference") + "").Replace("$extend:", "#");
            String[] text = info.Split('#');
            _bus.Publish(new ShowPopupMessage(this,
                    new NotificationConfig(typeof(StandardNotification),
                        new[] { new NotificationButton(Loca.Get("alert_button_ok"), null) },
                        new StandardNotificationData
                        {
                            Title = text[0],
                            Content = (text.Length > 1) ? text[1] : text[0],
                            Icon = "error"
                        })));
        }

        
    }

    /// <summary>
    /// Null filters are ignored, and a filter equal to the current one skips the rebuild.
    /// </summary>
    public void OnFilterCards(ICardFilter filter)
    {
        if (filter != null)
        {
            if (_currentFilter == null || !_currentFilter.Equals(filter))
            {
                _currentFilter = filter;
                ShowFilteredCards();
            }
        }
    }

    /// <summary>
    /// Leaves library mode and rebuilds with the default arguments, which means the dot pager and
    /// shop-only cards.
    /// </summary>
    public void OnFilterCardsByConfigurationComponent(CardConfigurationComponent configCom)
    {
        _libraryActive = false;
        if (configCom != null)
        {
            ICardFilter filter = configCom.Filter;
            if (filter != null && !_currentFilter.Equals(filter))
            {
                _currentFilter = filter;
                ShowFilteredCards();
            }
        }
    }

    /// <summary>
    /// Keeps the current library flag and rebuilds with the text pager, including cards that are
    /// not in the shop.
    /// </summary>
    public void OnFilterCardsByConfigurationComponentLibrary(CardConfigurationComponent configCom)
    {
        if (configCom != null)
        {
            ICardFilter filter = configCom.Filter;
            if (filter != null)
            {
                if (_currentFilter == null || !_currentFilter.Equals(filter))
                {
                    _currentFilter = filter;
                    ShowFilteredCards(0, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Closes the window before acting. Special cards are used directly; all other cards start a
    /// drag placement mode chosen by DragOutInputMode.
    /// </summary>
    public void OnPlaceClicked(GameObject go)
    {
        if (_selectedCard.Card != null)
        {
            OnCloseClicked();
            if (_selectedCard.Card.HasCardInfo<SpecialCard>())
            {
                _selectedCard.Card.GetCardInfo<SpecialCard>().UseSpecialCard();
            }
            else
            {
                _inputManager.StartInputMode(DragOutInputMode(_selectedCard.Card));
            }
        }
    }

    public void OnSearchSubmit(GameObject go)
    {
        SearchField.Submit();
    }

    public void OnSellClicked(GameObject go)
    {
        if (_selectedCard.Card != null)
        {
            _cardManager.SellCard(_selectedCard.Card);
        }
    }

    /// <summary>
    /// Requires a selected card that may be unlocked. The price comes from the card manager, the
    /// same value the unlock tooltip shows.
    /// </summary>
    public void OnUnlockClicked(GameObject go)
    {
        if (_selectedCard.Card != null && _selectedCard.MayUnlock)
        {
            var request = new UnlockCardRequest(_selectedCard.Card, _cardManager.CalcUnlockPriceForCard(_selectedCard.Card), _cardPaymentService);
            _paymentManager.ExecuteRequest(request);
        }
    }

    /// <summary>
    /// Builds a one-off result list from _cards: a case-insensitive substring match on the
    /// translated name, excluding Part cards, and keeping only cards that are in the shop or owned.
    /// For example, "lion" matches "Sea Lion".
    /// </summary>
    public void ShowSearchResults(GameObject sender)
    {
        string searchString = sender.GetComponent<UIInput>().value;
        ICardFilter prevFilter = _currentFilter;
        bool prevLibraryActive = _libraryActive;
        _libraryActive = false;
        _currentFilter = new CardFilter(CardType.Unknown);
        // _cards is a lazy query here, and ShowFilteredCards enumerates it immediately.
        // RefreshCards must run only after that, because it replaces the narrowed query with the
        // full list.
        _cards = _cards.Where(card => card.Translation.ToLower().Contains(searchString.ToLower())).Where(card => card.type != CardType.Part).Where(card => card.in_shop || card.Count > 0);
        ShowFilteredCards(0, true, true);

        // Restores the filter and library mode, so later tab changes compare against the state
        // from before the search.
        _currentFilter = prevFilter;
        _libraryActive = prevLibraryActive;

        RefreshCards();

        SearchField.label.text = Loca.Get("shop_search_input_default");
        SearchField.RemoveFocus();
    }

    /// <summary>
    /// Switches to the owned cards without restricting the card type, shows the text pager, and
    /// highlights the matching library filter button.
    /// </summary>
    public void ShowUserLibraryCards()
    {
        _libraryActive = true;
        _currentFilter = new CardFilter(CardType.Unknown);
        ShowFilteredCards(0, false, true);
        LibraryFilters.ActivateFilterButton(_currentFilter);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The payment tokens are created only while null, so a second Init does not subscribe twice.
    /// The card-change subscription is handed to the base class for cleanup. The cached card lists
    /// are filled here, before LateInit shows them.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        if (_successToken == null)
        {
            _successToken =
                _bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnPaymentSuccess);
        }

        if (_failToken == null)
        {
            _failToken =
                _bus.Subscribe<PaymentFailMessage<BuyCardResponse>>(OnPaymentFailed);
        }

        AddSubscribtionForCleanup(_bus.Subscribe<UserCardChangedMessage>(OnCardChanged));

        RefreshCards();
        RefreshUserCards();
    }

    /// <summary>
    /// Three cases. A requested filter is preselected, together with an optional card id. A library
    /// request opens the owned cards and switches the storage toggle on. Anything else preselects
    /// Animal cards with category 1.
    /// </summary>
    protected override void LateInit()
    {
        base.LateInit();
        if (_windowAction != null && _windowAction.Filter != null)
        {
            _libraryActive = false;
            StartCoroutine(Preselect(_windowAction.Filter, _windowAction.CardId));
        }
        else if(_windowAction != null && _windowAction.IsOpenLibrary)
        {
            ShowUserLibraryCards();
            ButtonStorage.GetComponent<UIToggle>().value = true;
        }
        else
        {
            _libraryActive = false;
            StartCoroutine(Preselect(new CardFilter(CardType.Animal, 1))); 
        }

        _tutorial = GetComponent<TutorialProvider>();
    }

    protected override void registerServices()
    {
        base.registerServices();
        _cardManager = _serviceLocator.GetService<ICardManager>();
        _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        _cardPaymentService = _serviceLocator.GetService<CardPaymentService>();
        _inputManager = _serviceLocator.GetService<IInputManager>();
        _factoryManager = _serviceLocator.GetService<IFactoryManager>();
        _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
        _balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
        _loca = _serviceLocator.GetService<ILocalization>();
        _settings = _serviceLocator.GetService<ISettingsManager>();
    }

    /// <summary>
    /// Cards whose name starts with "ground_path" use path placement. Names starting with "enc" and
    /// ending with "attachment" use enclosure-extension placement. All others use the general card
    /// placement mode.
    /// </summary>
    private InputMode DragOutInputMode(ICard card)
    {
        return card.name.StartsWith("ground_path")
            ? (InputMode) new PathPlacementInputMode(card)
            : (card.name.StartsWith("enc") && card.name.EndsWith("attachment") 
                    ? new EnclosureExtensionPlacementInputMode(card, true)
                    : new CardPlacementInputmode(card, _factoryManager, false, false, true));
    }

    /// <summary>
    /// Remembers the current page so that a library rebuild can return to it.
    /// </summary>
    private void OnCardChanged(UserCardChangedMessage message)
    {
        int currentPage = _pageContentProvider.CurrentPageIndex;

        List<ShopCardViewModel> cardVms = _pageContentProvider.GetComponents();
        foreach (ShopCardViewModel cardVm in cardVms)
        {
            if (cardVm != null && cardVm.Card != null && cardVm.Card.Id == message.ChangedCard.Id)
            {
                cardVm.Card = message.ChangedCard;
            }
        }

        // Copies the count and manual-unlock flag onto the cached card with the same Id, so later
        // filtering sees the new state.
        foreach (ICard card in _cards)
        {
            if (card.Id == message.ChangedCard.Id) 
            {
                card.Count = message.ChangedCard.Count;
                card.ManuallyUnlocked = message.ChangedCard.ManuallyUnlocked;
                break;
            }
        }

        // The message reports the difference between the counts; for example, an old count of 2
        // and a new count of 5 gives an amount of 3.
        if (message.OldCount < message.NewCount)
        {
            PlayCardBoughtAnimation(_loca.GetString("card_bought_message", "amount", (message.NewCount - message.OldCount).ToString(), "card", message.ChangedCard.Translation));
        }

        if (_selectedCard.Card.Id == message.ChangedCard.Id)
        {
            _selectedCard.Card = message.ChangedCard;
        }

        // In the library, a card whose count falls to 0 has to disappear, so the owned cards are
        // reloaded and the list is rebuilt on the same page.
        if (_libraryActive && message.ChangedCard.Count == 0)
        {
            RefreshUserCards();
            ShowFilteredCards(currentPage, false, true);
        }

        RefreshCollectionProgress();
        UpdateButtonsEnabled();
    }

    /// <summary>
    /// Releases the two payment subscriptions that Init created.
    /// </summary>
    private void OnDestroy()
    {
        _successToken.Dispose();
        _failToken.Dispose();
        _successToken = null;
        _failToken = null;
    }

    /// <summary>
    /// Clears the pending flag so UpdateButtonsEnabled can re-enable ButtonBuy.
    /// </summary>
    private void OnPaymentFailed(PaymentFailMessage<BuyCardResponse> msg)
    {
        TmpDisableBuy = false;
        UpdateButtonsEnabled();
    }

    /// <summary>
    /// Handled the same way as a failure: the pending flag is cleared and the buttons are
    /// recomputed.
    /// </summary>
    private void OnPaymentSuccess(PaymentSuccessMessage<BuyCardResponse> msg)
    {
        TmpDisableBuy = false;
        UpdateButtonsEnabled();
    }

    /// <summary>
    /// Marks which view models are on the visible page, then auto-selects the first card of the new
    /// page, if there is one.
    /// </summary>
    private void PageChanged(object sender, EventArgs e)
    {
        UpdateCardStates();
        var firstCard = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex).FirstOrDefault();
        if (firstCard != null && firstCard.Card != null)
        {
            StartCoroutine(SelectCard(firstCard));
        }
    }

    /// <summary>
    /// Publishes the scrolling text at a fixed UI position before playing the animation.
    /// </summary>
    private void PlayCardBoughtAnimation(string textMessage)
    {
        _bus.Publish(new ShowScrollingUITextMessage(this, textMessage, new Vector3(700, -580)));
        CardBoughtAnimation.Play(true, false);
    }

    /// <summary>
    /// Chooses the tab whose filter type equals the requested type, or whose CardTypes overlap it
    /// as flags. An Unknown category accepts the first such tab; any other category must overlap
    /// the tab's category flags.
    /// </summary>
    private IEnumerator Preselect(CardFilter cardFilter, int cardId = 0) 
    {
        // This assigns the caller's filter object itself, so the category copied from the matched
        // tab also changes that object.
        _currentFilter = cardFilter;

        CardConfigurationComponent[] components = PreselectableTabs.gameObject.GetComponentsInChildren<CardConfigurationComponent>(true);
        CardConfigurationComponent foundComponent = null;
        foreach (CardConfigurationComponent comp in components)
        {
            bool cardTypeMatches = comp.Filter.CardType == cardFilter.CardType;

            foreach (CardType type in comp.CardTypes)
            {
                if ((type & cardFilter.CardType) > 0)
                {
                    cardTypeMatches = true;
                    break;
                }
            }

            if (cardTypeMatches)
            {
                if (cardFilter.CardCategory == CardCategory.Unknown || (comp.Filter.CardCategory & cardFilter.CardCategory) > 0)
                {
                    foundComponent = comp;
                    _currentFilter.CardCategory = comp.Filter.CardCategory;
                    break;
                }
            }
        }

        
        if (foundComponent != null)
        {
            CategoryProvider category = foundComponent.gameObject.transform.parent.gameObject.GetComponent<CategoryProvider>();

            if (category != null)
            {
                category.MainTab.value = true;
            }

            // The main tab is switched first, and the sub-tab toggle waits a frame so the category
            // panel can open.
            yield return null; // wait a frame to let popups open properly

            UIToggle toggle = foundComponent.gameObject.GetComponent<UIToggle>();
            if (toggle != null)
            {
                toggle.value = true;
            }
        }
        yield return new WaitForEndOfFrame();

        ShowFilteredCards();
        // A requested card id makes the list jump to that card's page, and the card is selected
        // one frame after the jump.
        if (cardId > 0)
        {
            ShopCard data = _pageContentProvider.JumpToItem(new SwipeListContentProvider<ShopCardViewModel, ShopCard>.FindData(FindData));
            if (data != null)
            {
                yield return new WaitForEndOfFrame();
                StartCoroutine(SelectCard(data));
            }
        }
    }

    /// <summary>
    /// The result is a lazy ordered query over the card manager's shop cards.
    /// </summary>
    private void RefreshCards()
    {
        _cards = _cardManager.GetShopCards().OrderBy(card => card.Price.MinLevel);
    }

    /// <summary>
    /// The count is kept as a float so the division is fractional; for example, 3 collected out of
    /// 12 gives 0.25 and the label "3/12". An empty list gives 0.
    /// </summary>
    private void RefreshCollectionProgress()
    {
        float have = 0;
        foreach (ShopCard card in _shopCards)
        {
            if (card.IsCollected) have++;
        }

        ProgressBar.Progress = _shopCards.Count > 0 ? have/_shopCards.Count : 0f;
        ProgressBar.ProgressLabel = have + "/" + _shopCards.Count;
    }

    private void RefreshUserCards()
    {
        _userCards = _cardManager.GetUserCards().Where(card => card.Count != 0).OrderByDescending(card => card.LastAction);
    }

    /// <summary>
    /// Clears a view model that the swipe list recycles, so it keeps no stale card or selection.
    /// </summary>
    private void ResetCard(ShopCardViewModel vm, int index)
    {
        vm.ShopCard = null;
        vm.Selected = false;
    }

    /// <summary>
    /// Waits until the end of the frame so the page's view models exist, then marks those whose
    /// ShopCard refers to the same card object as selected.
    /// </summary>
    private IEnumerator SelectCard(ShopCard data)
    {
        yield return new WaitForEndOfFrame();
        
        _selectedCard.Card = data.Card;
        UpdateButtonsEnabled();

        // deselect all other models
        IEnumerable<ShopCardViewModel> vms = _pageContentProvider.GetComponentsForCurrentPage();
        if (vms != null)
        {
            foreach (ShopCardViewModel vm in vms)
            {
                if (vm.ShopCard != null && vm.ShopCard.Card == _selectedCard.Card)
                {
                    vm.Selected = true;
                }
            }
        }

    }

    /// <summary>
    /// Does nothing for a missing button. During an active tutorial, a button the tutorial does not
    /// allow stays disabled; the tutorial can block a button but never force one on.
    /// </summary>
    private void SetButtonEnabled(UIButton b, bool enabled)
    {
        if (!b) return;
        if (_tutorial.IsActive)
        {
            if (_tutorial.ShouldButtonBeEnabled(b))
            {
                b.isEnabled = enabled;
            }
            else
            {
                b.isEnabled = false;
            }
        }
        else
        {
            b.isEnabled = enabled;
        }
    }

    /// <summary>
    /// Instead of disabling objects, each view model is flagged with whether its table is the page
    /// currently visible.
    /// </summary>
    private void SetViewModelActiveStates(UITable listRoot)
    {
        CardViewModel[] vms = listRoot.GetComponentsInChildren<CardViewModel>();

        // cannot disable because of perfomance issues
        bool isCurrentlyVisible = SwipeListConfig.GetCurrentVisiblePage() == listRoot.gameObject;
        foreach (CardViewModel vm in vms)
        {
            vm.IsActiveInSwipeList = isCurrentlyVisible;
        }
    }

    /// <summary>
    /// shopCardsOnly drops cards that are not in the shop; textPager chooses between the text and
    /// dot pagers; a presetPage above 0 jumps to that page after the data is loaded.
    /// </summary>
    private void ShowFilteredCards(int presetPage = 0, bool shopCardsOnly = true, bool textPager = false)
    {
        IEnumerable<ICard> cards;
        if (!_libraryActive)
        {
            cards = _currentFilter.Filter(_cards);
        }
        else
        {
            cards = _currentFilter.Filter(_userCards);
        }

        _shopCards = new List<ShopCard>();
        foreach (ICard card in cards)
        {
            // With shopCardsOnly false, every filtered card is kept.
            if (!shopCardsOnly || (shopCardsOnly && card.in_shop))
            {
                _shopCards.Add(new ShopCard(card));
            }
        }

        TextPager.gameObject.SetActive(textPager);
        DotPager.gameObject.SetActive(!textPager);
        SwipeListConfig.Pager = (textPager) ? TextPager : DotPager;
        _pageContentProvider.UpdateData(_shopCards);
        SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        if (presetPage > 0)
        {
            _pageContentProvider.JumpToPage(presetPage);
        }
        RefreshCollectionProgress();
        UpdateCardStates();

        // With no cards, a blank placeholder card is selected and the buttons are switched off
        // directly, bypassing the tutorial check in SetButtonEnabled.
        if (_shopCards.Count == 0)
        {
            _selectedCard.Card = new VOCard();
            ButtonUnlock.gameObject.SetActive(false);
            ButtonBuy.isEnabled = false;
            ButtonPlace.isEnabled = false;
            ButtonSell.isEnabled = false;
        }
    }

    /// <summary>
    /// Placing needs an owned card of one of the placeable types, and selling needs any owned
    /// count.
    /// </summary>
    private void UpdateButtonsEnabled()
    {
        bool place = _selectedCard.Card.Count > 0 &&
                     (_selectedCard.Card.type == CardType.Animal || _selectedCard.Card.type == CardType.Enclosure ||
                      _selectedCard.Card.type == CardType.Decoration || _selectedCard.Card.type == CardType.Building ||
                      _selectedCard.Card.type == CardType.Baby || _selectedCard.Card.type == CardType.Enclosure_Attachment ||
                      _selectedCard.Card.type == CardType.Enclosure_Object);

        SetButtonEnabled(ButtonPlace, place);
        SetButtonEnabled(ButtonSell, (_selectedCard.Card.Count > 0));
            
        // Locked cards swap ButtonBuy for ButtonUnlock, and the unlock tooltip explains either the
        // price or the level limit.
        if (_selectedCard.Locked)
        {
            ButtonUnlock.gameObject.SetActive(true);
            ButtonBuy.gameObject.SetActive(false);
            SetButtonEnabled(ButtonUnlock, _selectedCard.MayUnlock);

            if (UnlockToolTip == null)
            {
                UnlockToolTip = ButtonUnlock.GetComponent<ToolTip>();
            }

            if (UnlockToolTip != null)
            {
                if (_selectedCard.MayUnlock)
                {
                    UnlockToolTip.Text = Loca.Get("tt_card_unlock", "unlock_price",
                        _cardManager.CalcUnlockPriceForCard(_selectedCard.Card).Price + "",
                        "level", Const.Get("unlock_shop_card_max_level_difference") + "");
                }
                else
                {
                    UnlockToolTip.Text = Loca.Get("tt_shop_card_selection_unlock_card_disabled", "level", Const.Get("unlock_shop_card_max_level_difference") + ""); 
                }
            }
        }
        else
        {
            ButtonUnlock.gameObject.SetActive(false);
            ButtonBuy.gameObject.SetActive(true);
        }

        // Buy rules: while a request is pending, the button is left as it is. A non-unique card
        // can always be bought. A unique card that is not owned can be bought unless its view
        // model on the current page reports it as being in the park. A unique card that is already
        // owned cannot be bought.
        if (TmpDisableBuy)
        {
            // disabled
        }
        else if (!_selectedCard.Card.unique)
        {
            SetButtonEnabled(ButtonBuy, true);
        }
        else if (_selectedCard.Card.unique && _selectedCard.Card.Count == 0)
        {
            // we need to find the viewmodel
            ShopCardViewModel cardViewModel = null;
            IEnumerable<ShopCardViewModel> cardVMs = _pageContentProvider.GetComponentsForCurrentPage();
            foreach (ShopCardViewModel cardVM in cardVMs)
            {
                if (cardVM != null && cardVM.ShopCard != null && cardVM.ShopCard.Card == _selectedCard.Card)
                {
                    cardViewModel = cardVM;
                    break;
                }
            }

            // If no view model on the current page holds the card, the in-park check cannot be
            // made and buying stays enabled.
            if (cardViewModel != null)
            {
                SetButtonEnabled(ButtonBuy, !cardViewModel.ShopCard.InPark);
            }
            else
            {
                SetButtonEnabled(ButtonBuy, true);
            }
        }
        else
        {
            SetButtonEnabled(ButtonBuy, false);
        }
    }

    /// <summary>
    /// Fills a recycled view model, and re-marks it as selected when it shows the same card object
    /// as the selection.
    /// </summary>
    private void UpdateCard(ShopCardViewModel vm, ShopCard data, int index)
    {
        vm.ShopCard = data;
        vm.Selected = (_selectedCard != null && vm.Card == _selectedCard.Card);
    }

    /// <summary>
    /// Refreshes the active flags on every list table, using the tables cached on first use.
    /// </summary>
    private void UpdateCardStates()
    {
        if (_listRoots == null)
        {
            _listRoots = SwipeListConfig.GetComponentsInChildren<UITable>();
        }

        foreach (UITable listRoot in _listRoots)
        {
            SetViewModelActiveStates(listRoot);
        }
    }

    #endregion
}
