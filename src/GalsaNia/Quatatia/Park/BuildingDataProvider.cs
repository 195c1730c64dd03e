/*
 * Adapts one park building's template and live record to the game's menus, jobs, pins and
 * simulation, and queues its server actions. Each simulation tick, AdvanceSimulation adds trash or
 * money to the record and shows a pin once a threshold is passed. Clicking a pin, the context-menu
 * button or a worker job then calls CollectMoney or EmptyDustbin, which queue a lazy batch action
 * and reset the stored value. When the result returns, ActionDone counts it in the statistics.
 * UpdateSimulation watches the construction flag and unlocks park features once a unique building
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

namespace GalsaNia.Quatatia.Park
{
	public class BuildingDataProvider : ParkObjectDataProvider<VOBuildingTemplate, VOBuilding>, IFriendJobProvider, IJobProvider, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler
	{
		#region static
		/// <summary>
		/// Raised in the constructor and lowered in the finalizer, so it counts instances created
		/// and not yet finalized.
		/// </summary>
		public static int InstanceCount = 0;
		#endregion

		#region collections
		public const string MoneyPin = "collect";
		public const string WastePin = "dispose_waste";
		#endregion

		#region IDataProvider
		public override void ActionDone(ExecutionBatchResult result)
		{
			base.ActionDone(result);

			// Stats are counted here, when the batch result comes back, not when CollectMoney or
			// EmptyDustbin queue the action.
			if (result.action == "collectBuilding")
			{
				_statistics.IncrementStat("collected_money", 1);
			}
			if (result.action == "emptyDustbin")
			{
				_statistics.IncrementStat("trashcans_emptied", 1);
			}
		}
		#endregion

		#region instance data
		public BuildingType BuildingType
		{
			get { return this.template.building_type; }
		}
		#endregion

		#region private vars
		private IMessageBus _bus;
		private IStatistics _statistics;
		private IPaymentManager _paymentManager;
		private ParkPaymentService _paymentService;
		private IGameConstants _gameConstants;
		private IInstanceManager _instanceManager;

		/// <summary>
		/// Construction flag as of the last UpdateSimulation call; it lets that method see the
		/// change from under construction to done.
		/// </summary>
		private bool _lastUnderConstruction;
		/// <summary>
		/// Set once so the unique-building unlock runs no more than once per instance.
		/// </summary>
		private bool _finished;
		#endregion
        
		public BuildingDataProvider(GameEntity owner, VOBuildingTemplate template, VOBuilding deco, ExecutionBatchManager executionBatchManager)
			: base(owner, template, deco, GameEntityTypeZoo.BUILDINGS, executionBatchManager)
		{
			this.removalAction = "removeBuilding";
			this.updateAction = "updateBuilding";
			this.createAction = "createBuilding";

			InstanceCount++;

			_statistics = ServiceLocator.Instance.GetService<IStatistics>();
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
			_paymentService = ServiceLocator.Instance.GetService<ParkPaymentService>();
			_gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
			_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

			// Seeded from the record so a building that is already finished when loaded is not
			// treated as just finished.
			_lastUnderConstruction = data.UnderConstruction;
		}

		/// <summary>
		/// Buttons are produced lazily, so each enumeration reads the current money, fillage and
		/// construction state.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			bool constructing = data.UnderConstruction;

			if(!constructing)
			{
				if (BuildingType == BuildingType.ADMINISTRATION)
				{
					yield return new ContextMenuButtonConfig(string.Empty, "b_worker_n", OpenAdministration, true, Loca.Get("tt_context_menu_building_admin"));
				}
				if (BuildingType == BuildingType.TRANSPORT)
				{
					yield return new ContextMenuButtonConfig(string.Empty, "swap_icon_small_blue", OpenTrade, true, Loca.Get("tt_context_menu_building_trade"));
				}
				if (BuildingType == BuildingType.BREEDING)
				{
					yield return new ContextMenuButtonConfig(string.Empty, "züchten_n", OpenBreeding, true, Loca.Get("tt_context_menu_building_breed"));
				}
				if(BuildingType == BuildingType.SHOP || BuildingType == BuildingType.TOILET)
				{
					const int minimumCollect = 5;
					// The cap is the smaller of income*100 and 5, e.g. income 0.02 gives 2 and
					// income 1 gives 5.
					var cap = Mathf.Min(template.income*100f, minimumCollect); // mind. 1€/h => 1c/min => 5c/5min cap
					// The button is enabled at 100 or more, or at the cap; OnCollectMoney checks
					// only the cap.
					yield return new ContextMenuButtonConfig(string.Empty, MoneyPin, OnCollectMoney, (data.money >= 100 || data.money >= cap), Loca.Get("tt_context_menu_building_collect_money", "amount", data.money + string.Empty), true, -1, OnCollectMoney);
				}
				if (BuildingType == BuildingType.TRASH)
				{
					yield return new ContextMenuButtonConfig(string.Empty, "icon_emptyCan_n", OnEmptyDustbin, data.fillage > 0, Loca.Get("tt_context_menu_building_empty_dustbin"));
				}
			}
			else
			{
				float hourCap = _gameConstants.GetNumber("finish_building_hour_cap");
				float hourCapIncrease = _gameConstants.GetNumber("finish_building_hour_cap_increase");
				// Remaining construction time is rounded up to whole hours, e.g. 5400 seconds
				// gives 2; with no completion time it is 0.
				float hourDiff = data.CompletionTime != null ? (float) System.Math.Ceiling(data.CompletionTime.GetRemainingSeconds()/60f/60) : 0;

				// This price must match the one OnFinish charges, since the tooltip shows it
				// before the purchase. Example: base 10, 2 hours left, hour cap 4 and increase 5
				// give 10 + ceil(0.5)*5 = 15.
				IPrice basePrice = _paymentManager.GetBuyOption("finish_building_fee");
				var price = new VOPrice
				{
					Price = (int) (basePrice.Price + System.Math.Ceiling(hourDiff/hourCap) * hourCapIncrease),
					Currency = basePrice.Currency
				};

				yield return new ContextMenuButtonConfig(string.Empty, "fertigstellen_n", OnFinish, true, Loca.Get("tt_context_menu_construction_complete", "amount", "" + price.Price, "currency", Loca.Get("currency_" + price.Currency.ToString().ToLower())));
			}
		}

		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			var list = new List<ContextMenuBaseButtonConfig>();
			// The text prefix depends on whether a ConstructionModule is attached, not on the
			// record's construction flag.
			var isUnderConstruction = Owner.GetModule<ConstructionModule>() != null;
			var descriptionPrefix = isUnderConstruction ? "construction" : "building";
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_" + descriptionPrefix + "_inventory", true));
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, "tt_context_menu_" + descriptionPrefix + "_move", true));
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "tt_context_menu_" + descriptionPrefix + "_flip", true));
			return list;
		}

		#region IFriendJobs

		public IEnumerable<FriendTask> GetPotentialFriendJobs()
		{
			if (BuildingType == BuildingType.TRASH)
			{
				yield return new FriendTask(WastePin, Owner, _bus, new EffectConfig { EffectType = EffectType.CollectTrash }, PlayDustbinSound);
			}
		}
		#endregion

		#region IJobProvider
		/// <summary>
		/// Gives a unit step toward the nearest occupied cell, each axis clamped to -1, 0 or 1.
		/// Example: from (2,5) toward a closest cell at (7,3) it returns (1,-1).
		/// </summary>
		public Cell GetJobDirection(Cell directionFrom)
		{
			var targetCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
			var offsetX = targetCell.X - directionFrom.X;
			var offsetY = targetCell.Y - directionFrom.Y;
			if (offsetX != 0)
			{
				offsetX = offsetX < 0 ? -1 : 1;
			}
			if (offsetY != 0)
			{
				offsetY = offsetY < 0 ? -1 : 1;
			}
			return Cell.GetCell(offsetX, offsetY);
		}

		public bool HasJob(JobType jobType)
		{
			if (Owner == null) { return false; }

			// Trash collecting depends only on fillage, not on the building type.
			if (jobType == JobType.TrashCollecting) { return IsFilledEnoughForPin(); }

			if (jobType == JobType.Wastebins && BuildingType == BuildingType.TRASH) { return true; }
			if (jobType == JobType.Toilets && BuildingType == BuildingType.TOILET) { return true; }
			if (jobType == JobType.Souvenirs && BuildingType == BuildingType.SOUVENIR) { return true; }
			if (jobType == JobType.Food && BuildingType == BuildingType.FOOD) { return true; }
			if (jobType == JobType.Cashier )
			{
				// Because BuildingType treats SHOP as equal to FOOD and SOUVENIR, these checks
				// also match across those types.
				if (BuildingType == BuildingType.SHOP || BuildingType == BuildingType.SOUVENIR || BuildingType == BuildingType.TOILET || BuildingType == BuildingType.FOOD)
				{
					return HasEnoughMoneyForPin();
				}
			}
			return false;
		}

		public void DoJob(JobType jobType)
		{
			// The threshold is checked again because a job may run after a pin click has already
			// emptied the building.
			if (JobType.TrashCollecting == jobType && IsFilledEnoughForPin())
			{
				EmptyDustbin();
			}
			if (JobType.Cashier == jobType)
			{
				if (HasEnoughMoneyForPin())
				{
					CollectMoney();
				}
			}
		}
		#endregion

		#region IPinActionHandler
		public void CommitPinAction(string pinName)
		{
			// Pin names other than the two constants are ignored.
			switch (pinName)
			{
				case MoneyPin:
					CollectMoney();
					break;
				case WastePin:
					EmptyDustbin();
					break;
			}
		}
		#endregion

		#region ISimulation
		/// <summary>
		/// It must run every tick so that _lastUnderConstruction keeps up with the record;
		/// otherwise a finish could be missed or seen late.
		/// </summary>
		public void UpdateSimulation()
		{
			if (!_finished && _lastUnderConstruction && !data.UnderConstruction)
			{
				_finished = true;

				if(BuildingType == BuildingType.ADMINISTRATION || BuildingType == BuildingType.BREEDING || BuildingType == BuildingType.TRANSPORT)
				{
					// enable unique building
					var dict = new Dictionary<string, object>
					{
						{ "action", "uniqueBuildingFinished" },
						{ "id", data.id },
					};
					// The immediate batch is used here, unlike the lazy batch used for collecting,
					// so the unlock is sent at once.
					_executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, dict);

					if (BuildingType == BuildingType.ADMINISTRATION) { _instanceManager.Own.ParkManager.ParkData.CanAdminister = true; }
					if (BuildingType == BuildingType.BREEDING) { _instanceManager.Own.ParkManager.ParkData.CanBreed = true; }
					if (BuildingType == BuildingType.TRANSPORT) { _instanceManager.Own.ParkManager.ParkData.CanTrade = true; }
				}
			}
			_lastUnderConstruction = data.UnderConstruction;
		}

		/// <summary>
		/// Trash buildings fill by a share of max_income each tick, capped at max_income. FOOD,
		/// SOUVENIR and TOILET buildings earn income scaled by coverage.
		/// </summary>
		public void AdvanceSimulation(ParkState state)
		{
			if (BuildingType == BuildingType.TRASH)
			{
				data.fillage = Math.Min(template.max_income, data.fillage + state.TrashFillModifier * template.max_income);

				if (IsFilledEnoughForPin() && Owner.HasModule(typeof(PinModule)))
				{
					Owner.GetModule<PinModule>().ShowPin(WastePin);
				}
			}
			else if (BuildingType == BuildingType.FOOD || BuildingType == BuildingType.SOUVENIR || BuildingType == BuildingType.TOILET)
			{
                 const float minimumPinPercent = 0.75f;
				float income = template.income;

				float buildingCoverage = state.GetBuildingCoverage(BuildingType);

				if (buildingCoverage > 0)
				{
					// Coverage above 1 divides the income, e.g. 2 halves it. Coverage at or below
					// 1 keeps full income, and coverage of 0 or less earns nothing.
					var coverage = Math.Min(1f, 1 / buildingCoverage);
					var fraction = coverage * state.ParkStateData.income_modifier;

					// Stored money is capped at 75% of income*100. Example: income 2 with coverage
					// 2 and modifier 1 adds 1 per tick, up to 150; the pin shows at 100.
					var maxValue = (float) Math.Round(income, 3) * 100 * minimumPinPercent;

					data.money = Math.Min(maxValue, data.money + income * fraction);

					if (data.money >= 100 || data.money >= maxValue)
					{
						if (Owner.HasModule(typeof (PinModule)))
						{
							Owner.GetModule<PinModule>().ShowPin(MoneyPin);
						}
					}
				}
			}
		}
		#endregion

		#region helper

		/// <summary>
		/// The finalizer runs at garbage collection, so InstanceCount falls only some time after
		/// the object is released.
		/// </summary>
		~BuildingDataProvider()
		{
			InstanceCount--;
		}

		/// <summary>
		/// Assumes the owner has a PinModule; the pin is hidden and its cell is read for the
		/// effect.
		/// </summary>
		public void CollectMoney()
		{
			Owner.GetModule<PinModule>().HidePin(
				MoneyPin, 
				new EffectConfig { EffectType = EffectType.MoneyGainEffect, EffectColor = Color.yellow });
			PlaySound(BuildingType == BuildingType.TOILET ? "klospuelung_sound" : "kaching_sound");

			// Show EUR effect
			var moneyGained = (int)Math.Floor(Math.Round(data.money * 100d) / 100d);
			_bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect) { Amount = moneyGained, GameCell = Owner.GetModule<PinModule>().GetPinCell() });

			var dict = new Dictionary<string, object>
			{
				{ "action", "collectBuilding" },
				{ "id", data.id }
			};
			_executionBatchManager.LazyBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, dict);
			// Money is cleared only after the action is queued, so the dictionary and effect use
			// the value from before the reset.
			data.money = 0;
		}

		public void EmptyDustbin()
		{
			Owner.GetModule<PinModule>().HidePin(
				WastePin, 
				new EffectConfig { EffectType = EffectType.CollectTrash, EffectColor = new Color(0.9f, 0.3f, 0) });
			PlayDustbinSound();

			// Show XP Effect
			var amount = (int) Math.Ceiling(data.fillage * ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("xp_per_trash_unit")); 
            _bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = amount, GameCell = Owner.GetModule<PinModule>().GetPinCell() });

			var dict = new Dictionary<string, object>
			{
				{ "action", "emptyDustbin" },
				{ "id", data.id }
			};
			_executionBatchManager.LazyBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, dict);
			data.fillage = 0;
		}

		private void PlayDustbinSound()
		{
			PlaySound("muelleimer_sound");
		}

		/// <summary>
		/// Compares fillage times 100 with 75% of max_income; the trash template stores its
		/// capacity in max_income.
		/// </summary>
		private bool IsFilledEnoughForPin()
		{
			const float minimumPinPercent = 0.75f;
			return data.fillage*100 > template.max_income*minimumPinPercent;
		}

		private bool HasEnoughMoneyForPin()
		{
			const float minimumPinPercent = 0.75f;
			// Same threshold as the money pin in AdvanceSimulation: 100, or the stored money cap of
			// 75% of income*100.
			return data.money >= 100 || data.money >= (float) Math.Round(template.income, 3) * 100 * minimumPinPercent;
		}
		#endregion

		#region implement IPinActionHandler

		public bool IsPinVisible(string pin)
		{
			// Throws if the owner has no PinModule; this method does not check for one.
			return Owner.GetModule<PinModule>().VisiblePins.Contains(pin);
		}
		#endregion

		#region context manu actions

		private void OpenAdministration(ContextMenuButton button)
		{
			_bus.Publish(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
		}

		private void OpenTrade(ContextMenuButton button)
		{
			_bus.Publish(new Navigate(this, typeof(TradeWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
		}

		private void OpenBreeding(ContextMenuButton button)
		{
			_bus.Publish(new Navigate(this, typeof(Modules.Breeding.Scripts.BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
		}

		private void OnCollectMoney(ContextMenuButton button)
		{
			const int minimumCollect = 5;
			// Same cap as the button in GetButtonConfig, but money at or above 100 does not pass
			// this check when the cap is lower.
			var cap = Mathf.Min(template.income*100, minimumCollect);
			if (data.money >= cap)
			{
				CollectMoney();
			}
			else
			{
				// mind. 1€/h => 1c/min => 5c/5min cap
				var infoTextRaw = Loca.Get("tt_context_menu_park_collect_money_inactive", "amount", (int) data.money + string.Empty, "cap", cap + string.Empty, "extend:", "#");
				string[] infoTextParts = infoTextRaw.Split('#');

				_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(
					typeof (StandardNotification),
					new NotificationButton[] {new NotificationButton(Loca.Get("alert_button_ok"))},
					new StandardNotificationData
					{
						Title = infoTextParts[0],
						Content = infoTextParts.Length > 1 ? infoTextParts[1] : string.Empty,
						Icon = "collectMoney"
					})));
			}
		}
        
		private void OnEmptyDustbin(ContextMenuButton button)
		{
			EmptyDustbin();
		}

		private void OnFinish(ContextMenuButton button)
		{
			float hourCap = _gameConstants.GetNumber("finish_building_hour_cap");
			float hourCapIncrease = _gameConstants.GetNumber("finish_building_hour_cap_increase");
			float hourDiff = data.CompletionTime != null ? (float) System.Math.Ceiling(data.CompletionTime.GetRemainingSeconds()/60f/60) : 0;

			IPrice basePrice = _paymentManager.GetBuyOption("finish_building_fee");
			var price = new VOPrice
			{
				Price = (int) (basePrice.Price + System.Math.Ceiling(hourDiff/hourCap) * hourCapIncrease),
				Currency = basePrice.Currency
			};

			// Payment and completion are left to the request and payment manager; the price is
			// worked out the same way as in GetButtonConfig.
			var request = new FinishBuildingRequest(this, price, _paymentService);
			_paymentManager.ExecuteRequest(request);
		}
		#endregion
	}
}
