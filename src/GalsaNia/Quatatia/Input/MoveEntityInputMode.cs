/*
 * Lets the player move an already placed entity on the park grid by dragging, tapping or clicking
 * move arrows, then commits the move or reverts it. Start records the original cell and flip state
 * and shows the grid; one frame later it computes invalid cells, move arrows and host highlight
 * arrows. Each input cell change moves the entity, clamped to the park bounds, and republishes
 * validity feedback on the message bus. Confirm hands the update to the data providers and waits
 * for the server, which ends in Commit, or in Rollback and Cancel to restore the starting
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Core.Utils;
using UnityEngine;


namespace GalsaNia.Quatatia.Input
{
	public class MoveEntityInputMode : InputMode, ICommittableInputMode, IPlacementInputMode
	{
		#region Members

		/// <summary>
		/// Gates OnCurrentCellSet: true from Start until Confirm, Commit or Cancel.
		/// </summary>
		protected bool _started;
		private PlacementButtonProvider _buttons;
		protected readonly IPlacableModule _placableModule;
		/// <summary>
		/// Captured in Start together with _startFlipped so that Cancel can restore both.
		/// </summary>
		private Cell _startCell;
		private bool _startFlipped;
		private readonly GameEntity _entity;
		/// <summary>
		/// Makes every cell a hot zone while set; SetDown clears it for good on the first release.
		/// </summary>
		private bool _drag;
		/// <summary>
		/// Written by the bus subscription; zero means no arrow step is pending, and
		/// OnCurrentCellSet consumes and resets it.
		/// </summary>
		private Vector2 _arrowDirection = Vector2.zero;
		/// <summary>
		/// Touch cell at the last drag step; later cell changes move the entity by the offset from
		/// it, so a grab off the anchor keeps its offset.
		/// </summary>
		private Cell _referenceCell;
		protected ICard _card;
		/// <summary>
		/// Stays false until an input cell change has moved the entity; a release before that moves
		/// the entity to the release cell.
		/// </summary>
		private bool _cellSet;
		private IParkManager _parkManager;
		/// <summary>
		/// Null until RenewInvalidCells runs, and ShowMessages treats null as nothing to show.
		/// </summary>
		protected IEnumerable<NotPlacableReason> _invalidReasons;
		private bool _discardFirstInvalidMsg;
		private bool _waitingForServerConfirmation;
		private IMessageBus _bus;
		private MessageSubscriptionToken _token;

		#endregion

		#region Constructor

		/// <summary>
		/// Subscribes to arrow clicks and marks the entity as Moving before Start runs; Confirm,
		/// Commit or Cancel disposes the token.
		/// </summary>
		public MoveEntityInputMode(GameEntity entity, bool drag, ICard card = null, bool discardFirstInvalidMsg = false)
		{
			_placableModule = entity.GetModule<IPlacableModule>();
			_parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_token = _bus.Subscribe<MoveArrowClickedMessage>(OnMoveArrowClicked);

			_entity = entity;
			_drag = drag;
			_card = card;
			_discardFirstInvalidMsg = discardFirstInvalidMsg;

			_entity.CurrentState = GameEntityState.Moving;
		}

		#endregion

		#region Properties

		public ICard Card
		{
			get { return _card; }
			set { _card = value; }
		}

		public bool WaitingForServerConfirmation
		{
			get
			{
				return _waitingForServerConfirmation;
			}

			// Publishes on every assignment, even when the value is unchanged.
			set
			{
				_waitingForServerConfirmation = value;

				if(value)
				{
					_bus.Publish(new WaitingForServerConfirmationMessage(this));
				}
				else
				{
					_bus.Publish(new ServerConfirmationReceivedMessage(this));
				}
			}
		}

		public GameEntity Entity
		{
			get { return _entity; }
		}

		#endregion

		#region Methods

		// for modes which need to wait for a server answer to be commited or rolled back
		public virtual void ServerConfirmed()
		{
			Logger.Log("[Placement] ServerConfirmed", LogLevel.Debug);
			// Clearing the flag first makes ServerConfirmationReceivedMessage go out before
			// Commit's PlacementFinishedMessage.
			WaitingForServerConfirmation = false;
			Commit();
		}

		public virtual void ServerCanceled()
		{
			Logger.Log("[Placement] ServerCanceled", LogLevel.Debug);
			WaitingForServerConfirmation = false;
			Rollback();
		}

		protected virtual void Rollback()
		{
			// Default undo is Cancel, which restores the recorded cell and flip; subclasses can
			// override it.
			Cancel();
		}

		public override void Start()
		{
			_started = true;

			// Recorded before anything moves, so Cancel returns to the position the entity had
			// when the mode started.
			_startCell = _entity.Spatial.Cell;
			_startFlipped = _entity.Spatial.Flipped;

			ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(DelayedPostStart());

			ShowGrid();
		}

		private IEnumerator DelayedPostStart()
		{
			yield return new WaitForEndOfFrame();
			PostStart();
			yield return null;
		}

		protected virtual void PostStart()
		{
			// Marks the entity's current cell as the handled touch; reason messages appear only
			// when the mode neither started from a drag nor asked to discard the first message.
			var inputManager = ServiceLocator.Instance.GetService<IInputManager>();
			inputManager.HandledTouchX = _entity.Spatial.Cell.X;
			inputManager.HandledTouchY = _entity.Spatial.Cell.Y;
			RenewInvalidCells();
			RenewArrows();

			if(!_drag && !_discardFirstInvalidMsg)
			{
				ShowMessages(_entity.Spatial.Cell);
			}

			SpawnArrows();
		}

		public void RenewArrows()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, Entity.Spatial.OccupiedCells));
		}

		private void SpawnArrows()
		{
			// Only entities with an enclosure object module get host arrows.
			if(!_entity.HasModule<IEnclosureObjectModule>())
			{
				return;
			}

			var hostModulesPerEntity = from each in EntityManager.GetEntitiesOfRendererLayer("GameObject") select each.GetModules<IHostsEntities>();
			var allHosts = hostModulesPerEntity.SelectMany(each => each);

			var highlightArrowsRed = new List<GameEntity>();
			var highlightArrowsYellow = new List<GameEntity>();
			var highlightArrowsGreen = new List<GameEntity>();

			// Green when the host can take the entity and has space, yellow when it can take it
			// but lacks space, red only when it refuses the entity, still allows its type and asks
			// for red; other hosts get no arrow.
			foreach(var host in allHosts)
			{
				var isValidTarget = host.CanHost(_entity);

				if(isValidTarget)
				{
					if(host.HasActualSpaceFor(_entity))
					{
						highlightArrowsGreen.Add(host.Owner);
					}
					else
					{
						highlightArrowsYellow.Add(host.Owner);
					}
				}
				else
				{
					var typeIsAllowed = host.CanHostType(_entity);
					var showRed = host.ShowRedArrowFor(_entity);

					if(showRed && typeIsAllowed)
					{
						highlightArrowsRed.Add(host.Owner);
					}
				}
			}

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this, highlightArrowsGreen, highlightArrowsYellow, highlightArrowsRed));
		}

		private void OnMoveArrowClicked(MoveArrowClickedMessage message)
		{
			_arrowDirection = message.Direction;
		}

		public override void Confirm()
		{
			// Order matters: raising the waiting flag blocks further moves in OnCurrentCellSet,
			// and the entity is registered with its enclosure before its data is committed.
			_token.Dispose();

			// we ask to tell us when to perform those actions when the server confirmed the successful data update
			WaitingForServerConfirmation = true;

			SetEnclosures();

			// Covers the entity and everything it contains, recursively.
			var dataProviders = GetEntitiesAndContainedEntities(Enumerable.Repeat(_entity, 1)).Select(each => each.GetModule<IGameEntityDataProvider>());

			var batchesWaited = new List<ExecutionBatch>();

			// The typed loop variable casts each provider, so every module found must be a
			// ParkObjectDataProvider.
			foreach(ParkObjectDataProvider each in dataProviders)
			{
				// Each distinct batch is paused once while the updates are queued and resumed
				// afterwards, even when several providers share it.
				if(each.StandardExecutionBatch != null && !batchesWaited.Contains(each.StandardExecutionBatch))
				{
					each.StandardExecutionBatch.Pause();
					batchesWaited.Add(each.StandardExecutionBatch);
				}

				each.CommitUpdate(this);
			}

			foreach(var batch in batchesWaited)
			{
				batch.Resume();	
			}

			// The Selected state and PlacementFinishedMessage wait for Commit, which
			// ServerConfirmed calls.
			_started = false;

			ClearInValidCells();
			ClearArrows();

			HideGrid();
		}

		protected void ClearArrows()
		{
			var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
			// An argument-free highlight message and an empty move-arrow list clear both kinds of
			// arrow.
			messageBus.Publish(new ShowEntityHighlightArrowsMessage(this));
			messageBus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
		}

		protected void SetEnclosures()
		{
			// Containers are not registered; any other entity registers with every container
			// module on non-ground entities at its anchor cell.
			if(_entity.HasModule<EnclosureContainerModule>())
			{
				return;
			}

			var enclosure = EntityManager.GetNonGroundEntitiesAt(_entity.Spatial.Cell, false).SelectMany(each => each.GetModules<EnclosureContainerModule>());

			foreach (var each in enclosure)
			{
				each.RegisterContainedEntity(_entity);
			}
		}

		private IEnumerable<GameEntity> GetEntitiesAndContainedEntities(IEnumerable<GameEntity> gameEntities)
		{
			var containerModules = gameEntities.SelectMany(each => each.GetModules<EnclosureContainerModule>());
			// Example: moving E, which contains A and B, where B contains C, yields E, A, B, C;
			// Distinct drops repeats.
			return gameEntities.Concat(containerModules.SelectMany(each => GetEntitiesAndContainedEntities(each.ContainedUnits))).Distinct();
		}

		public override void Commit()
		{
			_token.Dispose();

			_started = false;

			ClearInValidCells();
			ClearArrows();

			HideGrid();

			_entity.CurrentState = GameEntityState.Selected;

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, _entity.Spatial.Cell));
		}

		public override void Cancel()
		{
			_token.Dispose();

			_started = false;

			// Position and flip are restored only where they differ from the recorded start.
			if(_entity.Spatial.Cell != _startCell)
			{
				_entity.Spatial.MoveTo(_startCell);
			}

			if(_entity.Spatial.Flipped != _startFlipped)
			{
				_entity.Spatial.Flip();
			}

			ClearInValidCells();
			ClearArrows();

			HideGrid();

			_entity.CurrentState = GameEntityState.Selected;
		}

		protected void ClearInValidCells()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
		}

		#region IPlacementInputMode Implementation

		public virtual PlacementButtonProvider ButtonProvider
		{
			set { _buttons = value; }
		}

		#endregion

		protected override void OnCurrentCellSet(Cell cell, bool changed)
		{
			base.OnCurrentCellSet(cell, changed);

			// Ignored before Start, while waiting for the server, or when the cell is unchanged
			// and no arrow step is pending.
			if(!_started || WaitingForServerConfirmation || (!changed && _arrowDirection == Vector2.zero))
			{
				return;
			}

			Cell target;
			if(_arrowDirection != Vector2.zero)
			{
				target = Entity.Spatial.Cell.Translated((int) _arrowDirection.x, (int) _arrowDirection.y);
				// An arrow step moves the entity once and drops the reference, so the next drag
				// starts fresh.
				_referenceCell = null;
				_arrowDirection = Vector2.zero;
			}
			else if(_referenceCell == null)
			{
				target = cell;
			}
			else
			{
				// Example: reference (5,5), touch (7,4), entity at (10,10) gives target (12,9),
				// and (7,4) becomes the new reference.
				target = Entity.Spatial.Cell.Translated(cell.X - _referenceCell.X, cell.Y - _referenceCell.Y);
				_referenceCell = cell;
			}

			MoveTo(target);
			RenewInvalidCells();
			RenewArrows();

			_cellSet = true;
		}

		protected void MoveTo(Cell moveTarget)
		{
			var parkXMin = _parkManager.ParkData.cell_x;
			var parkYMin = _parkManager.ParkData.cell_y;
			var parkXMax = _parkManager.ParkData.cell_width + parkXMin;
			var parkYMax = _parkManager.ParkData.cell_height + parkYMin;

			var bottomRight = Cell.GetCell(Entity.Spatial.OccupiedCells.Bounds.X, Entity.Spatial.OccupiedCells.Bounds.Y);
			// Offset of the footprint bounds origin from the entity's cell in local coordinates,
			// used to clamp the whole footprint rather than the anchor.
			var bottomRightInLocal = Entity.Spatial.ToLocal(bottomRight);

			// Example: park x from 0 with width 20 gives max 20; bounds width 3, offset 0, target
			// x 19: 19+3=22>20, so x becomes 17.
			var x = moveTarget.X + Entity.Spatial.OccupiedCells.Bounds.Width + bottomRightInLocal.X <= parkXMax ? moveTarget.X : parkXMax - Entity.Spatial.OccupiedCells.Bounds.Width - bottomRightInLocal.X;
			var y = moveTarget.Y + Entity.Spatial.OccupiedCells.Bounds.Height + bottomRightInLocal.Y <= parkYMax ? moveTarget.Y : parkYMax - Entity.Spatial.OccupiedCells.Bounds.Height - bottomRightInLocal.Y;
			// The minimum clamp runs after the maximum, so it wins when the footprint is wider
			// than the park.
			x = x + bottomRightInLocal.X >= parkXMin ? x : parkXMin - bottomRightInLocal.X;
			y = y + bottomRightInLocal.Y >= parkYMin ? y : parkYMin - bottomRightInLocal.Y;
			moveTarget = Cell.GetCell(x, y);

			Logger.Log("MoveTo: " + moveTarget, LogLevel.Debug);
			_entity.Spatial.MoveTo(moveTarget);
		}

		protected void RenewInvalidCells()
		{
			// Without a button provider nothing is computed, and _invalidReasons stays null.
			if(!_buttons)
			{
				return;
			}

			var invalidCells = _placableModule.GetInvalidCells(out _invalidReasons);
			var hasInvalidCells = invalidCells.Any();
			// One invalid cell disables Confirm and paints the whole footprint invalid; otherwise
			// the whole footprint is shown valid.
			_buttons.ConfirmEnabled = !hasInvalidCells;

			
			if(hasInvalidCells)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, _placableModule.GetOccupiedCells()));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
			}
			else
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, _placableModule.GetOccupiedCells()));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			}
		}

		public void ShowPlacementReasons(NotPlacableReason[] filter = null)
		{
			ShowMessages(_entity.Spatial.Cell, filter);
		}

		protected IEntityManager EntityManager
		{
			get { return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager; }
		}

		public override bool IsHotZone(Cell cell)
		{
			// The 8.01 threshold lets a squared distance of exactly 8 pass despite float rounding.
			return _drag || _entity.Spatial.OccupiedCells.Any(each => each.DistanceSqr(cell) <= 8.01f);
		}

		public override bool ShouldScrollAtBorder
		{
			get { return true; }
		}

		public override void SetDown(bool down, Cell cell)
		{
			base.SetDown(down, cell);

			// Once released, _drag stays false for the rest of this mode.
			_drag &= down;

			if(!down)
			{
				_referenceCell = null;
			}

			// A press in a hot zone sets the reference for relative dragging; a press elsewhere
			// leaves it null, so cell changes jump straight to the touch.
			if(down && IsHotZone(cell))
			{
				_referenceCell = cell;
			}
			else if(!down && !_cellSet)
			{
				OnCurrentCellSet(cell, true);
			}

			// After a release, reasons are shown at the release cell once they have been computed.
			if(down || _invalidReasons == null)
			{
				return;
			}

			ShowMessages(cell);
		}

		private void ShowMessages(Cell cell, NotPlacableReason[] filter = null)
		{
			if(_invalidReasons == null)
			{
				return;
			}

			// A null filter shows every reason; each reason becomes its own scrolling message at
			// the cell.
			var pop = from item in _invalidReasons where (filter == null || Array.IndexOf(filter, item) > -1) select new ShowScrollingMessageMessage(this, item.Display, Color.white, cell, new Vector2());

			foreach(var p in pop)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(p);
			}
		}

		public IEnumerable<Cell> OccupiedCells
		{
			get
			{
				if(_entity != null && _entity.Spatial != null && _entity.Spatial.OccupiedCells != null)
				{
					return _entity.Spatial.OccupiedCells;
				}

				// Reading this property cancels the mode when the entity or its spatial data is
				// gone, then returns an empty list.
				Cancel();
				return new List<Cell>();
			}
		}

		
		public void Flip()
		{	
			_entity.Spatial.Flip();
			// Flipping can change the footprint bounds, so the position is clamped again before
			// the feedback is refreshed.
			MoveTo(_entity.Spatial.Cell);
			RenewInvalidCells();
			RenewArrows();
			ShowPlacementReasons();
		}

		protected void ShowGrid()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
		}

		protected void HideGrid()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
		}
		#endregion
	}
}
