/*
 * Loads the player's employees and employee slots from the backend and puts worker entities into
 * the park for each occupied slot. Initialization is a chain: InitializeSelf requests the employee
 * list, its completion requests the slots, and the slot completion links each slot to its
 * employee, counts workers and marks the service initialized. Workers spawn only after the first
 * ParkMessage and only once the path network has a cell; without a cell, a flag makes the next
 * simulation update request the slots again. Payment success messages update the bought slot and
 * publish EmployeeSlotChanged, and an expired-employee backend notification becomes a popup that
 * offers a rehire.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Game.Entities;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Employees {
	public class EmployeeManager : InitializableService, IEmployeeManager, ISimulationListener {
		/// <summary>
		/// Backend notification type whose handler the constructor registers.
		/// </summary>
		public const int NOTIFICATION_BE_EMPLOYEE_EXPIRED = 210;

		/// <summary>
		/// Worker counts per type, rebuilt by RefreshEmployeeCounter, where an expert employee
		/// counts as three.
		/// </summary>
		private int _dustman;
		private int _keeper;
		private int _gardener;
		private int _cashiers;
		private List<IEmployee> _baseEmployees;
		private List<IEmployeeSlot> _employeeSlots;
		private EmployeeService _service;
		/// <summary>
		/// Ids of slots whose workers have already been spawned, so EnsureEntity adds each slot's
		/// workers only once; DeInitializeSelf clears it.
		/// </summary>
		private List<int> _slotsWithEntities;
		/// <summary>
		/// Set by the first ParkMessage; until then EnsureEntity spawns nothing.
		/// </summary>
		private bool _parkReady;
		private IBackendNotificationManager _notifications;
		private ICardManager _cards;
	    private WorkerFactory _workerFactory;
	    private readonly IInstanceManager _instanceManager;

		private EmployeePaymentService _paymentService;
		private IPaymentManager _payment;
	    /// <summary>
	    /// Set when spawning finds no path cell; UpdateSimulation clears it and requests the slots
	    /// again.
	    /// </summary>
	    private bool _employeeSpawnWaiting;
	    private ParkSimulator _parkSimulator;

		/// <summary>
		/// Constructor
		/// </summary>
		public EmployeeManager(IMessageBus messageBus,
								EmployeeService employeeService,
								WorkerFactory workerFactory,
								IInstanceManager instanceManager,
								ICardManager cards,
								IBackendNotificationManager notifications,
								EmployeePaymentService paymentService,
								IPaymentManager payment,
								ParkSimulator parkSimulator)
			: base(messageBus) {
			_service = employeeService;
		    _workerFactory = workerFactory;
		    _instanceManager = instanceManager;

			_paymentService = paymentService;
			_payment = payment;

			_parkSimulator = parkSimulator;

			_bus.Subscribe<ParkMessage>(OnParkMessage);

			_bus.Subscribe<PaymentSuccessMessage<BuyEmployeeSlotResponse>>(OnEmployeeSlotBought);
			_bus.Subscribe<PaymentSuccessMessage<BuyEmployeeResponse>>(OnEmployeeBought);

			_slotsWithEntities = new List<int>();
			_baseEmployees = new List<IEmployee>();
			_employeeSlots = new List<IEmployeeSlot>();

			_notifications = notifications;
			_cards = cards;
			// Card JSON with an employee_id above zero becomes an EmployeeCardInfo; any other card
			// gets null.
			cards.RegisterCardInfoHandler(delegate(JToken data)
			{
				if (data.Value<int>("employee_id") > 0)
				{
					EmployeeCardInfo info = EmployeeCardInfo.FromJToken(data);
					return info;
				}
				return null;
			});

			_notifications.AddNotificationHandler(NOTIFICATION_BE_EMPLOYEE_EXPIRED, delegate(VOBackendNotification notificatio)
			{
				// The employee is read from the whole params object, then the employee_price
				// sub-object is populated over it, and finally the id is taken from employee_id.
				VOEmployee employee = Converter.DeserializeObject<VOEmployee>(notificatio.Params.ToString());
				Converter.PopulateObject(employee, notificatio.Params["employee_price"].ToString());
				employee.Id = notificatio.Params.Value<int>("employee_id");

				// The buy button starts a purchase of the employee chosen in the popup, and the
				// second button opens the employee window. The Where filter on the user's cards
				// runs only when the popup enumerates FreeEmployees.
				return new NotificationConfig(typeof(EmployeeExpiredNotification), new NotificationButton[]
				                                                                  	{
				                                                                  		new NotificationButton(Loca.Get("alert_button_buy_employee"), OnBuyEmployeeSelected),
				                                                                  		new NotificationButton(Loca.Get("alert_button_goto_employees"), OnGotoEmployeesSelected)
				                                                                  	},
				                                      new EmployeeExpiredData()
				                                      {
				                                      	Content = Loca.Get("notification_employee_expired_text", "employee", Loca.Get("employee_" + employee.Name)),
														Title = Loca.Get("notification_employee_expired_title"),
														Id = notificatio.Id,
														Employee = employee,
														EmployeeSlot = new VOEmployeeSlot()
														{
															Id = notificatio.Params.Value<int>("employee_slot"),
															Locked = false
														},
														BaseEmployees = _baseEmployees,
														FreeEmployees = _cards.GetUserCards().Where(card => card.type == CardType.Employee)
				                                      });
			});
		}

		public override InitPriority Priority
		{
			get { return InitPriority.HIGH; }
		}

		/// <summary>
		/// Hooks both service completions before the first request is queued, so the response
		/// reaches getEmployees_OnComplete.
		/// </summary>
		protected override void InitializeSelf()
		{
		    _parkSimulator.RegisterSimulationListener(this);

			_service.getEmployees.OnComplete += getEmployees_OnComplete;
			_service.getEmployeeSlots.OnComplete += getEmployeeSlots_OnComplete;
			_service.GetEmployees();
		}

		private void OnBuyEmployeeSelected(INotification notification)
		{
			// Does nothing when no employee was chosen in the popup. The slot comes from the data
			// built by the notification handler in the constructor.
			EmployeeExpiredNotification employeeNotification = notification as EmployeeExpiredNotification;

			if (employeeNotification.SelectedEmployee != null)
			{
				EmployeeExpiredData data = employeeNotification.GetData() as EmployeeExpiredData;
				BuyEmployeeRequest request = new BuyEmployeeRequest(data.EmployeeSlot, employeeNotification.SelectedEmployee, _paymentService, _cards);
				_payment.ExecuteRequest(request);
			}
		}

		private void OnGotoEmployeesSelected(INotification notification)
		{
			_bus.Publish<Navigate>(new Navigate(this, typeof(Scripts.EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
		}

		/// <summary>
		/// Clearing the spawned-slot list means that after a later initialization, EnsureEntity
		/// adds workers for every occupied slot again.
		/// </summary>
		protected override void DeInitializeSelf()
		{
			_service.getEmployees.OnComplete -= getEmployees_OnComplete;
			_service.getEmployeeSlots.OnComplete -= getEmployeeSlots_OnComplete;
		    _parkSimulator.DeregisterSimulationListener(this);
			_slotsWithEntities.Clear();
		}

		/// <summary>
		/// Only the first ParkMessage has an effect. It spawns workers for slots that loaded before
		/// the park was ready, because EnsureEntity skipped them then.
		/// </summary>
		private void OnParkMessage(ParkMessage message) {
			if (_parkReady)
				return;

			_parkReady = true;
			foreach (IEmployeeSlot each in _employeeSlots) {
				EnsureEntity(each);
			}
		}

		public IEmployee GetEmployee(int id) {
			return _baseEmployees.Find(employee => employee.Id == id);
		}

		public IEmployeeSlot GetEmployeeSlot(int id) {
			return _employeeSlots.Find(slot => slot.Id == id);
		}

		public IEnumerable<IEmployeeSlot> GetEmployeeSlots() {
			return _employeeSlots;
		}

		public IEnumerable<IEmployee> GetEmployees() {
			return _baseEmployees;
		}

		/// <summary>
		/// Recounts workers from the occupied slots and ignores types outside the four cases.
		/// Example: an expert gardener plus a normal gardener gives _gardener = 3 + 1 = 4.
		/// </summary>
		private void RefreshEmployeeCounter() {
			_dustman = 0;
			_keeper = 0;
			_gardener = 0;
			_cashiers = 0;

			foreach (IEmployeeSlot slot in _employeeSlots) {
				if (slot.Employee != null) {
					int amount = slot.Employee.Quality == EmployeeQuality.QUALITY_EXPERT ? 3 : 1;
					switch (slot.Employee.Type) {
						case EmployeeType.TYPE_TRASH:
							_dustman += amount;
							break;
						case EmployeeType.TYPE_PLANT:
							_gardener += amount;
							break;
						case EmployeeType.TYPE_CARE:
							_keeper += amount;
							break;
						case EmployeeType.TYPE_CASHIER:
							_cashiers += amount;
							break;
					}
				}
			}
		}

		#region Service handling
		/// <summary>
		/// Replaces the employee list. Only during initialization does it go on to request the
		/// slots, so a later employee refresh leaves the slots alone.
		/// </summary>
		private void getEmployees_OnComplete(List<VOEmployee> result) {
			_baseEmployees = result.Cast<IEmployee>().ToList();
			if (!IsInitialized)
				_service.GetEmployeeSlots();
		}

		#endregion

		/// <summary>
		/// Each slot with an employee id gets its employee from _baseEmployees, which must already
		/// be loaded; an unknown id gives null. This handler also runs for the request made by
		/// UpdateSimulation, which replaces the slot objects. IsInitializedSelf is set last, after
		/// the counters.
		/// </summary>
		private void getEmployeeSlots_OnComplete(List<VOEmployeeSlot> result) {
			_employeeSlots = result.Cast<IEmployeeSlot>().ToList();
			foreach (IEmployeeSlot slot in _employeeSlots) {
				if (slot.EmployeeId != null) {
					slot.Employee = GetEmployee(slot.EmployeeId.Value);
					EnsureEntity(slot);
				}
			}
			RefreshEmployeeCounter();
			IsInitializedSelf = true;
		}

		/// <summary>
		/// End of the payment process for employee
		/// </summary>
		/// <param name="message">Payment success message</param>
		private void OnEmployeeBought(PaymentSuccessMessage<BuyEmployeeResponse> message) {
			// The response slot's data is copied into the local slot. Its employee id must be set,
			// because casting a null int? throws. Removing the slot id from the spawned set lets
			// EnsureEntity spawn the new hire's workers.
			IEmployeeSlot slot = GetEmployeeSlot(message.Response.UpdatedSlot.Id);
			slot.Update(message.Response.UpdatedSlot);
			slot.Employee = GetEmployee((int)slot.EmployeeId);
			RefreshEmployeeCounter();
			_slotsWithEntities.Remove(slot.Id);
			GameEntity entity = EnsureEntity(slot);
			_bus.Publish(new EmployeeSlotChanged(this, slot));

			// The spawn effect targets the last worker EnsureEntity created, or null when it
			// spawned none.
			ShowEffectMessage effectMessage = new ShowEffectMessage(this, EffectType.SpawnEmployeeEffect);
			effectMessage.Employee = entity;
			_bus.Publish(effectMessage);
		}

		/// <summary>
		/// End of the payment process for employee slot
		/// </summary>
		/// <param name="message">Payment success message</param>
		private void OnEmployeeSlotBought(PaymentSuccessMessage<BuyEmployeeSlotResponse> message) {
			// Only the slot data changes here; workers are added when an employee is bought for
			// the slot.
			IEmployeeSlot slot = GetEmployeeSlot(message.Response.UnlockedSlot.Id);
			slot.Update(message.Response.UnlockedSlot);
			_bus.Publish(new EmployeeSlotChanged(this, slot));
		}

        /// <summary>
        /// Spawns the workers for one occupied slot and returns the last one created. It does
        /// nothing before the park is ready or for an empty slot. With no path cell yet, it sets
        /// the waiting flag and returns null. A slot already in _slotsWithEntities is skipped and
        /// returns null, so repeated calls add no duplicates. Example: an expert keeper gives three
        /// worker.keeper entities, each added to the current instance and moved to a random path
        /// cell.
        /// </summary>
        private GameEntity EnsureEntity(IEmployeeSlot slot)
        {
            GameEntity character = null;

            if (!_parkReady || null == slot.Employee)
            {
                return null;
            }

            if (null == _instanceManager.Own.PathNetwork.GetRandomCell())
            {
                _employeeSpawnWaiting = true;
                return null;
            }

            int slotId = slot.Id;
            if (!_slotsWithEntities.Contains(slotId))
            {
                int amount = 1;
                if (slot.Employee.Quality == EmployeeQuality.QUALITY_EXPERT)
                    amount = 3;
                string objectId = GetGameObjectId(slot.Employee.Type);
                for (int i = 0; i < amount; i++)
                {
                    GameEntity worker = _workerFactory.CreateEntity(objectId, _instanceManager.Own.PathNetwork);
                    _instanceManager.Current.EntityManager.AddEntity(worker);
                    _workerFactory.MoveCharacterToRandomPathCell(worker);
                    character = worker;
                }
                
                _slotsWithEntities.Add(slotId);
            }

            return character;
        }

		/// <summary>
		/// Maps an employee type to the worker object id used by the factory; any other type gives
		/// null.
		/// </summary>
		private string GetGameObjectId(string type) {
			switch (type) {
				case EmployeeType.TYPE_TRASH: return "worker.dustman";
				case EmployeeType.TYPE_PLANT: return "worker.gardener";
				case EmployeeType.TYPE_CARE: return "worker.keeper";
				case EmployeeType.TYPE_CASHIER: return "worker.cashier";
			}

			return null;
		}

	    public void AdvanceSimulation(ParkState state)
	    {
	        
	    }

	    /// <summary>
	    /// Retries spawning after a missing path cell by requesting the slots again, since the slot
	    /// completion calls EnsureEntity. The flag is cleared first, so each wait sends only one
	    /// request.
	    /// </summary>
	    public void UpdateSimulation()
	    {
            if (_employeeSpawnWaiting)
            {
                _employeeSpawnWaiting = false;
                _service.GetEmployeeSlots();
            }
	    }
	}
}
