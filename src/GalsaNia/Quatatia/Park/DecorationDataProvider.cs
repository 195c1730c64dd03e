/*
 * Keeps a park decoration in step with the server and, for plants, runs a watering cycle. Each
 * simulation tick lowers current_water by the park's plant_decay. Once the water is at zero or
 * below on a server-known entity with a PinModule, a water pin is shown. Gardening jobs and friend
 * tasks both lead to CommitPinAction, which hides the pin, publishes an XP effect, queues a
 * handleDecorations lazy batch action and refills the water to 100. When that batch comes back
 * successful, ActionDone adds the returned decorations to the plants_watered statistic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park
{
	public class DecorationDataProvider : ParkObjectDataProvider<VODecorationTemplate, VODecoration>, IFriendJobProvider, IJobProvider, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler
	{
		/// <summary>
		/// Statistic key shared by the task stat registered in the constructor and the increment in
		/// ActionDone.
		/// </summary>
		private const string STAT_WATER = "plants_watered";
		private IStatistics _statistics;

		/// <summary>
		/// Incremented by each constructor and decremented by the finalizer, so it counts instances
		/// not yet finalized.
		/// </summary>
		public static int InstanceCount = 0;
		
		public DecorationDataProvider(GameEntity owner, VODecorationTemplate template, VODecoration deco, ExecutionBatchManager executionBatchManager) : base(owner, template, deco, GameEntityTypeZoo.DECORATIONS, executionBatchManager)
		{
			removalAction = "removeDecoration";
			updateAction = "updateDecoration";
			createAction = "createDecoration";
			_statistics = ServiceLocator.Instance.GetService<IStatistics>();
			
			// Registers the "water" task stat once per decoration instance constructed.
			_statistics.AddTaskStat(new TaskStat("water", STAT_WATER ));
			
			InstanceCount++;
			
			// Only plants get the watering placement sound; other decoration types keep the base
			// default.
			if( DecorationType == DecorationType.PLANT )
			{
				_defaultSound = "pflanze_platzieren_sound";
			}
		}
		
		~DecorationDataProvider ()
		{
			 InstanceCount--;
		}


		/// <summary>
		/// Lazily yields a single water task for plants and nothing for other types; the task gets
		/// PlayWaterSound as its callback.
		/// </summary>
		public IEnumerable<FriendTask> GetPotentialFriendJobs()
		{
			if (DecorationType == DecorationType.PLANT)
			{
				yield return new FriendTask("water", Owner, ServiceLocator.Instance.GetService<IMessageBus>(), 
					new EffectConfig {EffectType = EffectType.PinEffectWater}, PlayWaterSound );
			}
		}
		
		/// <summary>
		/// Returns a unit step from directionFrom toward the nearest occupied cell, with each axis
		/// reduced to -1, 0 or 1. For example, from (2,5) with the closest cell at (7,5), tx=5
		/// becomes 1 and ty stays 0, giving Cell (1,0).
		/// </summary>
		public Cell GetJobDirection(Cell directionFrom)
		{
			Cell closestCell = this.Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
			int tx = closestCell.X - directionFrom.X;
			int ty = closestCell.Y - directionFrom.Y;
			if (tx != 0) tx = tx < 0 ? -1 : 1;
			if (ty != 0) ty = ty < 0 ? -1 : 1;
			return (Cell.GetCell(tx, ty));
		}

		public bool HasJob(JobType jobType)
		{
			if (Owner == null)
			{
				return false;
			}
			
			// A gardening job exists only for plants whose water has fallen to zero or below.
			return JobType.Gardening == jobType && data.current_water <= 0 && DecorationType == DecorationType.PLANT;
		}

		public void DoJob(JobType jobType)
		{
			if (data == null)
			{
				Logger.Log("[Pin] Decoration has no data on DoJob", LogLevel.Error);
			}

			if (JobType.Gardening == jobType && data.current_water <= 0)
			{
				CommitPinAction("water");
			}
		}

		public void AdvanceSimulation(ParkState state)
		{
			// Nothing here bounds the water, so it can go below zero; every check in this class
			// treats a value at or under zero as dry.
			data.current_water -= state.ParkStateData.plant_decay;
			
			// The pin is shown only once the server knows the entity and only when a PinModule
			// exists; ShowPin is called again on every tick while the plant stays dry.
			if(IsServerKnown && data.current_water <= 0 && Owner.HasModule(typeof(PinModule)))
			{
				Owner.GetModule<PinModule>().ShowPin("water", 1);
			}
		}
		
		public void CommitPinAction(string pinName)
		{
			if (!Owner.HasModule<PinModule>())
			{
				Logger.Log("[Pin] Decoration has no PinModule on commitPin", LogLevel.Error);
			}
			else
			{
				Owner.GetModule<PinModule>().HidePin("water", new EffectConfig {EffectType = EffectType.PinEffectWater});
				var bus = ServiceLocator.Instance.GetService<IMessageBus>();
				// The XP shown is half the template's need_xp, rounded up; need_xp 5 gives
				// Ceiling(2.5) = 3.
				bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
				{
					Amount = (int)Math.Ceiling(Template.need_xp/2.0),
					GameCell = Owner.GetModule<PinModule>().GetPinCell()
				});
			}
			// This part runs even without a PinModule, so the server action, the refill to 100 and
			// the sound still happen when the pin effects are skipped.
			if (data != null)
			{
				_executionBatchManager.LazyBatch.AddEntityToMultiBatchAction(this, "handleDecorations", data.id);
				data.current_water = 100;
				PlayWaterSound();
			}
		}

		private void PlayWaterSound()
		{
			PlaySound("giessen_sound");
		}

		public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
		{
			base.ActionDone(result);

			// Each entry in the returned decorations collection adds one to plants_watered.
			if (result.success && result.action == "handleDecorations" && result.objects["decorations"] != null)
			{
				_statistics.IncrementStat(STAT_WATER, result.objects["decorations"].Count());
			}
			
		}
		
		public void UpdateSimulation()
		{
		}

		public DecorationType DecorationType
		{
			// Casts the template's numeric decoration_type straight to the enum.
			get { return (DecorationType) template.decoration_type; }
		}

		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			yield return null;
		}

		/// <summary>
		/// Offers remove, move and flip every time, with tooltip keys built as
		/// tt_context_menu_deco_ plus a suffix.
		/// </summary>
		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			var buttonConfigs = new List<ContextMenuBaseButtonConfig>();
			var tooltipTexts = "deco";
				
			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_" + tooltipTexts + "_inventory"));

			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, "tt_context_menu_" + tooltipTexts + "_move"));

			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "tt_context_menu_" + tooltipTexts + "_flip"));

			return buttonConfigs;
		}
	}
}
