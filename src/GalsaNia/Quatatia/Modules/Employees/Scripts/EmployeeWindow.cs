/*
 * Lists the park's employee slots in a swipe list and handles taps on them. Tapping a locked empty
 * slot buys it through the payment manager. Tapping an unlocked empty slot opens an employee
 * selection popup whose confirm button buys the chosen employee for that slot. Services are
 * fetched in registerServices, and the admin building card is looked up in OnAwake. Init then
 * subscribes to EmployeeSlotChanged, shows an unlock popup if the park cannot administer
 * employees, and fills the list. Slot changes published on the bus are patched into the visible
 * slot view models by id.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeWindow : BaseWindow
    {
        public SwipeListConfig EmployeeSlotsConfig;
        /// <summary>
        /// Created once on the first RefreshSlots and reused on later refreshes.
        /// </summary>
        private SwipeListContentProvider<EmployeeSlotViewModel, IEmployeeSlot> _employeeSlotProvider;

        /// <summary>
        /// Remembered when the selection popup opens, so OnOkClicked knows which slot to buy the
        /// employee for.
        /// </summary>
        private IEmployeeSlot _selectedSlot;

        private IEmployeeManager _manager;
        private IPaymentManager _payment;
        private ICardManager _cards;
        private IParkManager _parkManager;
        private EmployeePaymentService _paymentService;
        private IFactoryManager _factoryManager;
        /// <summary>
        /// Card of the building template of type "special_admin". Both the unlock popup and the
        /// shop navigation use it.
        /// </summary>
        private ICard _buildingCard;

        public override void OnAwake()
        {
            base.OnAwake();

            // Needs _factoryManager and _cards already set by registerServices; otherwise these
            // calls dereference null.
            var factory = _factoryManager.GetFactory<BuildingFactory>();
            _buildingCard = _cards.GetCard(factory.GetTemplateByType("special_admin").card_id);
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IEmployeeManager>();
            _payment = _serviceLocator.GetService<IPaymentManager>();
            _paymentService = _serviceLocator.GetService<EmployeePaymentService>();
            _cards = _serviceLocator.GetService<ICardManager>();
            // Uses the player's own instance's park manager, whose ParkData decides in CheckRights
            // whether the window may be used.
            _parkManager = _serviceLocator.GetService<IInstanceManager>().Own.ParkManager;
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
        }

        protected override void Init()
        {
            base.Init();
            // Registered for cleanup, so the subscription is removed together with the window.
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeSlotChanged>(OnEmployeeSlotChanged));

            CheckRights();

            // Runs even when CheckRights has shown the unlock popup, so the list is filled behind
            // it.
            RefreshSlots();
        }

        private void CheckRights()
        {
            // Without administration rights a popup offers two ways out: open the shop at the
            // admin building, or go back. The popup's own close callback also closes the window.
            if (!_parkManager.ParkData.CanAdminister)
            {
                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof (StandardNotification),
                    new[]
                    {
                        new NotificationButton(Loca.Get("alert_button_shop_goto_special_buildings"), GotoShop),
                        new NotificationButton(Loca.Get("alert_button_back"), OnClose)
                    },
                    new StandardNotificationData()
                    {
                        Title = Loca.Get("popup_unlock_feature_title"),
                        Content = Loca.Get("employees_unlock_feature", new[] { "requirement", _buildingCard.Translation }),
                        OnClose = OnClose, 
                        Card = _buildingCard
                    })));
            }
        }

        void OnClose(INotification not)
        {
            // Closes the window only while its GameObject is still active. Closing the popup after
            // the window has gone therefore does nothing more.
            if (gameObject.activeSelf)
                OnCloseClicked();
        }

        void GotoShop(INotification not)
        {
            OnCloseClicked();
            // Opens the shop filtered to the admin building card's type and category, with that
            // card preselected by id.
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ShopWindowAction()
            {
                Filter = new CardFilter(_buildingCard.type, _buildingCard.category),
                CardId = _buildingCard.Id
            }, true));
        }

        private void RefreshSlots()
        {
            if (_employeeSlotProvider == null)
            {
                _employeeSlotProvider = new SwipeListContentProvider<EmployeeSlotViewModel, IEmployeeSlot>(
                    EmployeeSlotsConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }
            // Pushes the manager's current slots into the provider, then hands the provider to the
            // list config so it redraws.
            _employeeSlotProvider.UpdateData(_manager.GetEmployeeSlots());
            EmployeeSlotsConfig.UpdateDataProvider(_employeeSlotProvider);
        }

        private void UpdateSlot(EmployeeSlotViewModel vm, IEmployeeSlot slot, int index)
        {
            // Binding a slot to an item view model; ResetSlot clears it so recycled items show
            // nothing.
            vm.Slot = slot;
        }

        private void ResetSlot(EmployeeSlotViewModel vm, int index)
        {
            vm.Slot = null;
        }

        public void OnEmployeeSlotSelected(UnityEngine.GameObject go)
        {
            // The tapped GameObject must carry a Binder whose view model is an
            // EmployeeSlotViewModel.
            var vm = go.GetComponent<Binder>().GetViewModel();
            var employeeVm = vm as EmployeeSlotViewModel;

            // Locked and empty leads to buying the slot. Unlocked and empty opens employee
            // selection. An occupied slot gets no action.
            if (!employeeVm.IsOccupied && employeeVm.IsLocked)
            {
                BuyEmployeeSlotRequest request = new BuyEmployeeSlotRequest(employeeVm.Slot, _paymentService);
                _payment.ExecuteRequest(request);
            }
            else if (!employeeVm.IsOccupied && !employeeVm.IsLocked)
            {
                _selectedSlot = employeeVm.Slot;

                var okLoca = Loca.Get("alert_button_buy_employee");

                // The popup gets all employees from the manager, plus the user's cards of type
                // Employee as the free choices. Cancel has no handler.
                _bus.Publish(new ShowPopupMessage( this, typeof ( EmployeeSelectionNotification ),
                    new[]
                    {
                        new NotificationButton(okLoca, OnOkClicked ),
                        new NotificationButton( Loca.Get("alert_button_cancel"), null ) 
                    },
                    new EmployeeSelectionData()
                    {
                        Employees = _manager.GetEmployees(),
                        FreeEmployees = _cards.GetUserCards().Where(card => card.type == CardType.Employee)
                    }));
            }
        }

        private void OnOkClicked( INotification not )
        {
            // The callback's notification is expected to be the EmployeeSelectionNotification
            // opened above; its chosen employee is bought for _selectedSlot.
            var selection = not as EmployeeSelectionNotification;
            BuyEmployeeRequest request = new BuyEmployeeRequest( _selectedSlot, selection.SelectedEmployee, _paymentService, _cards );
            _payment.ExecuteRequest( request );
        }

        private void OnEmployeeSlotChanged( EmployeeSlotChanged message )
        {
            // Only view models currently holding a slot are checked. Any whose slot id matches
            // gets the new slot object, which refreshes that item.
            var vms = _employeeSlotProvider.GetComponents();
            foreach (var vm in vms)
            {
                if(vm.Slot != null && vm.Slot.Id == message.ChangedSlot.Id)
                    vm.Slot = message.ChangedSlot;
            }
        }
    }
}
