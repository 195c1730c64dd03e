/*
 * Lets the player place path tiles in 2×2 blocks. On each pointer move, OnCurrentCellSet clamps
 * the cell into the park's building zone, swaps the previous block's preview for one under the
 * cursor, and republishes cell highlights, arrows and the confirm-button state. Pending cells live
 * in _toAdd, and each block's earlier path id lives in _oldValues so that moving away or Cancel
 * can restore it. Confirm hands _toAdd to the path manager and then ignores input until
 * ServerConfirmed or ServerCanceled runs. While the card still has count, either handler starts a
 * fresh mode seeded with the last block positions.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using UnityEngine;

namespace Assets.Scripts.ViewModels
{
	public class PathPlacementInputMode : InputMode, ICommittableInputMode, IPlacementInputMode
	{
		/// <summary>
		/// A card whose upper-cased name ends with this suffix previews and commits path id 0
		/// instead of its own Id.
		/// </summary>
		private const string SuffixNone = "NONE";
		/// <summary>
		/// True until the first SetDown; while true, IsHotZone accepts every cell.
		/// </summary>
		private bool _drag = true;

		private readonly ICard _card;

		/// <summary>
		/// The four cells of the block under the cursor, bottom-left first; OccupiedCells exposes
		/// this same list.
		/// </summary>
		private readonly List<Cell> _lastCellSet;
		private readonly HashSet<Cell> _toAdd;
		private bool _place;
		/// <summary>
		/// Keyed by the bottom-left cell of each pending block, holding the path card id that cell
		/// had before the preview.
		/// </summary>
		private readonly Dictionary<Cell, int> _oldValues;
		private PlacementButtonProvider _buttonProvider;
		private readonly int _pathId;
		private readonly IPathManager _pathManager;
        private readonly IParkManager _parkManager;
		private bool _validPlacement;
		private bool _waitingForServerConfirmation;
		private readonly IMessageBus _bus;

        /// <summary>
        /// Anchors handed over by the previous mode, newest at index 0; when both are set, the
        /// first cell update is predicted by DetermineNextCell.
        /// </summary>
        private Cell[] _prevCells = new Cell[2];
        /// <summary>
        /// Set one frame after Start, so cell updates that arrive in the same frame still use the
        /// predicted cell.
        /// </summary>
        private bool _started;

        public PathPlacementInputMode(ICard card, Cell[] prevCells = null)
		{
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _card = card;
			_pathId = card.name.ToUpperInvariant().EndsWith(SuffixNone) ? 0 : card.Id;
			_lastCellSet = new List<Cell>(4);
			_toAdd = new HashSet<Cell>();
			_oldValues = new Dictionary<Cell, int>();
			_pathManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager;
            _parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
            if (prevCells != null)
            {
                _prevCells = prevCells;
            }
		}


		public ICard Card { get { return _card; } }

		public bool WaitingForServerConfirmation
		{
			// Publishes a message on every assignment, even when the value does not change.
			set
			{
				_waitingForServerConfirmation = value;
				if (value)
					_bus.Publish(new WaitingForServerConfirmationMessage(this));
				else
					_bus.Publish(new ServerConfirmationReceivedMessage(this));
			}
			get { return _waitingForServerConfirmation; }
		}

		public override void Start()
		{
            if (_prevCells[0] != null && _prevCells[1] != null)
            {
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(PostStart());
            }
            ShowGrid();
		}

        private IEnumerator PostStart()
        {
            yield return new WaitForEndOfFrame();

            _started = true;
        }

		public void RenewArrows()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, _lastCellSet));
		}

		protected void ClearArrows()
		{
			var bus = ServiceLocator.Instance.GetService<IMessageBus>();
			bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
		}

		public virtual void ServerConfirmed()
		{			
			WaitingForServerConfirmation = false;
			ClearArrows();
			ClearInValidCells();
			HideGrid();

			// One column right of the block's rightmost X, e.g. a block at X 4..5 gives 6; First()
			// below needs _lastCellSet to be non-empty.
			var cur = Int32.MinValue;
			foreach (var each in _lastCellSet) 
				cur = Math.Max(cur, each.X);
			cur += 1;

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, Cell.GetCell(_lastCellSet.First().X, _lastCellSet.First().Y)));

			if (_card.Count > 0)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(cur, _lastCellSet.First().Y), this));
                // The next mode gets a cell of the just-committed block as its newest anchor and
                // this mode's newest anchor as its older one.
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new PathPlacementInputMode(_card,
			            new[]{_toAdd.FirstOrDefault(), _prevCells[0]}));	
			}
		}

		public virtual void ServerCanceled()
		{
			WaitingForServerConfirmation = false;
			if (_card.Count > 0)
			{
				var cur = Int32.MinValue;
				foreach (var each in _lastCellSet)
					cur = Math.Max(cur, each.X);
				cur += 1;

				// Restores the previews before focusing and restarting, so the new mode starts
				// from the original path ids.
				Cancel();

				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(cur, _lastCellSet.First().Y), this));

				ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new PathPlacementInputMode(_card,
					new[] { _toAdd.FirstOrDefault(), _prevCells[0] }));
			}
		}

		public override void Confirm()
		{
			// Set before committing so that OnCurrentCellSet ignores pointer moves until a reply
			// arrives.
			WaitingForServerConfirmation = true;
			_pathManager.CommitPathNetworkChanges(_toAdd, this);
		}

		public override void Commit()
		{
			ClearArrows();
			ClearInValidCells();
			HideGrid();
		}

		public override void Cancel()
		{
			// Each pending block gets back the path id recorded when it was first previewed.
			foreach (var each in _oldValues.Keys)
				_pathManager.SetPathPreview(GetCellSet(each), _oldValues[each], true);

			ClearArrows();
			ClearInValidCells();
			HideGrid();
		}

		public override bool IsHotZone(Cell cell)
		{
			// A squared distance of up to 8 reaches offsets such as (2,2), so cells within two
			// steps of the current block count.
			return _drag || _lastCellSet.Any(each => each.DistanceSqr(cell) <= 8 + 0.01);
		}

        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);

            if (WaitingForServerConfirmation)
            {
                return;
            }
            if (!_started)
            {
                if (_prevCells[0] != null && _prevCells[1] != null)
                {
                    cell = DetermineNextCell() ?? cell;
                }
            }
            // Snapping happens after prediction, so a predicted cell outside the zone is pulled
            // back in too.
            cell = SnapToBuildingZone(cell);

            // The old block must be removed while _lastCellSet still holds it; clearing the list
            // first would lose it.
            ConditionallyRemoveSet(_lastCellSet);

            _lastCellSet.Clear();
            _lastCellSet.AddRange(GetCellSet(cell));
            ConditionallyAddSet(_lastCellSet);

			_lastCellSet.Clear();
			_lastCellSet.AddRange(GetCellSet(cell));
            if (_place)
            {
                ConditionallyAddSet(_lastCellSet);
            }

		    var invalidCells = RenewInvalidCells();

            // Placement is valid only if at least one cell is pending and no cell of the current
            // block is blocked.
            _validPlacement = _toAdd.Any() && !invalidCells.Any();
            if (_buttonProvider != null)
            {
                _buttonProvider.ConfirmEnabled = _validPlacement;
            }

            RenewArrows();
		}

        private Cell DetermineNextCell()
        {
            // Example: anchors (7,4) and (5,4) round to 6 and 4, giving diff (2,0) and next cell
            // (9,4). A gap over 2 on either axis returns null, and the pointer cell is used
            // instead.
            var prevBottomLeftX = RoundToEven(_prevCells[0].X);
            var lastBottomLeftX = RoundToEven(_prevCells[1].X);
            var diffX = prevBottomLeftX - lastBottomLeftX;

            var prevBottomLeftY = RoundToEven(_prevCells[0].Y);
            var lastBottomLeftY = RoundToEven(_prevCells[1].Y);
            var diffY = prevBottomLeftY - lastBottomLeftY;
            if (Math.Abs(diffX) > 2 || Math.Abs(diffY) > 2)
            {
                return null;
            }

            return Cell.GetCell(_prevCells[0].X + diffX, _prevCells[0].Y + diffY);
        }

        private int RoundToEven(int i)
        {
            // Floors to the even number at or below, e.g. 5 gives 4 and -3 gives floor(-1.5)*2 =
            // -4.
            return (int)Math.Floor((float)i / 2) * 2;
        }

        private Cell SnapToBuildingZone(Cell cell)
        {
            var bzMinX = _parkManager.ParkData.cell_x;
            var bzMinY = _parkManager.ParkData.cell_y;
            var bzMaxX = _parkManager.ParkData.cell_width + bzMinX;
            var bzMaxY = _parkManager.ParkData.cell_height + bzMinY;
            // Keeps x only if a 2-wide block fits below the zone's right edge, e.g. min 0 and
            // width 20 turn x 19 into 18. A null cell goes to the far corner and is then raised to
            // the minimum.
            var x = cell != null && cell.X + 2 <= bzMaxX ? cell.X : bzMaxX - 2;
            var y = cell != null && cell.Y + 2 <= bzMaxY ? cell.Y : bzMaxY - 2;
            x = x >= bzMinX ? x : bzMinX;
            y = y >= bzMinY ? y : bzMinY;
            return Cell.GetCell(x, y);
        }

        private IEnumerable<Cell> RenewInvalidCells()
		{
			// The query is lazy, so each Any() or enumeration re-runs the entity lookup.
			var invalidCells = _lastCellSet.Where(each => EntityManager.GetNonGroundEntitiesAt(each, true).Any()
                || each.Y > +91);

			bool anyInvalidCells = invalidCells.Any();
			if (anyInvalidCells)
			{
				// One blocked cell marks the whole block as invalid.
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, _lastCellSet));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
			}
			else
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, _lastCellSet));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			}

			return invalidCells;
		}

		protected void ClearInValidCells()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
		}


		public override bool ShouldScrollAtBorder { get { return true; } }

		private void ConditionallyRemoveSet(IList<Cell> cells)
		{
			if (!cells.Any()) return;
			// Removal happens only when the block is pending and the path manager still reports
			// this mode's path id there.
			if (!_toAdd.Contains(cells.First())) return;
			if (_pathManager.GetPathCardId(cells.First()) != _pathId) return;

			foreach (var each in cells)
				_toAdd.Remove(each);

			_pathManager.SetPathPreview(cells, _oldValues[cells.First()], true);
			_oldValues.Remove(cells.First());
		}

		private void ConditionallyAddSet(IList<Cell> cells)
		{
			if (!cells.Any()) return;
			// Skipped when the card has no count, the block is already pending, or the cell
			// already has this path id. The _toAdd check keeps _oldValues.Add from hitting a
			// duplicate key.
			if (_card.Count == 0) return;
			if (_toAdd.Contains(cells.First())) return;
			if (_pathManager.GetPathCardId(cells.First()) == _pathId) return;


			_oldValues.Add(cells.First(), _pathManager.GetPathCardId(cells.First()));
			foreach (var each in cells)
				_toAdd.Add(each);

			_pathManager.SetPathPreview(cells, _pathId, false);

		}

		private IEntityManager EntityManager
		{
			get { return ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager; }
		}

		public override void SetDown(bool down, Cell cell)
		{
			base.SetDown(down, cell);
            // The first press ends drag mode; on press, _place becomes true only when the cell is
            // not already pending.
            _drag = false;
			if (down)
				_place = !_toAdd.Contains(cell);
		}

		private static IEnumerable<Cell> GetCellSet(Cell cell)
		{
			// Aligns to even coordinates, e.g. (5,3) yields (4,2), (4,3), (5,2), (5,3); the
			// bottom-left cell comes first, and First() lookups rely on that.
			var minx = cell.X - MathUtil.PositiveModulo(cell.X, 2);
			var miny = cell.Y - MathUtil.PositiveModulo(cell.Y, 2);
			yield return Cell.GetCell(minx, miny);
			yield return Cell.GetCell(minx, miny + 1);
			yield return Cell.GetCell(minx + 1, miny);
			yield return Cell.GetCell(minx + 1, miny + 1);
		}


		public PlacementButtonProvider ButtonProvider
		{
			set
			{
				_buttonProvider = value;
				if (_buttonProvider != null)
				{
					// Applies the current validity at once, so a provider attached after a cell
					// update still shows the right state.
					_buttonProvider.ConfirmEnabled = _validPlacement;
				}
			}
		}

		public Cell StartPosition
		{
			set
			{
				// Forces _place on and runs a full cell update for the given position.
				_place = true;
				OnCurrentCellSet(value, true);
			}
		}

		public IEnumerable<Cell> OccupiedCells { get { return _lastCellSet; } }

		public void Flip()
		{
		}

		protected void ShowGrid()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
		}

		protected void HideGrid()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
		}
	}
}
