/*
 * Entity module for the park entrance that accumulates park income in the park data, shows a
 * collect pin once enough money is stored, and sends a collectPark action to the server when the
 * player collects. Income arrives from two places: AdvanceSimulation adds capped simulation
 * income, and the ParkMoneyAddedMessage subscription adds amounts from the bus. Both refresh the
 * pin, and the context menu offers a collect button that is enabled by the same threshold
 * constant. Collecting resets the local money at once and counts successful server results in
 * statistics.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.WebServices;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park
{
    public class ParkEntranceModule : IDisposable, IGameEntityModule, IContextMenuImageProvider, IContextMenuNameProvider,
                                      IContextMenuButtonProvider, ISimulationListener, IPinActionHandler, IStaticEntity,
                                      IExecutionBatchTarget
    {
		/// <summary>
		/// Incremented for each constructed module and decremented in the finalizer.
		/// </summary>
		public static int InstanceCount = 0;
		
		private readonly IMessageBus _bus;
		private readonly ExecutionBatchManager _executionBatchManager;
		private readonly IGameConstants _gameConstants;
		private readonly ISoundManager _soundManager;
		private readonly IStatistics _statistcs;
		private readonly MessageSubscriptionToken _token;
		private readonly IUserManager _userManager;
		/// <summary>
		/// The park data object passed in; this module reads and writes its Money field directly.
		/// </summary>
		private readonly VOPark data;
		private bool _disposed;
		private string _imageName = "cash_register";
		private float _maxScale = 2f;
	    private CellSet _occupiedCells = new CellSet(0,0,0,0);

		private const string MoneyPin = "collect";
		
		/// <summary>
		/// Services are resolved from ServiceLocator, so they must be registered before the module
		/// is built; the subscription token is kept for Dispose.
		/// </summary>
		public ParkEntranceModule(VOPark parkData)
		{
			_executionBatchManager = ServiceLocator.Instance.GetService<ExecutionBatchManager>();
			_gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
			_soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_statistcs = ServiceLocator.Instance.GetService<IStatistics>();
			_userManager = ServiceLocator.Instance.GetService<IUserManager>();
			data = parkData;
			_token = _bus.Subscribe<ParkMoneyAddedMessage>(OnParkMoneyChanged);
			InstanceCount++;
		}
		
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			ContextMenuButton.ContextMenuButtonClicked disable = OnDisabledCollectMoney;
			// The button is enabled when Money is at least park_money_pin_cap, and the tooltip key
			// gets an _inactive suffix otherwise; with a cap of 500 and 300 money, the button is
			// disabled and taps go to OnDisabledCollectMoney.
			yield return
				new ContextMenuButtonConfig(string.Empty, MoneyPin, OnCollectMoney,
				                            data.Money >= _gameConstants.GetNumber("park_money_pin_cap"),
				                            Loca.Get("tt_context_menu_park_collect_money" +
				                                     (data.Money >= _gameConstants.GetNumber("park_money_pin_cap")
					                                     ? string.Empty
					                                     : "_inactive"), "amount", data.Money + string.Empty, "cap",
				                                     _gameConstants.GetNumber("park_money_pin_cap") + string.Empty), true,
				                            -1f, disable);
		}
		
		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			List<ContextMenuBaseButtonConfig> configs = new List<ContextMenuBaseButtonConfig>
			{
				new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, true),
				new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, true),
				new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, true)
			};

			return configs;
		}

		public string ImageName
		{
			get { return _imageName; }
			set { _imageName = value; }
		}

		public float MaxScale
		{
			get { return _maxScale; }
			set { _maxScale = value; }
		}
		
		public string GetName()
		{
			return Loca.Get("zoo_default_name", "username", _userManager.User.Username);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Only a collectPark result increments the collected_money_park statistic; other actions
        /// are ignored.
        /// </summary>
        public virtual void ActionDone(ExecutionBatchResult result)
        {
	        if (result.action == "collectPark") 
			{	
				_statistcs.IncrementStat("collected_money_park", 1);				
			}
        }

		public GameEntity GetEntity()
		{
			return Owner;
		}
		
		public void ActionFailed(ExecutionBatchResult result)
		{
			
		}
		
		public GameEntity Owner { get; set; }
		
		public void CommitPinAction(string pinName)
		{
			// Only the collect pin name triggers collection; other pin names do nothing.
			switch(pinName) 
			{
				case MoneyPin: CollectMoney();
					break;
			}
		}

		/// <summary>
		/// do nothing required here
		/// </summary>
		public void UpdateSimulation()
		{
		}

		public void AdvanceSimulation(ParkState state)
		{
			// Money is clamped to (Expansions + 1) times park_money_cap: with a cap of 1000 and 2
			// expansions the ceiling is 3000, so 2900 money plus 200 income gives 3000.
			float cap = _gameConstants.GetNumber("park_money_cap");
			data.Money = (int)Math.Min((data.Expansions + 1) * cap, data.Money + state.ParkIncome);
			UpdateMoneyPinDisplay();

		}

        public CellSet OccupiedCells {
            get { return _occupiedCells; }
            set { _occupiedCells = value; }
        }

		~ParkEntranceModule()
		{
			// The finalizer passes false, so the bus subscription token is not disposed on this
			// path.
			this.Dispose (false);
			InstanceCount--;
		}
		
		/// <summary>
		/// Called after money is changed
		/// </summary>
		private void OnParkMoneyChanged(ParkMoneyAddedMessage parkMoneyAdded)
		{
			// Adds the bus amount directly, without the cap that AdvanceSimulation applies.
			data.Money += parkMoneyAdded.Amount;
			UpdateMoneyPinDisplay();
		}
		
		/// <summary>
		/// Show or hide pin if money amount if > or < park_money_pin_cap. 
		/// </summary>
		private void UpdateMoneyPinDisplay()
		{
			// Nothing happens if Owner has no PinModule; the threshold scales with expansions, so
			// a pin cap of 100 with 1 expansion shows the pin from 200 money.
			if(Owner.HasModule(typeof(PinModule)))
			{
				float adjustedCap = (data.Expansions + 1) * _gameConstants.GetNumber("park_money_pin_cap");
				
				if(data.Money >= adjustedCap)
				{
					Owner.GetModule<PinModule>().ShowPin(MoneyPin, 1);
				}
				else
				{
					Owner.GetModule<PinModule>().HidePin(MoneyPin);
				}
			}
		}
		
		/// <summary>
		/// Called when player taps a disabled collect pin button (i.e. there's no money to show in the pin)
		/// </summary>
		private void OnDisabledCollectMoney(ContextMenuButton button)
		{
			if(data.Money < _gameConstants.GetNumber("park_money_pin_cap")) // just to be 100% sure we don't collect if there's no / not enough money
			{
				ShowInsufficientMoneyPopup();
			}
		}

		private void OnCollectMoney(ContextMenuButton button)
		{
			// Rechecks the threshold at tap time instead of relying on the button's state.
			if(data.Money >= _gameConstants.GetNumber("park_money_pin_cap"))
			{
				CollectMoney();
			}
			else
			{
				ShowInsufficientMoneyPopup();
			}
		}
		
		private void ShowInsufficientMoneyPopup()
		{
			string text = Loca.Get("tt_context_menu_park_collect_money" +
			                       (data.Money >= _gameConstants.GetNumber("park_money_pin_cap") ? string.Empty : "_inactive"),
								   "amount", data.Money + string.Empty, "cap",
			                       _gameConstants.GetNumber("park_money_pin_cap") + string.Empty, "extend:", "#");
			// The text before the first '#' becomes the title and the next piece becomes the
			// content; with no '#' the content is empty.
			string[] split = text.Split('#');

			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
				new[]
				{
					new NotificationButton(Loca.Get("alert_button_ok"), null)
				}, new StandardNotificationData
				{
					Title = split[0],
					Content = split.Length > 1 ? split[1] : string.Empty,
					Icon = "collectMoney"
				})));
		}
		
		/// <summary>
		/// Called when player taps collect pin button
		/// </summary>
		public void CollectMoney()
		{
			// Requires a PinModule on Owner, since GetModule is used here without the HasModule
			// check.
			Owner.GetModule<PinModule>().HidePin(MoneyPin);
			
			_soundManager.PlaySound("kaching_sound");

			Dictionary<string,object> args = new Dictionary<string,object>
			{
				{ "action", "collectPark" },
				{ "id", data.id }
			};
			
			Cell cell = Owner.Spatial.Cell;
			
			// The collect action is queued on the lazy batch with the park id at the entrance
			// cell, and ActionDone counts it when the result comes back.
			_executionBatchManager.LazyBatch.AddBatchActionForEntity(this, cell.X, cell.Y, args);

			cell = Owner.GetModule<PinModule>().GetPinCell();
			// The effect appears at the pin cell; Money is multiplied by 100, floored to an int,
			// then integer-divided by 100, so it shows as a whole number, e.g. 1234 stays 1234.
			_bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect) 
			{ 
				Amount = (int)Math.Floor(data.Money * 100d) / 100, 
				GameCell = cell
			});
			
			data.Money = 0; // done client-side (before server knows so it seems quicker), reset for next time
		}

		public void Dispose(bool explicitCall)
		{
			// Repeated calls return early, and only an explicit call disposes the
			// ParkMoneyAddedMessage subscription.
			if(_disposed) 
			{
				return;
			}
			
			if(explicitCall) {
				_token.Dispose();
			} 
			
			_disposed = true;
		}
	}
}
