using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Application;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Npcs;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.Input.Scripts;
using UnityEngine;

/// <summary>
/// The card bar that contains cards and handles card placement.
/// </summary>
public class CardBar : ViewModelBehavior
{
	#region Fields

	/// <summary>
	/// Determines whether all cards should be shown.
	/// </summary>
	public static bool ShowAllCards;

	/// <summary>
	/// The card scroll view config that contains a swipe list with all the cards.
	/// </summary>
	public SwipeListConfig CardScrollViewConfig;

	/// <summary>
	/// The context menu with card actions.
	/// </summary>
	public ContextMenuBase ContextMenuBase;
	/// <summary>
	/// Icon for displaying the current filter config in the card bar.
	/// </summary>
	public UISprite CurrentFilterIcon;

	/// <summary>
	/// The list with filters for the cards.
	/// </summary>
	public CardFilterList FilterList;

	/// <summary>
	/// The object containing the next and prev buttons.
	/// </summary>
	public SwipeListPager Pager;

	/// <summary>
	/// Input component for placing cards.
	/// </summary>
	public ParkInputComponent ParkInput;

	/// <summary>
	/// The placement buttons.
	/// </summary>
	public PlacementButtonProvider PlacementButtons;

	/// <summary>
	/// Tutorial from Tutorials.json
	/// </summary>
	public TutorialProvider TutProvider;

	/// <summary>
	/// The static card view models that are used with a pager.
	/// </summary>
	private CardViewModel[] _cardBarCards;

	/// <summary>
	/// The card manager.
	/// </summary>
	private ICardManager _cardManager;

	/// <summary>
	/// All cards in the card bar.
	/// </summary>
	private IEnumerable<ICard> _cards;

	/// <summary>
	/// A group id of card toggles.
	/// </summary>
	private int _cardToggleGroup;

	/// <summary>
	/// A card message token.
	/// </summary>
	private MessageSubscriptionToken _cardToken;

	/// <summary>
	/// The current card filter.
	/// </summary>
	private ICardFilter _currentFilter;
	/// <summary>
	/// The data provider for the swipe list of the card bar.
	/// </summary>
	private SwipeListContentProvider<CardViewModel, ICard> _dataProvider;

	/// <summary>
	/// The event bus.
	/// </summary>
	private IMessageBus _eventBus;

	/// <summary>
	/// The factory manager.
	/// </summary>
	private IFactoryManager _factoryManager;

	/// <summary>
	/// Determines whether user is trying to close the filters.
	/// </summary>
	private bool _filtering;

	/// <summary>
	/// Determines whether the card bar is initialized.
	/// </summary>
	private bool _initialized;

	/// <summary>
	/// The input manager.
	/// </summary>
	private IInputManager _inputManager;

	/// <summary>
	/// The table component with all cards in the card bar.
	/// </summary>
	private UITable[] _listRoots;

	private UIButton[] _navButtons;

	/// <summary>
	/// A park message token.
	/// </summary>
	private MessageSubscriptionToken _parkMessageToken;

	#endregion

	#region Properties

	/// <summary>
	/// Gets the toggle group for the card buttons.
	/// </summary>
	/// <value>
	/// The toggle group for the card buttons.
	/// </value>
	public int CardToggleGroup
	{
		get
		{
			// Zero means the group has not been read yet, so it is taken lazily from the first
			// child card's toggle. If no card exists yet, zero is returned and the lookup is tried
			// again on the next access.
			if (_cardToggleGroup == 0)
			{
				var cardViewModel = GetComponentInChildren<CardViewModel>();
				if (cardViewModel != null)
				{
					_cardToggleGroup = cardViewModel.Toggle.group;
				}
			}

			return _cardToggleGroup;
		}

		set
		{
			_cardToggleGroup = value;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Blocks the disabling of filter list, e.g. when applying new filter.
	/// </summary>
	public void BlockFilterListClosing()
	{
		_filtering = true;
	}

	/// <summary>
	/// Cancels the card placement.
	/// </summary>
	public void CancelCardPlacement()
	{
		var toggle = UIToggle.GetActiveToggle(CardToggleGroup);
		if (toggle != null)
		{
			toggle.value = false;
		}
	}

	/// <summary>
	/// Hides all cards.
	/// </summary>
	public void HideAllCards()
	{
		ShowAllCards = false;
	}
	
	public void InputModeCanceled()
	{
		var dragItem = CardScrollViewConfig.GetComponentsInChildren<CardBarDragItem>().FirstOrDefault(d => d.IsSelected);
		if (dragItem != null)
		{
			dragItem.IsSelected = false;
		}
	}

	/// <summary>
	/// Called when awaking.
	/// </summary>
	public override void OnAwake()
	{
		base.OnAwake();

		_currentFilter = new CardFilter();

		_eventBus = _serviceLocator.GetService<IMessageBus>();
		_eventBus.Subscribe<UserCardChangedMessage>(OnCardChanged);
		_parkMessageToken = _eventBus.Subscribe<ParkMessage>(OnParkReceived);
		_eventBus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnCardBought);

		_cardManager = _serviceLocator.GetService<ICardManager>();
		_inputManager = _serviceLocator.GetService<IInputManager>();

		((InputManager)_inputManager).OnInputModeChanged += OnInputModeChanged;

		_factoryManager = _serviceLocator.GetService<IFactoryManager>();

		_eventBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
		_bus.Subscribe<Navigate>(OnNavigate);
		_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);

		_dataProvider = new SwipeListContentProvider<CardViewModel, ICard>(CardScrollViewConfig)
		{
			UpdateDelegate = UpdateCardSlot,
			ResetDelegate = ResetCardSlot,
		};

		_dataProvider.OnSubsetChanged += OnCardBarMoved;
	}

	/// <summary>
	/// Called when a card is selected.
	/// </summary>
	/// <param name="go">
	/// The game object containing the card that is selected.
	/// </param>
	public void OnCardSelected(GameObject go)
	{
		var cardDrag = go.GetComponent<CardBarDragItem>();
		if(cardDrag.UserDragIsPlacement)
			StartCoroutine(WaitAndStartPlacement(go));
	}

	/// <summary>
	/// Called when a new card filter is selected.
	/// </summary>
	/// <param name="filter">
	/// The card filter.
	/// </param>
	public void OnFilterCards(ICardFilter filter)
	{
		if (filter != null)
		{
			if (_currentFilter == null || !_currentFilter.Equals(filter))
			{
				this._currentFilter = filter;
				ShowFilteredCards();
				UpdateFilterList();
			}
		}
	}

	/// <summary>
	/// Called when a new card filter is selected.
	/// </summary>
	/// <param name="configCom">
	/// Configuration component with filter.
	/// </param>
	/// <param name="filterIcon">
	/// The sprite of filter icon.
	/// </param>
	public void OnFilterCardsByConfigurationComponent(CardConfigurationComponent configCom, UISprite filterIcon)
	{
		// Setting this flag keeps the filter list open past the mouse release that picked this
		// filter.
		_filtering = true;
		if (configCom != null)
		{
			var filter = configCom.Filter;
			if (filter != null)
			{
				if (_currentFilter == null || !_currentFilter.Equals(filter))
				{
					this._currentFilter = filter;
					ShowFilteredCards();
				}
			}

			// The icon is copied even when the filter is null or unchanged.
			CurrentFilterIcon.spriteName = filterIcon.spriteName;
			CurrentFilterIcon.Update();
		}
	}

	/// <summary>
	/// Resets the card positions.
	/// </summary>
	[ContextMenu("ResetCards")]
	public void ResetCardPositions()
	{
		_cardBarCards = GetComponentsInChildren<CardViewModel>(true);
		foreach (var vm in _cardBarCards)
		{
			vm.DragItem.Reset();
			// Shared drag state is reset together with each item.
			CardBarDragItem.ResetStatics();
		}
	}

	public void SpawnObjectOnDrag(GameObject go)
	{
		// An active placement-button mode is cancelled first, so only one input mode is ever
		// active at a time.
		if (PlacementButtons.gameObject.activeSelf)
		{
			PlacementButtons.CancelInputMode();
		}

		IViewModel context = go.GetComponent<Binder>().GetViewModel();
		var contextVM = (CardViewModel)context;

		if (contextVM.Card.HasCardInfo<SpecialCard>())
		{
			contextVM.Card.GetCardInfo<SpecialCard>().UseSpecialCard();
		}
		else if (contextVM.Card.type == CardType.Fodder)
		{
			ServiceLocator.Instance.GetService<DragDropManager>().DoDragDrop(contextVM.Card, DragDropMode.Charge);
		}
		else if (contextVM.Card.type == CardType.Npc)
		{
			ServiceLocator.Instance.GetService<NpcManager>().Spawn(contextVM.Card);
		}
		else
		{
			// A drag starts the placement in drag mode, and the current cell is recomputed at once
			// so the placement preview follows the pointer from the first frame.
			this._inputManager.StartInputMode(this.DragOutInputMode(contextVM.Card, true, false));
			ParkInput.ForceCurrentCellUpdate();
		}

		_eventBus.Publish(new CardSelectedMessage(this, contextVM.Card));
	}

	/// <summary>
	/// Toggles the filter list on and off.
	/// </summary>
	public void ToggleFilterList()
	{
		FilterList.gameObject.SetActive(!FilterList.gameObject.activeSelf);
		_filtering = FilterList.gameObject.activeSelf;

		if (_filtering)
		{
			HideAllCards();
		}

		UpdateFilterList();
	}

	/// <summary>
	/// Toggles the show all cards.
	/// </summary>
	public void ToggleShowAllCards()
	{
		ShowAllCards = !ShowAllCards;
		if (ShowAllCards)
		{
			_filtering = false;
			FilterList.gameObject.SetActive(false);
		}
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Coroutine for animating the card changes
	/// </summary>
	/// <param name="changedCard">
	/// The card that was changed
	/// </param>
	/// <param name="added">
	/// Determines whether the change is an addition or a removal of a card
	/// </param>
	/// <param name="animate">
	/// Determines whether the animation should even be animated.
	/// </param>
	/// <returns>
	/// The IEnumerator handling the animation
	/// </returns>
	private IEnumerator AnimateCardBarChanges(ICard changedCard, bool added, bool animate, bool isAmountChange)
	{
		// Snapshot the visible page before the list is rebuilt, so the animator can compare the
		// old slots against the new ones. The view models are sorted by x so each index matches
		// its on-screen slot order.
		var currentPage = CardScrollViewConfig.ContentWrapper.GetCurrentVisiblePage();
		var viewModels = currentPage.GetComponentsInChildren<CardViewModel>(true).OrderBy(card => card.transform.localPosition.x).ToArray();
		var activeStates = new bool[viewModels.Count()];
		var localCardPositions = new Vector3[viewModels.Count()];
		var cardPositions = new Vector3[viewModels.Count()];
		var before = new ICard[viewModels.Count()];
		for (var i = 0; i < viewModels.Count(); i++)
		{
			// Inactive slots keep null in before and default values in the other arrays. Only
			// cardPositions is filled for every slot, because the animator needs every slot
			// position as a target.
			if (viewModels[i].gameObject.activeSelf)
			{
				before[i] = viewModels[i].Card;
				activeStates[i] = viewModels[i].DragItem.IsSelected;
				localCardPositions[i] = viewModels[i].DragItem.transform.localPosition;
			}
			cardPositions[i] = viewModels[i].transform.localPosition;
		}

		// The data is swapped first, and the animation is then played over the rebuilt page. The
		// page is read again after the frame because the visible page object can differ once the
		// data provider has been updated.
		UpdateSwipeList();
		if (animate)
		{
			yield return new WaitForEndOfFrame();

			currentPage = CardScrollViewConfig.ContentWrapper.GetCurrentVisiblePage();

			// The animator component is created lazily and reused on later changes to the same
			// page.
			var anim = currentPage.GetComponent<CardBarChangeAnimator>();
			if (anim == null)
			{
				anim = currentPage.AddComponent<CardBarChangeAnimator>();
			}

			if (isAmountChange)
			{
				anim.AnimateCardAmountChange(changedCard, added);
			}
			else
			{
				anim.AnimateCardChange(changedCard, before, localCardPositions, cardPositions, activeStates, added);
			}
		}
	}

	/// <summary>
	/// Checks the state of the next and prev buttons.
	/// </summary>
	private void CheckButtonStates()
	{
		if (Pager == null)
		{
			return;
		}
		
		if (_navButtons == null)
		{
			_navButtons = Pager.GetComponentsInChildren<UIButton>();
		}

		var disabled = false;
		// While the selected card's toggle is on the visible page, paging is disabled so the
		// selected card stays on screen. If the selected card has scrolled off the page, its
		// placement is deselected instead.
		var currentToggle = UIToggle.GetActiveToggle(CardToggleGroup);
		//check if card is in currently visible swipe list panel
		if (currentToggle != null && currentToggle.transform.IsChildOf(CardScrollViewConfig.GetCurrentVisiblePage().transform))
		{
			disabled = true;
		}
		//card is not in list, reset placement
		else if (currentToggle != null)
		{
			currentToggle.value = false;
		}

		foreach (var button in _navButtons)
		{
			button.isEnabled = !disabled;
		}


	}

	/// <summary>
	/// Determines how a card is placed in the park.
	/// </summary>
	/// <param name="card">
	/// The card that is going to be placed.
	/// </param>
	/// <param name="drag">
	/// Determines whether to the card is being dragged or clicked.
	/// </param>
	/// <param name="discardFirstInvalidMsg">
	/// Determines whether to discard (don't show) the first error message given when the current cell isn't valid.
	/// </param>
	/// <returns>
	/// </returns>
	private InputMode DragOutInputMode(ICard card, bool drag, bool discardFirstInvalidMsg)
	{
		// The input mode is chosen by card name prefix. Paths and enclosure attachments use their
		// own placement modes, and every other card uses the generic card placement mode.
		if (card.name.StartsWith("ground_path"))
		{
			return new PathPlacementInputMode(card);
		}
		else if (card.name.StartsWith("enc") && card.name.EndsWith("attachment"))
		{
			return new EnclosureExtensionPlacementInputMode(card, drag);
		}
		else
		{
            return new CardPlacementInputmode(card, _factoryManager, drag, false, discardFirstInvalidMsg);
		}
	}

	/// <summary>
	/// Gets the card id from the input mode currently being used
	/// </summary>
	/// <returns>
	/// Id of the card or 0 if no matching input mode found
	/// </returns>
	private int GetCardIdFromInputMode()
	{
		var mode = _inputManager.GetCurrentInputMode();
		var cardId = 0;
		// A move mode only counts when it carries a card, because moving an entity can happen
		// without one. Zero is the value for "no card mode".
		if (mode is MoveEntityInputMode && (mode as MoveEntityInputMode).Card != null)
		{
			cardId = ((MoveEntityInputMode)mode).Card.Id;
		}
		else if (mode is PathPlacementInputMode)
		{
			cardId = ((PathPlacementInputMode)mode).Card.Id;
		}
		else if (mode is CardPlacementInputmode)
		{
			cardId = ((CardPlacementInputmode)mode).Card.Id;
		}
		else if(mode is EnclosureExtensionPlacementInputMode)
		{
			// Enclosure extension and drag-drop modes expose their card through a static member
			// rather than through the mode instance.
			cardId = EnclosureExtensionPlacementInputMode.Card.Id;
		}
        else if (mode is DragDropManager.DragDropInputMode)
        {
            cardId = DragDropManager.DragDropInputMode.Card.Id;
        }
		return cardId;
	}

	/// <summary>
	/// Called when a card is dragged out.
	/// </summary>
	/// <param name="sender">
	/// The sender.
	/// </param>
	/// <param name="e">
	/// The event arguments.
	/// </param>
	private void OnCardBarMoved(object sender, EventArgs e)
	{
		if (_listRoots == null)
		{
			_listRoots = CardScrollViewConfig.GetComponentsInChildren<UITable>();
		}

		// Active states are set one frame later, after the swipe list has finished moving.
		StartCoroutine(UpdateViewModelActiveStates());
		if (TutProvider != null) TutProvider.Refresh();
	}

	/// <summary>
	/// Called when a card is bought.
	/// </summary>
	/// <param name="msg">
	/// A payment success message.
	/// </param>
	private void OnCardBought(PaymentSuccessMessage<BuyCardResponse> msg)
	{
		// A purchase always resets to an empty filter, so the bought card is shown.
		_currentFilter = new CardFilter();

		if (msg.Response.NewCard != null)
		{
			ShowFilteredCards(true, true, msg.Response.NewCard);
		}

		UpdateFilterList();
	}

	/// <summary>
	/// Called when a card is changed.
	/// </summary>
	/// <param name="message">
	/// A user card changed message.
	/// </param>
	private void OnCardChanged(UserCardChangedMessage message)
	{
		// Messages that report no change in count are ignored, so no refresh or animation runs for
		// them.
		if (message.NewCount == message.OldCount)
		{
			return;
		}

		// Update card amounts
		CardViewModel[] cs = CardScrollViewConfig.GetComponentsInChildren<CardViewModel>();
		foreach(CardViewModel c in cs)
		{
			if (c.Card.Id == message.ChangedCard.Id)
				c.Refresh();
		}

		// The order of these branches matters. Going from zero to a positive count must be caught
		// before the general increase, because it adds a new slot rather than only changing a
		// count.
		if (message.NewCount > 0 && message.OldCount == 0)
		{
			// add from 0
			if (!_currentFilter.FilterCard(message.ChangedCard))
			{
				_currentFilter = new CardFilter();
				UpdateFilterList();
			}

			ShowFilteredCards(true, true, message.ChangedCard);
		}
		else if (message.NewCount > message.OldCount)
		{
			// add
			if (!_currentFilter.FilterCard(message.ChangedCard))
			{
				_currentFilter = new CardFilter();
				UpdateFilterList();
			}

			ShowFilteredCards(true, true, message.ChangedCard, true);
		}
		else if (message.NewCount == 0)
		{
			// remove
			ShowFilteredCards(false, true, message.ChangedCard);
		}
	}

	/// <summary>
	/// Called when the user cards are received.
	/// </summary>
	/// <param name="message">
	/// The user cards received message.
	/// </param>
	private void OnCardsReceived(UserCardsReceivedMessage message)
	{
		_cards = this._cardManager.GetUserCards();
		if (_cards == null)
		{
			return;
		}

		ShowFilteredCards();
		_initialized = true;
	}

	private void OnDeInitializeApp(DeInitializeApplicationMessage message)
	{
		// The card token only exists after a park message was handled. Without one, the park
		// subscription is still active and does not need to be renewed.
		if (_cardToken != null)
		{
			_cardToken.Dispose();
			_parkMessageToken = _eventBus.Subscribe<ParkMessage>(OnParkReceived);
		}
	}

	/// <summary>
	/// Called when the input mode is changed.
	/// </summary>
	/// <param name="sender">
	/// The sender.
	/// </param>
	/// <param name="e">
	/// Event arguments.
	/// </param>
	private void OnInputModeChanged(object sender, EventArgs e)
	{
		if (_initialized)
		{
			StartCoroutine(WaitAndSelect());
		}
	}

	private void OnNavigate(Navigate obj)
	{
		if (obj.Action == NavigateAction.Show)
		{
			_inputManager.StopInputMode(InputModeStop.Canceled);
			CancelCardPlacement();
		}
	}

	/// <summary>
	/// Called when a park message is received.
	/// </summary>
	/// <param name="message">
	/// The park message.
	/// </param>
	private void OnParkReceived(ParkMessage message)
	{
		// The first park message initialises the bar. After that, the subscription is disposed and
		// the bar switches to listening for user-card refreshes.
		_cards = this._cardManager.GetUserCards();
		if (_cards == null)
		{
			return;
		}

		_currentFilter = new CardFilter();
		ShowFilteredCards();
		UpdateFilterList();
		_initialized = true;
		// Disposing the token makes this run only once per subscription. OnDeInitializeApp
		// subscribes again so the next park message initialises the bar again.
		_parkMessageToken.Dispose();
		_cardToken = _eventBus.Subscribe<UserCardsReceivedMessage>(OnCardsReceived);
	}

	/// <summary>
	/// Called when somebody is visiting.
	/// </summary>
	/// <param name="obj">
	/// The ParkSwitchedMessage.
	/// </param>
	private void OnParkSwitched(ParkSwitchedMessage obj)
	{
		// The bar is only active in the player's own park and is hidden while visiting.
		gameObject.SetActive(obj.IsOwn);
	}

	/// <summary>
	/// Resets the card slot.
	/// Deselects the current card.
	/// </summary>
	/// <param name="vm">
	/// View model of the card slot.
	/// </param>
	/// <param name="index">
	/// Index the card slot
	/// </param>
	private void ResetCardSlot(CardViewModel vm, int index)
	{
		vm.Card = null;
	}

	/// <summary>
	/// Sets the active states of the card view models in the given list. Deselects disposition.
	/// </summary>
	/// <param name="listRoot">
	/// The list to have its children's active states updated.
	/// </param>
	private void SetViewModelActiveStates(UITable listRoot)
	{
		var cards = listRoot.GetComponentsInChildren<CardViewModel>();
		// Only the cards on the visible page are marked active. Cards on the other pages are
		// marked inactive.
		var activeState = CardScrollViewConfig.GetCurrentVisiblePage() == listRoot.gameObject;

		foreach (var cardViewModel in cards)
		{
			cardViewModel.IsActiveInSwipeList = activeState;
		}
	}

	/// <summary>
	/// Filters the cards based on the current filter and updates the card bar.
	/// </summary>
	private void ShowFilteredCards(bool added = false, bool animate = false, ICard changedCard = null, bool isAmountChange = false)
	{
		if (_cards == null)
		{
			return;
		}

		// Animation needs coroutines, which cannot start on an inactive object, so the list is
		// updated directly in that case.
		if (changedCard != null && gameObject.activeSelf)
		{
			StartCoroutine(AnimateCardBarChanges(changedCard, added, animate, isAmountChange));
		}
		else
		{
			UpdateSwipeList();
		}
	}

	/// <summary>
	/// Update method for checking mouse button and card button states.
	/// </summary>
	private void Update()
	{
		if (_initialized)
		{
			// On every mouse release the filter list closes, unless a filter action set
			// _filtering. In that case only the flag is cleared, so the list survives one click.
			if (Input.GetMouseButtonUp(0))
			{
				if (!_filtering)
				{
					this.FilterList.gameObject.SetActive(false);
				}
				else
				{
					_filtering = false;
				}
			}

			CheckButtonStates();
		}
	}

	/// <summary>
	/// Updates the card slot.
	/// </summary>
	/// <param name="vm">The view model of the card bar item.</param>
	/// <param name="data">The associated data.</param>
	/// <param name="index">The current index.</param>
	private void UpdateCardSlot(CardViewModel vm, ICard data, int index)
	{
		vm.Card = data;
	}

	/// <summary>
	/// Updates the filter list.
	/// </summary>
	private void UpdateFilterList()
	{
		if (FilterList.ActivateFilterButton(_currentFilter))
		{
			CurrentFilterIcon.spriteName = FilterList.GetCurrentSprite();
			CurrentFilterIcon.Update();
		}
		else if (_currentFilter.CardType == CardType.None)
		{
			CurrentFilterIcon.spriteName = "icon_filter_grey";
			CurrentFilterIcon.Update();
		}
	}

	/// <summary>
	/// Updates the card bar with new data and sets up the data provider.
	/// </summary>
	private void UpdateSwipeList()
	{
		IEnumerable<ICard> cards;
		cards = this._currentFilter.Filter(
			_cards
				.Where(card => card.Count != 0) // don't show 0 items
				.OrderByDescending(card => card.LastAction)); // order by when last changed

		_dataProvider.UpdateData(cards);
		CardScrollViewConfig.UpdateDataProvider(_dataProvider);
	}

	/// <summary>
	/// Coroutine for updating the active states of the view models.
	/// </summary>
	/// <returns>An IEnumerator.</returns>
	private IEnumerator UpdateViewModelActiveStates()
	{
		yield return new WaitForEndOfFrame();
		foreach (var root in _listRoots)
		{
			SetViewModelActiveStates(root);
		}
	}

	/// <summary>
	/// Waits for 1 frame and then selects the card matching the placement mode
	/// </summary>
	/// <returns>IEnumerator for coroutine</returns>
	private IEnumerator WaitAndSelect()
	{
		// If the new mode carries no card, or the active toggle already shows that card, there is
		// nothing to select.
		var cardId = GetCardIdFromInputMode();
		if (cardId == 0)
		{
			yield break;
		}

		var startMode = _inputManager.GetCurrentInputMode();

		var t = UIToggle.GetActiveToggle(CardToggleGroup);
		if (t != null)
		{
			var card = t.transform.parent.GetComponent<CardViewModel>();
			if (card.Card.Id == cardId)
			{
				yield break;
			}
		}

		// The list is rebuilt one frame later, and then the coroutine polls every frame until the
		// card appears on the visible page. If the card never appears on that page, this loop
		// keeps running until the input mode changes.
		yield return new WaitForEndOfFrame();

		ShowFilteredCards(); // hide unselected cards, etc. not listening to input manager input mode change

		while (true)
		{
			yield return new WaitForEndOfFrame();

			if (_inputManager.GetCurrentInputMode() != startMode)
			{
				yield break;
			}

			var viewModels = CardScrollViewConfig.GetCurrentVisiblePage().GetComponentsInChildren<CardViewModel>();
			foreach (var viewModel in viewModels)
			{
				if (viewModel.Card.Id == cardId)
				{
					viewModel.DragItem.IsSelected = true;
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// The coroutine used for starting the card placement when a card is selected.
	/// </summary>
	/// <param name="go">
	/// The game object containing the selected card object.
	/// </param>
	private IEnumerator WaitAndStartPlacement(GameObject go)
	{
		// wait 1 frame to check if this card's drag item is the selected one
		yield return new WaitForEndOfFrame();

		IViewModel context = go.GetComponent<Binder>().GetViewModel();
		var vm = (CardViewModel)context;
		// A deselected slot stops the input mode only when that mode belongs to this slot's card,
		// so deselecting a different card leaves any other placement running.
		if (vm.Selected)
		{
			if(this.PlacementButtons.gameObject.activeSelf)
			{
				this.PlacementButtons.CancelInputMode();
			}

			if(this.ContextMenuBase.gameObject.activeSelf)
			{
				this.ContextMenuBase.Hide();
			}

			if (vm.Card.HasCardInfo<SpecialCard>())
			{
				vm.Card.GetCardInfo<SpecialCard>().UseSpecialCard();
				_eventBus.Publish(new CardSelectedMessage(this, vm.Card));
			}
			else if (vm.Card.type == CardType.Fodder)
			{
				ServiceLocator.Instance.GetService<DragDropManager>().DoClickClick(vm.Card, DragDropMode.Charge);
				_eventBus.Publish(new CardSelectedMessage(this, vm.Card));
			}
			else if (vm.Card.type == CardType.Npc)
			{
				// Spawning an NPC is immediate, so the selection is cleared at once and no
				// CardSelectedMessage is published.
				ServiceLocator.Instance.GetService<NpcManager>().Spawn(vm.Card);
				CancelCardPlacement();
			}
			else
			{
				// A click starts the placement without a drag, and the first invalid-cell message
				// is discarded, since the pointer has not yet moved into the park.
				_inputManager.StartInputMode(this.DragOutInputMode(vm.Card, false, true));
				// broadcast message indicating that the card has been selected
				_eventBus.Publish(new CardSelectedMessage(this, vm.Card));
			}
		}
		else
		{
			var cardId = GetCardIdFromInputMode();
			if (cardId == vm.Card.Id)
			{
				_serviceLocator.GetService<IInputManager>().StopInputMode();
			}
		}
	}

	void CheckEnclosureForAnimal(ICard card)
	{
		if (card.type == CardType.Animal ||
		    card.type == CardType.Baby)
		{
			var animal = (VOAnimalsTemplate)_factoryManager.GetFactory<AnimalFactory>().GetTemplateByCardID(card.Id);
		    var cm = ServiceLocator.Instance.GetService<ICardManager>();
		}
	}
    #endregion
}
