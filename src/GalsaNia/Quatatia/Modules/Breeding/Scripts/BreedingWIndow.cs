/*
 * Drives the breeding window, which switches between an overview of up to six breeding slots and a
 * swipe list for choosing an enclosure to breed from. Init subscribes to breeding and payment
 * messages, shows an unlock popup when the park cannot breed, binds the slot data and then applies
 * the window action. That action can open the window straight on a slot, or preselect an enclosure
 * in the card selection. Clicks turn into payment requests for slots, fodder and breedings; a
 * successful purchase rebinds the slots, while a started or finished breeding closes the window. A
 * timer refreshes every slot view model on each tick.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Breeding.Payment;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingWindow : BaseWindow<BreedingWindowAction> 
    {
        /// <summary>
        /// Number of slot widgets created once in RefreshSlots; backend slots past this count get
        /// no widget.
        /// </summary>
        private const int SLOT_AMOUNT = 6;  
        public UIWidget BreedingOverview;
        public UIWidget BreedingSelection;
        

        /// <summary>
        /// Filled on the first RefreshSlots call and reused afterwards, so a reference to one of
        /// these view models stays valid across refreshes.
        /// </summary>
        private BreedingSlotViewModel[] _slotViewModels;
        /// <summary>
        /// Its Selection is the overview slot shown in detail; the fodder, waterhole and lair
        /// handlers do nothing while it is null.
        /// </summary>
        public BreedingSelection SelectedOverviewSlot;
             
        public UIGrid SlotsList;
        public GameObject SlotPrefab;

        public SwipeListConfig SwipeListConfig;        
        /// <summary>
        /// Feeds BreedingSelectionData into recycled swipe-list items through UpdateAnimalSlot and
        /// ResetAnimalSlot.
        /// </summary>
        private SwipeListContentProvider<BreedingSelectionSlotViewModel, BreedingSelectionData> _pageContentProvider;

        public UILabel BreedingDuration;
        public UILabel BreedingPrice;
        public UIButton BreedButton;
        public UIWidget SwipeListNavComponent;
        public CardViewModel SelectedAnimal;
        /// <summary>
        /// Set only by UpdateSelectedAnimal, and only for entries in state Ok; OnBreedClicked needs
        /// both this and _slotForBreeding to be non-null.
        /// </summary>
        private BreedingSelectionSlotViewModel _selectedAnimal;

        /// <summary>
        /// Empty, unlocked slot the next breeding goes into, chosen by clicking an empty slot or
        /// through the window action.
        /// </summary>
        private VOBreedingSlot _slotForBreeding;

        private ILocalization _loca;
        private IPaymentManager _paymentManager;
        private IBreedingManager _manager;
        private IParkManager _parkManager;

        private GalsaNia.Core.Game.Entities.IEntityManager _entityManager;
        private ICardManager _cards;
        private BreedingPaymentService _paymentService;
        
        /// <summary>
        /// Decides whether a close click goes back to the overview or closes the window.
        /// </summary>
        private BreedingWindowState _currentState;
        private IFactoryManager _factoryManager;
        private EnclosureObjectFactory _enclosureObjectFactory;
        /// <summary>
        /// Card of the building template of type special_breeding, shown in the unlock popup and
        /// used as the shop target in GotoShop.
        /// </summary>
        private ICard _buildingCard;

        public override void OnAwake()
        {
            base.OnAwake();

            // initialize lazy things here to ensure that `SwipeListConfig` is available
            if (_pageContentProvider == null)
            {
                // The null check keeps a repeated OnAwake from replacing the provider and its
                // delegates.
                _pageContentProvider = new SwipeListContentProvider<BreedingSelectionSlotViewModel, BreedingSelectionData>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateAnimalSlot,
                    ResetDelegate = ResetAnimalSlot
                };
            }

            // _factoryManager and _cards are set in registerServices, which must have run by now;
            // CheckRights during Init reads the _buildingCard set here.
            var buildingFactory = _factoryManager.GetFactory<BuildingFactory>();
            _buildingCard = _cards.GetCard(buildingFactory.GetTemplateByType("special_breeding").card_id);
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IBreedingManager>();
            _parkManager = _serviceLocator.GetService<IInstanceManager>().Own.ParkManager;
            _entityManager = _serviceLocator.GetService<IInstanceManager>().Own.EntityManager;
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _cards = _serviceLocator.GetService<ICardManager>();
            _paymentService = _serviceLocator.GetService<BreedingPaymentService> ();   
            _loca = _serviceLocator.GetService<ILocalization>();
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
            // Looks up the same factory manager a second time, to keep the enclosure object
            // factory used by the waterhole and lair shortcuts.
            _enclosureObjectFactory = _serviceLocator.GetService<IFactoryManager>().GetFactory<EnclosureObjectFactory>();
        }  
        
        protected override void Init ()
        {
            base.Init ();
            // Breeding start and finish both close the window; the two payment successes rebind
            // the slots and keep the selection.
            AddSubscribtionForCleanup(_bus.Subscribe<BreedingStartedMessage>(OnBreedingStarted));
            AddSubscribtionForCleanup(_bus.Subscribe<BreedingFinishedMessage>(OnBreedingFinished));
            AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Payment.Messages.PaymentSuccessMessage<BuyBreedingFodderResponse>>(OnFodderBought));
            AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Payment.Messages.PaymentSuccessMessage<BuyBreedingSlotResponse>>(OnSlotBought));
            
            // The order matters: slots must be bound before HandleWindowAction searches
            // _slotViewModels, and the timer starts last, so OnTimerTick never finds the array
            // unset.
            CheckRights();
            RefreshSlots(_manager.GetBreedingSlots());
            HandleWindowAction();
            
            // Drives OnTimerTick with an interval of 1f until DeInit calls StopTimer.
            StartTimer(1f);
        }
        
        protected override void LateInit ()
        {
            base.LateInit ();
        }
        
        protected override void DeInit ()
        {
            base.DeInit ();
            StopTimer();
        }

        /// <summary>
        /// Opens the window where the action points. A slot already breeding in the action's
        /// enclosure is selected in the overview. Otherwise, if an unlocked empty slot exists, the
        /// card selection opens with that enclosure preselected, provided its entry is in state Ok.
        /// Every other case ends in the plain overview: no action, no enclosure, or no usable
        /// entry.
        /// </summary>
        private void HandleWindowAction()
        {
            if (_windowAction != null && _windowAction.Enclosure != null)
            {
                var slot = _slotViewModels.Where(vm => vm.Slot != null && vm.Slot.Breeding != null).FirstOrDefault(vm => vm.Slot.Breeding.Enclosure == _windowAction.Enclosure);

                if (slot != null)
                {
                    // SetCurrentState clears every toggle and the selection, so the slot must be
                    // selected and toggled after it, not before.
                    SetCurrentState(BreedingWindowState.Overview);
                    UpdateSelectedSlot(slot);
                    slot.Toggle.value = true;
                    return;
                }

                // empty slot available? skip to the card selection, auto-select card
                var emptySlot = _slotViewModels.FirstOrDefault(each => each.Slot != null && each.Slot.Breeding == null && !each.Slot.Locked);

                if (emptySlot != null)
                {
                    // Entering card selection rebuilds the list through RefreshAnimalSelection, so
                    // the JumpToItem call below searches current data.
                    SetCurrentState(BreedingWindowState.CardSelection);

                    var vm = default(BreedingSelectionSlotViewModel);
                    // FindData is the match; the data returned here is then found by reference
                    // among the view models of the current page.
                    var data = _pageContentProvider.JumpToItem(FindData);

                    if (data != null)
                    {
                        foreach(var each in _pageContentProvider.GetComponentsForCurrentPage())
                        {
                            if (each.Data == data)
                            {
                                vm = each;
                                break;
                            }
                        }
                    }

                    // _slotForBreeding is set only on this path; if the enclosure is missing from
                    // the list or its entry is not Ok, control falls through to the overview and
                    // no target slot is remembered.
                    if (vm != null && vm.Data != null && vm.Data.State == BreedingState.Ok)
                    {
                        _slotForBreeding = emptySlot.Slot;
                        vm.Toggle.value = true;
                        UpdateSelectedAnimal(vm);
                        return;
                    }
                }
            }

            SetCurrentState(BreedingWindowState.Overview);
        }
        
        /// <summary>
        /// Matches list entries whose enclosure has the same ParkObjectDataProvider Id as the
        /// action's enclosure. It needs _windowAction.Enclosure to be non-null, which
        /// HandleWindowAction checks before using it.
        /// </summary>
        public bool FindData(BreedingSelectionData data)
        {
            return data.Enclosure.GetModule<ParkObjectDataProvider>().Id == _windowAction.Enclosure.GetModule<ParkObjectDataProvider>().Id;
        }

        /// <summary>
        /// When the park data disallows breeding, publishes a popup offering the shop for the
        /// breeding building or going back, and wires the popup's OnClose to this window's OnClose.
        /// Init still binds the slots afterwards.
        /// </summary>
        private void CheckRights()
        {
            if (!_parkManager.ParkData.CanBreed)
            {
                _bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_shop_goto_special_buildings"), GotoShop),
                    new NotificationButton(Loca.Get("alert_button_back"), OnClose)
                }, new StandardNotificationData()
                {
                    Title = Loca.Get("popup_unlock_feature_title"),
                    Content = Loca.Get("breed_unlock_feature", new string[] { "requirement", _buildingCard.Translation }),
                    OnClose = OnClose,
                    Card = _buildingCard
                })));
            }
        }

        /// <summary>
        /// Routes a slot click by slot state. A locked slot starts a purchase, a slot with a
        /// breeding becomes the overview selection, and an empty slot is remembered as the target
        /// before card selection opens.
        /// </summary>
        public void OnBreedingSlotClicked (GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();

            var breedingSlotViewModel = vm as BreedingSlotViewModel;

            if (breedingSlotViewModel.Slot.Locked) 
            {
                UnlockSlot(breedingSlotViewModel.Slot);
            }
            else if (breedingSlotViewModel.Slot.Breeding != null) 
            {
                UpdateSelectedSlot(breedingSlotViewModel);
            } 
            else 
            {
                _slotForBreeding = breedingSlotViewModel.Slot;
                SetCurrentState(BreedingWindowState.CardSelection);
            }
        }  
                
        public void OnAnimalSlotClicked (GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var breedingSelectionSlotViewModel = vm as BreedingSelectionSlotViewModel;
            UpdateSelectedAnimal(breedingSelectionSlotViewModel);
        }
        
        /// <summary>
        /// Only entries in state Ok can be selected, which shows duration, price and the breed
        /// button. Anything else, null included, clears the selection, hides those widgets and logs
        /// the reason at INFO level. The null checks on the label and button fields let them stay
        /// unassigned.
        /// </summary>
        private void UpdateSelectedAnimal (BreedingSelectionSlotViewModel vm)
        {
            if (vm != null && vm.Data != null && vm.Data.State == BreedingState.Ok) 
            {
                _selectedAnimal = vm;
                SelectedAnimal.Card = vm.Data.Card;                
                
                if(BreedingDuration != null) 
                {
                    BreedingDuration.text = _loca.GetString("breeding_window_breeding_duration") + " " + vm.BreedingDurationLabel;
                    BreedingDuration.gameObject.SetActive(true);
                }
                if(BreedingPrice != null) 
                {
                    BreedingPrice.text = _loca.GetString("breeding_window_breeding_prize", new string[]{"prize", vm.BreedingPriceLabel});
                    BreedingPrice.gameObject.SetActive(true);
                }
                if(BreedButton != null)
                {
                    BreedButton.gameObject.SetActive(true);
                }
            }
            else
            {
                GalsaNia.Core.Utils.Logger.Log("[Breeding]Breeding not possible: " + (vm == null || vm.Data == null ? "no animal in slot" : vm.Data.State.ToString()), GalsaNia.Core.Utils.LogLevel.INFO);

                _selectedAnimal = null;
                SelectedAnimal.Card = null;
                
                if(BreedingDuration != null) 
                {
                    BreedingDuration.gameObject.SetActive(false);
                }
                if(BreedingPrice != null) 
                {
                    BreedingPrice.gameObject.SetActive(false);
                }
                if(BreedButton != null)
                {
                    BreedButton.gameObject.SetActive(false);
                }
            }
        }
                
        /// <summary>
        /// The request carries the slot, card, enclosure and price of the chosen entry; a
        /// successful start arrives as BreedingStartedMessage, which closes the window.
        /// </summary>
        public void OnBreedClicked()
        {
            if (_selectedAnimal != null && _slotForBreeding != null) 
            {
                var request = new StartBreedingRequest(_slotForBreeding, _selectedAnimal.Data.Card, _selectedAnimal.Data.Enclosure, _selectedAnimal.Data.BreedingPrice, _paymentService);
                _paymentManager.ExecuteRequest(request);
            }
        }
        
        public void OnFodderClicked()
        {
            if(SelectedOverviewSlot.Selection != null)
            {
                VOBreedingSlot slot = SelectedOverviewSlot.Selection.Slot;
                
                // Fodder is bought at most once per breeding, at the fodder price from the
                // breeding card info; after the payment succeeds, OnFodderBought rebinds the
                // slots.
                if (slot != null && !slot.Breeding.Fodder)
                {
                    var breedingCardInfo = slot.Breeding.Card.GetCardInfo<BreedingCardInfo>();
                    var request = new BuyBreedingFodderRequest(slot.Breeding, breedingCardInfo.BreedingFodderPrice, _paymentService);
                    _paymentManager.ExecuteRequest(request);
                }
            }
        }

        /// <summary>
        /// Opens the shop on enclosure and enclosure object cards of the enclosure card's category,
        /// preselecting the waterhole template for this enclosure (card id 0 when there is none).
        /// It then publishes a zoom effect on the enclosure. A waterhole adds 5 to the breeding
        /// probability through VOBreeding.RefreshBoni.
        /// </summary>
        public void OnWaterholeClicked()
        {
            if(SelectedOverviewSlot.Selection != null)
            {
                VOBreedingSlot slot = SelectedOverviewSlot.Selection.Slot;
                var card = _cards.GetCard(slot.Breeding.Enclosure.GetModule<ParkObjectDataProvider>().CardId);
                var objectTemplate = _enclosureObjectFactory.GetTemplateByEnclosure(slot.Breeding.Enclosure.GetModule<GalsaNia.Quatatia.Park.EnclosureDataProvider>(), EnclosureObjectType.WATERHOLE);
                
                _bus.Publish(new Navigate(
                    this,
                    typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                    new ShopWindowAction()
                    {
                        Filter = new CardFilter(GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure | GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure_Object, card.category),
                        CardId = objectTemplate != null ? objectTemplate.card_id : 0
                    }, 
                    true
                ));

                ShowEffectMessage showEffectAction = new ShowEffectMessage(this, EffectType.ZoomEffect);
                showEffectAction.ZoomTarget = slot.Breeding.Enclosure;
                _bus.Publish(showEffectAction);
            }
        }
        
        /// <summary>
        /// Same flow as OnWaterholeClicked, but with the lair template; a lair adds 10 to the
        /// breeding probability.
        /// </summary>
        public void OnLairClicked()
        {
            if(SelectedOverviewSlot.Selection != null)
            {
                VOBreedingSlot slot = SelectedOverviewSlot.Selection.Slot;
                var card = _cards.GetCard(slot.Breeding.Enclosure.GetModule<ParkObjectDataProvider>().CardId);
                var objectTemplate = _enclosureObjectFactory.GetTemplateByEnclosure(slot.Breeding.Enclosure.GetModule<GalsaNia.Quatatia.Park.EnclosureDataProvider>(), EnclosureObjectType.LAIR);

                _bus.Publish(new Navigate(
                    this,
                    typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                    new ShopWindowAction
                    {
                        Filter = new CardFilter(GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure | GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure_Object, card.category),
                        CardId = objectTemplate != null ? objectTemplate.card_id : 0
                    },
                    true)
                );

                var zoomAction = new ShowEffectMessage(this, EffectType.ZoomEffect);
                zoomAction.ZoomTarget = slot.Breeding.Enclosure;
                _bus.Publish(zoomAction);
            }
        }

        public void OnUpgradeClicked()
        {
            // Enumerable.First throws InvalidOperationException when no slot is locked; otherwise
            // the first locked slot in the manager's order is bought.
            VOBreedingSlot firstLockedSlot = _manager.GetBreedingSlots().First(s => s.Locked);
            UnlockSlot(firstLockedSlot);
        }

        /// <summary>
        /// Re-checks Locked, so a slot that is already unlocked triggers no payment; success is
        /// handled in OnSlotBought.
        /// </summary>
        private void UnlockSlot(VOBreedingSlot slot)
        {
            if (slot != null && slot.Locked) 
            {
                var request = new GalsaNia.Quatatia.Modules.Breeding.Payment.BuyBreedingSlotRequest(slot, _paymentService);
                _paymentManager.ExecuteRequest(request);
            }
        }
        
        private void UpdateSelectedSlot(BreedingSlotViewModel vm)
        {
            SelectedOverviewSlot.Selection = vm;
        }

        /// <summary>
        /// Switches panels and resets what belongs to each. The overview untoggles every slot and
        /// clears the detail selection; card selection rebuilds the enclosure list and clears the
        /// chosen animal. The overview branch iterates _slotViewModels, so RefreshSlots must have
        /// run first.
        /// </summary>
        private void SetCurrentState(BreedingWindowState state)
        {
            _currentState = state;
            
            switch (state)
            {
                case BreedingWindowState.Overview:
                    BreedingOverview.gameObject.SetActive(true);
                    BreedingSelection.gameObject.SetActive(false);
                    
                    foreach(var vm in _slotViewModels)
                    {
                        vm.Toggle.value = false;
                    }
                    
                    UpdateSelectedSlot(null);
                    break;
                    
                case BreedingWindowState.CardSelection:
                    BreedingOverview.gameObject.SetActive(false);
                    BreedingSelection.gameObject.SetActive(true);

                    RefreshAnimalSelection();
                    UpdateSelectedAnimal(null);
                    break;
            }
        }
        
        /// <summary>
        /// Lists one entry for each enclosure whose breeding check returns anything but NoAnimals
        /// or NotEnoughAnimals. Entries in other non-Ok states are still shown, but
        /// UpdateSelectedAnimal refuses them. Card, duration and price all come from one grown
        /// animal of the enclosure.
        /// </summary>
        private void RefreshAnimalSelection()
        {
            var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
            
            var data = new System.Collections.Generic.List<BreedingSelectionData>();
            
            foreach (var enclosure in enclosures) 
            {    
                var breedingModule = enclosure.GetModule<EnclosureBreedingModule>();
                var breedingState = breedingModule.IsBreedingPossible();                            
                                
                if (breedingState != BreedingState.NoAnimals && breedingState != BreedingState.NotEnoughAnimals)
                {
                    var animal = enclosure.GetModule<EnclosureContainerModule>().GetAnyGrownAnimal();
                    var card = _cards.GetCard(animal.CardId);
                    
                    data.Add(new BreedingSelectionData(card, breedingState, animal.BreedingDuration, card.GetCardInfo<BreedingCardInfo>().BreedingPrice, enclosure));
                }               
            }
            
            // The provider takes the new list and is then handed to the swipe list config to
            // redraw.
            _pageContentProvider.UpdateData(data);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        /// <summary>
        /// Binds backend slots to the widgets by index: with 4 slots, widgets 0 to 3 get data and 4
        /// and 5 get null; with 8, the last two have no widget. Widgets are created under SlotsList
        /// on the first call only, with toggles that may all be off. The detail selection is
        /// cleared at the end, so a caller that wants to keep it must restore it.
        /// </summary>
        private void RefreshSlots(IEnumerable<VOBreedingSlot> slots)
        {
            if (_slotViewModels == null)
            {
                _slotViewModels = new BreedingSlotViewModel[SLOT_AMOUNT];
            
                for (int i = 0; i < SLOT_AMOUNT; i++) 
                {
                    GameObject go = NGUITools.AddChild(SlotsList.gameObject, SlotPrefab);
                    _slotViewModels[i] = go.GetComponent<BreedingSlotViewModel>();
                    _slotViewModels[i].Toggle.optionCanBeNone = true;
                    _slotViewModels[i].Toggle.value = false;
                }  
            }
            
            var slotCount = slots.Count();
            var arrSlots = slots.ToArray();
            
            for (int i = 0; i < SLOT_AMOUNT; i++) 
            {
                if(i < slotCount)
                {
                    _slotViewModels[i].Slot = arrSlots[i];
                }
                else
                {
                    _slotViewModels[i].Slot = null;
                }
            }
      
            UpdateSelectedSlot(null);
        }

        /// <summary>
        /// From card selection, close returns to the overview; only from the overview does it close
        /// the window.
        /// </summary>
        public override void OnCloseClicked ()
        {
            if (_currentState == BreedingWindowState.CardSelection)
            {
                SetCurrentState(BreedingWindowState.Overview);
            }
            else
            {
                base.OnCloseClicked ();
            }
        }
        
        /// <summary>
        /// Calls the base close directly, skipping the back-to-overview step, so the window closes
        /// from either state.
        /// </summary>
        private void CloseImmediatly()
        {
            base.OnCloseClicked ();
        }
        
        /// <summary>
        /// Each tick calls RefreshInterval on every slot view model and on the detail panel.
        /// </summary>
        protected override void OnTimerTick ()
        {
            base.OnTimerTick ();
            
            foreach (var slotVM in _slotViewModels)
            {
                slotVM.RefreshInterval();
            }

            if(SelectedOverviewSlot != null)
            {
                SelectedOverviewSlot.RefreshInterval();
            }
        }

        /// <summary>
        /// Notification callback that closes through the base close, so it closes even from card
        /// selection; the activeSelf check skips a window that is already inactive.
        /// </summary>
        private void OnClose(INotification not)
        {
            if (gameObject.activeSelf) 
            {
                base.OnCloseClicked();
            }
        }

        /// <summary>
        /// Goes through the overridden OnCloseClicked, so from card selection it only returns to
        /// the overview.
        /// </summary>
        private void OnClose()
        {
            if (gameObject.activeSelf)
            {
                OnCloseClicked();
            }
        }

        /// <summary>
        /// Closes, or leaves card selection, then opens the shop filtered on the breeding building
        /// card's type and category, preselecting that card by its tradable Id.
        /// </summary>
        private void GotoShop(INotification not)
        {
            OnCloseClicked();
            _bus.Publish(new Navigate(
                this,
                typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                new ShopWindowAction
            {
                Filter = new CardFilter(_buildingCard.type, _buildingCard.category),
                CardId = ((GalsaNia.Quatatia.Modules.Trade.ITradable)_buildingCard).Id
            },
                true)
                );
        }

        /// <summary>
        /// Swipe list callback that binds an entry to a recycled item; index is not used.
        /// </summary>
        private void UpdateAnimalSlot(BreedingSelectionSlotViewModel vm, BreedingSelectionData data, int index)
        {
            vm.Data = data;
        }

        /// <summary>
        /// Clears only the item's Card; Data keeps the old entry until the next UpdateAnimalSlot.
        /// </summary>
        private void ResetAnimalSlot(BreedingSelectionSlotViewModel vm, int index)
        {
            vm.Card = null;
        }
        
        /// <summary>
        /// A started breeding closes the window from either state.
        /// </summary>
        private void OnBreedingStarted(BreedingStartedMessage msg)
        {
            CloseImmediatly();
        }
        
        private void OnBreedingFinished(BreedingFinishedMessage msg)
        {
            CloseImmediatly();
        }

        /// <summary>
        /// RefreshSlots clears the selection, so it is saved first and put back. The saved view
        /// model is the same reused widget, now bound to whichever slot sits at its index.
        /// </summary>
        private void OnFodderBought(GalsaNia.Quatatia.Payment.Messages.PaymentSuccessMessage<BuyBreedingFodderResponse> message)
        {
            var oldSelection = SelectedOverviewSlot.Selection;
            RefreshSlots(_manager.GetBreedingSlots());
            UpdateSelectedSlot(oldSelection);
        }

        /// <summary>
        /// Same save and restore as OnFodderBought, after a slot purchase changes which slots are
        /// locked.
        /// </summary>
        private void OnSlotBought(GalsaNia.Quatatia.Payment.Messages.PaymentSuccessMessage<BuyBreedingSlotResponse> message)
        {
            var oldSelection = SelectedOverviewSlot.Selection;
            RefreshSlots(_manager.GetBreedingSlots());
            UpdateSelectedSlot(oldSelection);
        }
    }
}
