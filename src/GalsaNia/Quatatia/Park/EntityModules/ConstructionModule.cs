/*
 * Tracks a game entity's construction countdown, shows an acceleration pin and a floating time
 * label, and sends acceleration requests through a lazy execution batch. UpdateSimulation is the
 * regular entry point: it shows the pin when the cooldown has passed, creates or ends the
 * countdown label, then runs CheckState. The pin and the context-menu button both lead to
 * CommitPinAction, which queues the server action and also applies the speed-up locally. Batch
 * results, whether success or failure, go to the entity's data provider. The nested provider reads
 * the module's data each time it is asked, so the label stays current.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.EntityModules
{
	using Assets.Quatatia.Park.Factories;

	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Notifications;
	using GalsaNia.Quatatia.Modules.Notifications.Messages;
	using GalsaNia.Quatatia.Services;
	using GalsaNia.Quatatia.Park.Simulation;

	public class ConstructionModule : IDisposable, IGameEntityModule, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler, IExecutionBatchTarget
	{
		/// <summary>
		/// Raised in the constructor and lowered only in the finalizer, so it counts instances that
		/// have not yet been finalized.
		/// </summary>
		public static int InstanceCount;

		/// <summary>
		/// Gives the scrolling message system a live countdown. Text is computed from the module's
		/// completion time on each read rather than copied.
		/// </summary>
		public class ConstructionModuleTimeStateProvider : IScrollingMessageStateProvider
		{
			readonly ConstructionModule _subject;

			public ConstructionModuleTimeStateProvider(ConstructionModule subject)
			{
				_subject = subject;
			}

			event EventHandler IScrollingMessageStateProvider.Kill
			{
				add
				{ KillInvoker += value; }
				remove
				{ KillInvoker -= value; }
			}

			event EventHandler KillInvoker;

			public string Icon
			{
				get
				{ return "sanduhr"; }
			}

			public string Text
			{
				get
				{
					// Negative remaining time is clamped to zero, so an overdue build shows 0
					// instead of a negative span.
					return _subject._data.CompletionTime.GetRemainingSeconds() < 0
						? DateUtils.timeSpanString(0, true)
						: DateUtils.timeSpanString(_subject._data.CompletionTime.GetRemainingSeconds(), true);
				}
			}

			public Cell Cell
			{
				get
				{ return _subject._entity.Spatial.Cell; }
			}

			protected virtual void OnKill()
			{
				// The handler is copied to a local before the null check, so an unsubscribe
				// between the check and the call cannot turn it null.
				EventHandler handler = KillInvoker;
				if(null != handler)
				{ handler(this, EventArgs.Empty); }
			}

			/// <summary>
			/// Raising Kill is how the label is removed; both UpdateSimulation and Dispose call
			/// this.
			/// </summary>
			public void End()
			{
				OnKill();
			}

			public int? FontSize
			{
				get
				{ return 16; }
			}
		}

		public ConstructionModule(IConstructionData data, GameEntity entity, IMessageBus messageBus, ExecutionBatchManager executionBatchManager)
		{
			_messageBus = messageBus;
			_data = data;
			_entity = entity;
			_pinName = "build";
			_pinActionName = "accelerateBuilding";
			_executionBatchManager = executionBatchManager;

			InstanceCount++;
		}

		public GameEntity Owner { get; set; }

		public IConstructionData Data
		{
			get
			{ return _data; }
		}

		/// <summary>
		/// Uses Owner rather than the constructor's entity, so Owner must be assigned before pins
		/// are queried.
		/// </summary>
		public Cell GetPinCell()
		{
			return Owner.Spatial.Cell;
		}

		public void CommitPinAction(string pinName)
		{
			// Only the "build" pin is handled. The server request is queued first, then its effect
			// is applied locally so the display updates without waiting for the batch result.
			if(pinName != _pinName)
			{ return; }

			Dictionary<string, object> options = new Dictionary<string, object>();
			options.Add("action", _pinActionName);
			options.Add("id", _data.id);

			_executionBatchManager.LazyBatch.AddBatchActionForEntity(this, _data.cell_x, _data.cell_y, options);

			// Restarts the acceleration cooldown; the pin reappears only once AccelerationTime is
			// in the past again.
			_data.AccelerationTime = new DeltaTime(_data.AccelerationInterval);
			// AccelerationBonus is taken as seconds, and the negative sign moves completion
			// earlier.
			_data.CompletionTime.Add(new TimeSpan(0, 0, -1 * _data.AccelerationBonus));

			// If the bonus moved completion into the past, this clears the state and refreshes the
			// building simulation right away.
			CheckState();

			Owner.GetModule<SoundModule>().PlaySound("haemmern_sound");

			Owner.GetModule<PinModule>()
				 .HidePin(pinName);

			_messageBus.Publish(new ShowScrollingMessageMessage(this, "pin_action_scrollingmessage_accelerate_build", Color.white, Owner.Spatial.Cell));

		}

		private void CheckState()
		{
			// A null completion time counts as finished.
			if(_data.CompletionTime != null && _data.CompletionTime.DateTime > DateTime.Now)
			{
				SetState("under_construction");
			}
			else
			{
				SetState(null);

				var dataProvider = Owner.GetModule<BuildingDataProvider>();

				if(dataProvider != null)
				{
					dataProvider.UpdateSimulation();
				}
			}
		}

		private void SetState(string state)
		{
			// Publishes only on a real change, so the repeated calls from each update do not flood
			// the bus.
			if(Owner.Renderer.State != state)
			{
				Owner.Renderer.State = state;
				_messageBus.Publish(new EntityStateChangedMessage(this, Owner));
			}
		}

		public void AdvanceSimulation(ParkState state)
		{}

		public void UpdateSimulation()
		{
			var now = DateTime.Now;

			if(_data.CompletionTime != null)
			{

				// The pin appears only while construction is still running and the cooldown has
				// expired.
				if(_data.CompletionTime.DateTime > now && _data.AccelerationTime.DateTime < now)
				{
					Owner.GetModule<PinModule>()
						 .ShowPin(_pinName, 1);
				}

				// When exactly 0 seconds remain, neither branch runs. The label ends on a later
				// update once the remainder turns negative.
				if(_timeText == null && _data.CompletionTime.GetRemainingSeconds() > 0)
				{
					_timeText = new ConstructionModuleTimeStateProvider(this);
					_messageBus.Publish(new ShowScrollingMessageMessage(this, _timeText, Color.white, new Color(1f, 1f, 1f, 0f), 0, -1, new Vector2(0, -60)));
				}

				if(_timeText != null && _data.CompletionTime.GetRemainingSeconds() < 0)
				{
					_timeText.End();
					_timeText = null;
				}
			}


			CheckState();
		}

		public GameEntity GetEntity()
		{
			return _entity;
		}

		/// <summary>
		/// Success and failure both pass the returned data to the entity's data provider.
		/// </summary>
		public void ActionDone(ExecutionBatchResult result)
		{
			_entity.GetModule<IGameEntityDataProvider>().UpdateData(result.data);
		}

		public void ActionFailed(ExecutionBatchResult result)
		{
			_entity.GetModule<IGameEntityDataProvider>().UpdateData(result.data);
		}


		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			// No button while Construction is finished
			if(!_data.UnderConstruction)
			{ yield break; }

			// The tooltip key ends in _active or _inactive. Its amount is the minutes left on the
			// cooldown, rounded up, so 90 seconds shows as 2.
			yield return new ContextMenuButtonConfig(
				string.Empty,
				"beschleunigen_n",
				OnAccelerate,
				_data.MayAccelerate,
				Loca.Get("tt_context_menu_construction_accelerate" + (_data.MayAccelerate ? "_active" : "_inactive"), new[] {"amount", Math.Ceiling((_data.AccelerationTime.DateTime - DateTime.Now).TotalMinutes) + string.Empty}),
				true,
				-1,
				OnAccelerateDisabledClicked);
		}

		private void OnAccelerateDisabledClicked(ContextMenuButton b)
		{
			// "$extend:" marks a split point: the text before it becomes the title and the text
			// after it the content. Without the marker, the whole text fills both.
			string toolTip = b.ToolTip.Text.Replace("$extend:", "#");
			string[] splitted = toolTip.Split('#');

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(
				typeof(StandardNotification),
				new[]
				{
					new NotificationButton(
						Loca.Get("alert_button_ok"),
						null
					)
				},
				new StandardNotificationData
				{
					Title = splitted[0],
					Content = (splitted.Length > 1 ? splitted[1] : splitted[0]),
					Icon = "fertigstellen_farbig_gross"
				}
			)));
		}


		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			List<ContextMenuBaseButtonConfig> list = new List<ContextMenuBaseButtonConfig>();
			string moduleName = "construction";

			// The Remove button uses an "_inventory" tooltip key, unlike the other two buttons.
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_" + moduleName + "_inventory"));
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, "tt_context_menu_" + moduleName + "_move"));
			list.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "tt_context_menu_" + moduleName + "_flip"));

			return list;
		}

		void OnAccelerate(ContextMenuButton button)
		{
			CommitPinAction(_pinName);
		}

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool explicitCall)
		{
			// This guard makes repeated disposal do nothing. The label is ended only on an
			// explicit call, because the finalizer path should not touch other managed objects.
			if(_disposed)
			{ return; }

			if(explicitCall && _timeText != null)
			{
				_timeText.End();
			}

			_disposed = true;
		}

		~ConstructionModule()
		{
			Dispose(false);
			InstanceCount--;
		}

		#endregion

		IConstructionData _data;
		GameEntity _entity;

		// Pin Descriptors
		string _pinName;

		string _pinActionName;

		IMessageBus _messageBus;

		ExecutionBatchManager _executionBatchManager;

		[NonSerialized] private bool _disposed;
		/// <summary>
		/// Holds a value only while a countdown label is on screen.
		/// </summary>
		private ConstructionModuleTimeStateProvider _timeText;

	}
}
