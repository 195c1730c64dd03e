/*
 * Lets the player place a 4x4 enclosure extension from a card, either as a free-standing preview
 * entity or by temporarily growing the cell set of an adjacent enclosure of the card's type. Cell
 * changes reach OnCurrentCellSet directly, through the StartPosition coroutine, or again when a
 * move arrow is pending. That method detaches any earlier extension, snaps the block into the
 * park, then attaches it or places the preview. Confirm asks the attached enclosure to commit, and
 * the server's answer comes back through ServerConfirmed or ServerCanceled, which tear down and,
 * while the card still has a count, start a fresh mode. Much of the state is static, so it is
 * shared between instances and reset by DeInitialize and partly by the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;

namespace Assets.Scripts.ViewModels
{
    public class EnclosureExtensionPlacementInputMode : InputMode, IInputMode, ICommittableInputMode, IStartPositionInputMode, IPlacementInputMode
    {
        /// <summary>
        /// Static, so a preview entity created by one instance is reused by the next one until
        /// DeInitialize drops it.
        /// </summary>
        private static GameEntity _previewEntity;
        private string _type;
        private IFactoryManager _factoryManager;
        private static ICard _card;
        private static PlacementButtonProvider _buttonProvider;
        private static GameEntity _entityAttachedTo;
        /// <summary>
        /// Cells, local to the attached enclosure's origin, that AttachTo added to it; cleared
        /// again on detach.
        /// </summary>
        private static readonly List<Cell> _cellsAttached = new List<Cell>();
        /// <summary>
        /// Local cell set the attached enclosure had before AttachTo grew it; Detach puts it back.
        /// </summary>
        private static CellSet _originalCellSet;
        private static int _prototypeId;
        private uint _typeFlags;
        private IParkManager _parkManager;
        /// <summary>
        /// Enclosure attached to most recently; GetAttachingEntity prefers it while it still
        /// borders the block, so the extension stays with one enclosure as it moves.
        /// </summary>
        private static GameEntity _lastEntityAttachedTo;
        /// <summary>
        /// Direction of the last clicked move arrow, zero when none is pending; the next
        /// OnCurrentCellSet consumes it.
        /// </summary>
        private Vector2 _arrowDirection = Vector2.zero;
        private bool _waitingForServerConfirmation;
        private static bool _started;
        private static bool _cellSet;
        private IMessageBus _bus;
        private Cell _currentCell;
        /// <summary>
        /// 4x4 rectangle at the last snapped cell; null until a cell has been set, in which case
        /// Commit and ServerConfirmed publish no focus cell.
        /// </summary>
        private Rectangle2D _expansionBounds;
        private MessageSubscriptionToken _token;

        public EnclosureExtensionPlacementInputMode(ICard card, bool drag)
        {
            _card = card;
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
            // Both values come from the card's attachment template: the id is sent on commit, and
            // the flags decide which neighbouring enclosures the extension may join.
            _prototypeId = _factoryManager.GetFactory<EnclosureFactory>().GetAttachmentTemplate(card).id;
            _typeFlags = _factoryManager.GetFactory<EnclosureFactory>().GetAttachmentTemplate(card).type_flags;

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _token = _bus.Subscribe<MoveArrowClickedMessage>(OnMoveArrowClicked);
            // The preview type is the second underscore-separated part of the card name, e.g. a
            // name "a_b_c" gives "b".
            _type = card.name.Split('_')[1];
            // Clears attachment state left by an earlier instance; the preview entity, attached
            // cells and the started and cell flags keep their values until DeInitialize or Start.
            _entityAttachedTo = null;
            _originalCellSet = null;
            _lastEntityAttachedTo = null;
        }

        public static ICard Card
        {
            get { return _card; }
            set { _card = value; }
        }

        public bool WaitingForServerConfirmation
        {
            set
            {
                _waitingForServerConfirmation = value;

                // Publishes on every set, even when the value is unchanged; while it is true,
                // OnCurrentCellSet ignores cell changes.
                if (!value)
                    _bus.Publish(new ServerConfirmationReceivedMessage(this));
                else
                    _bus.Publish(new WaitingForServerConfirmationMessage(this));
            }
            get { return _waitingForServerConfirmation; }
        }

        public Cell StartPosition
        {
            // Waits until the end of the frame, then runs OnCurrentCellSet with changed set to
            // true, so the start cell is processed even if it equals the current one.
            set { ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(DelayedOnCurrentCellChanged(value)); }
        }

        private bool PreviewPlaced
        {
            // A reference alone is not enough: the preview counts as placed only while the entity
            // manager still holds it.
            get { return _previewEntity != null && EntityManager.GetEntities().Contains(_previewEntity); }
        }

        public override void Start()
        {
            // OnCurrentCellSet ignores every cell until this flag is set.
            _started = true;

            RenewArrows();
            ShowGrid();
        }

        private void DeInitialize()
        {
            // Resets every shared static except _started, which callers clear themselves; the
            // preview reference is only dropped here, so callers remove the preview from the
            // entity manager first.
            _buttonProvider = null;
            _card = null;
            _cellsAttached.Clear();
            _entityAttachedTo = null;
            _lastEntityAttachedTo = null;
            _originalCellSet = null;
            _previewEntity = null;
            _prototypeId = 0;
            _cellSet = false;

            HideGrid();
        }

        public void ServerConfirmed()
        {
            WaitingForServerConfirmation = false;

            RemovePreview();
            _started = false;
            ClearArrows();
            // The card is captured before DeInitialize nulls the static _card, so its count can
            // still be checked and it can seed the next mode.
            var card = _card;
            DeInitialize();

            if (card.Count > 0)
            {
                Cell focus = null;
                // Focus goes to the cell at X+Width, Y of the last block, e.g. bounds at (8,4)
                // give (12,4).
                if (_expansionBounds != null)
                    focus = Cell.GetCell(_expansionBounds.X + _expansionBounds.Width, _expansionBounds.Y);
                if (focus != null)
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(focus, this));

                // A new instance lets the player place another extension from the same card.
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new EnclosureExtensionPlacementInputMode(card, false));
            }
        }

        public void ServerCanceled()
        {
            WaitingForServerConfirmation = false;
            // Captured before Cancel, whose DeInitialize nulls the static _card.
            var card = _card;
            Cancel();

            if (card.Count > 0)
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new EnclosureExtensionPlacementInputMode(card, false));
        }

        public override void Confirm()
        {
            _token.Dispose();

            // Only an attached extension is committed; a free-standing preview is not sent
            // anywhere, and the mode passes itself along with the template id.
            if (_entityAttachedTo != null)
                _entityAttachedTo.GetModule<EnclosureDataProvider>().CommitEnclosureExtension(_prototypeId, this);
        }

        public override void Commit()
        {
            _token.Dispose();

            // The subscription is released even when the mode never started.
            if (!_started)
                return;

            RemovePreview();
            DeInitialize();
            _started = false;
            ClearArrows();

            // Without a cell ever set there is no focus cell, and nothing to announce.
            if (_expansionBounds != null)
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, Cell.GetCell(_expansionBounds.X + _expansionBounds.Width, _expansionBounds.Y)));
        }

        public override void Cancel()
        {
            _token.Dispose();
            // Detach runs first so the enclosure gets its original cells back before DeInitialize
            // clears the saved set.
            Detach();
            RemovePreview();
            DeInitialize();
            ClearArrows();
        }

        private IEnumerator DelayedOnCurrentCellChanged(Cell cell)
        {
            yield return new WaitForEndOfFrame();
            OnCurrentCellSet(cell, true);
        }

        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);

            // Nothing happens before Start, while a commit is pending, or when the cell is
            // unchanged and no arrow is pending; a pending arrow forces a pass even for the same
            // cell.
            if (!_started || WaitingForServerConfirmation || (!changed && _arrowDirection == Vector2.zero))
                return;

            // The earlier extension is undone first, so the overlap check in GetAttachingEntity
            // sees only the enclosure's own cells.
            Detach();

            if (_arrowDirection != Vector2.zero)
            {
                // compute new cell from arrow direction
                cell = _currentCell.Translated((int)_arrowDirection.x, (int)_arrowDirection.y);
                // An arrow moves from the last snapped cell, e.g. (8,4) with direction (1,0) gives
                // (9,4); clearing the direction keeps the next call from moving again.
                _arrowDirection = Vector2.zero;
            }

            // snap position to building zone
            cell = SnapToBuildingZone(cell);

            _currentCell = cell;
            ReAttachOrPlacePreview(cell);

            if (_buttonProvider != null)
            {
                IEnumerable<NotPlacableReason> reason;
                // Confirm is enabled only while attached to an enclosure whose placable module
                // reports no invalid cells, so a free preview can never be confirmed.
                _buttonProvider.ConfirmEnabled = _entityAttachedTo != null &&
                                                 !_entityAttachedTo.GetModule<EnclosurePlacableModule>().GetInvalidCells(out reason).Any();
            }

            // From now on IsHotZone limits the hot zone to the placed block.
            _cellSet = true;

            // The existing rectangle is reset in place when present, otherwise created once.
            if (_expansionBounds != null)
                _expansionBounds.Reset(cell.X, cell.Y, 4,4);
            else
                _expansionBounds = new Rectangle2D(cell.X, cell.Y, 4, 4);

            RenewArrows();
        }

        private Cell SnapToBuildingZone(Cell cell)
        {
            // Clamps the 4x4 block inside the park rectangle, upper bound first and lower bound
            // last, so the lower bound wins if the park is under 4 cells wide. E.g. a park from x
            // 0 with width 20 and cell.X 18: 18+4 exceeds 20, so x becomes 16.
            var minX = _parkManager.ParkData.cell_x;
            var minY = _parkManager.ParkData.cell_y;
            var maxX = _parkManager.ParkData.cell_width + minX;
            var maxY = _parkManager.ParkData.cell_height + minY;
            var x = cell.X + 4 <= maxX ? cell.X : maxX - 4;
            var y = cell.Y + 4 <= maxY ? cell.Y : maxY - 4;

            x = x >= minX ? x : minX;
            y = y >= minY ? y : minY;
            return Cell.GetCell(x, y);
        }

        private void RemovePreview()
        {
            if (!PreviewPlaced)
                return;

            EntityManager.RemoveEntity(_previewEntity);
            _previewEntity = null;
        }

        private void ReAttachOrPlacePreview(Cell newCell)
        {
            // Joining a matching neighbouring enclosure takes priority; without one, the free
            // preview is shown.
            var attaching = GetAttachingEntity(newCell);
            if (attaching == null)
                PlacePreview(newCell);
            else
                AttachTo(attaching, newCell);
        }

        private void AttachTo(GameEntity attaching, Cell newCell)
        {
            if (PreviewPlaced)
                RemovePreview();

            // Kept so Detach can restore the enclosure's shape.
            _originalCellSet = attaching.Spatial.LocalCells;
            _cellsAttached.Clear();
            _cellsAttached.AddRange(GetLocalCoreCells(attaching.Spatial.Cell, newCell));
            _entityAttachedTo = attaching;
            _lastEntityAttachedTo = _entityAttachedTo;

            // The grown set is the union of the old local cells and the 16 block cells, one 1x1
            // entry each; the origin passed to Reset stays the same, so only the shape changes.
            var newCells = new CellSet(0, 0, 0, 0);
            foreach (var cell in _originalCellSet)
                newCells.Add(cell.X, cell.Y, 1, 1);

            foreach (var cell in _cellsAttached)
                newCells.Add(cell.X, cell.Y, 1, 1);

            attaching.Spatial.Reset(attaching.Spatial.Cell.X, attaching.Spatial.Cell.Y, newCells);
        }

        private IEnumerable<Cell> GetLocalCoreCells(Cell originCell, Cell previewCell)
        {
            // Turns the absolute block position into coordinates local to the enclosure origin,
            // e.g. origin (8,8) and block (12,8) give x 4..7 and y 0..3.
            var offsetX = previewCell.X - originCell.X;
            var offsetY = previewCell.Y - originCell.Y;
            var localCoreCells = new Cell[16];

            for(var x=0;x<4;x++)
            {
                for(var y=0;y<4;y++ )
                {
                    localCoreCells[x + y*4] = Cell.GetCell(x + offsetX, y + offsetY);
                }
            }
            return localCoreCells;
        }

        private void PlacePreview(Cell newCell)
        {
            if (_previewEntity == null)
                _previewEntity = _factoryManager.GetFactory<EnclosureFactory>().GetPreviewEntity(_type);

            // A floating preview means no enclosure is attached.
            _entityAttachedTo = null;
            if (!PreviewPlaced)
                EntityManager.AddEntity(_previewEntity);

            _previewEntity.Spatial.MoveTo(newCell);

            IEnumerable<NotPlacableReason> reason;
            var invalidCells = _previewEntity.GetModule<IPlacableModule>().GetInvalidCells(out reason).ToArray();
        }

        /// <summary>
        /// Finds an enclosure that the 4x4 block at newCell can join, or returns null.
        /// </summary>
        private GameEntity GetAttachingEntity(Cell newCell)
        {
            var coreCells = GetCoreCells(newCell);

            // Gathers the ring of cells bordering the block on all four sides, leaving out the row
            // above and the column to the left when the block sits at coordinate 0.
            var enclosuresToCheck = new List<Cell>();
            for (var i = 0; i <= 3; i++)
            {
                if (newCell.Y > 0)
                    enclosuresToCheck.Add(Cell.GetCell(newCell.X + i, newCell.Y - 1));
                enclosuresToCheck.Add(Cell.GetCell(newCell.X + i, newCell.Y + 4));
            }
            for (var i = 0; i <= 3; i++)
            {
                if (newCell.X > 0)
                    enclosuresToCheck.Add(Cell.GetCell(newCell.X - 1, newCell.Y + i));
                enclosuresToCheck.Add(Cell.GetCell(newCell.X + 4, newCell.Y + i));
            }


            // Keeps the entities on those cells, minus the preview itself and duplicates, that
            // carry an enclosure container module.
            var neighbors = enclosuresToCheck.SelectMany(each => EntityManager.GetNonGroundEntitiesAt(each, false))
                .Except(Enumerable.Repeat(_previewEntity, 1)).ToArray();
            neighbors = neighbors.Distinct().Where(each => each.HasModule<EnclosureContainerModule>()).ToArray();

            // The last enclosure is kept whenever it still borders the block, without checking its
            // type again; otherwise the first neighbour whose EnclosureTypes equals the card's
            // flags is taken.
            var neighbor = _lastEntityAttachedTo != null && neighbors.Contains(_lastEntityAttachedTo) ? _lastEntityAttachedTo : neighbors.Where(each => each.GetModule<EnclosureDataProvider>().EnclosureTypes == _typeFlags).FirstOrDefault();

            if (neighbor == null)
                return null;

            // The block must lie on the enclosure's 4-cell grid, e.g. an enclosure at (8,8)
            // accepts (12,8) but not (12,9), since 9 % 4 is 1 and 8 % 4 is 0.
            if (neighbor.Spatial.Cell.X % 4 != newCell.X % 4 || neighbor.Spatial.Cell.Y % 4 != newCell.Y % 4)
                return null;

            // A block that overlaps cells the enclosure already occupies cannot extend it.
            return neighbor.Spatial.OccupiedCells.Intersect(coreCells).Any() ? null : neighbor;
        }

        private static IEnumerable<Cell> GetCoreCells(Cell newCell)
        {
            var cells = new Cell[16];
            for (var x = 0; x < 4; x++)
            {
                for (var y = 0; y < 4; y++)
                {
                    // Absolute cells of the 4x4 block that starts at newCell.
                    cells[4 * x + y] = Cell.GetCell(newCell.X + x, newCell.Y + y);
                }
            }

            return cells;
        }

        private EntityManager EntityManager
        {
            get { return (EntityManager)ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager; }
        }

        private void Detach()
        {
            if (_entityAttachedTo == null)
                return;

            _entityAttachedTo.Spatial.Reset(_entityAttachedTo.Spatial.X, _entityAttachedTo.Spatial.Y, _originalCellSet);
            _originalCellSet = null;
            _cellsAttached.Clear();
            _entityAttachedTo = null;
        }

        public PlacementButtonProvider ButtonProvider
        {
            set { _buttonProvider = value; }
        }

        public override bool IsHotZone(Cell cell)
        {
            // Before any cell has been set every cell is hot; after that only cells in or touching
            // the preview, or the attached enclosure when no preview is placed.
            return !_cellSet || (PreviewPlaced ? _previewEntity.Spatial.OccupiedCells.HasContactOrContains(cell) : _entityAttachedTo.Spatial.OccupiedCells.HasContactOrContains(cell));
        }

        public override bool ShouldScrollAtBorder
        {
            get { return true; }
        }

        public void RenewArrows()
        {
            // Arrows surround the preview, or else the last block rectangle; with neither, nothing
            // is published.
            if (PreviewPlaced)
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, _previewEntity.Spatial.OccupiedCells));
            else if (_expansionBounds != null)
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, CellSetFromRect(_expansionBounds)));
        }

        protected void ClearArrows()
        {
            var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            messageBus.Publish(new ShowEntityHighlightArrowsMessage(this));
            messageBus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
        }

        private void OnMoveArrowClicked(MoveArrowClickedMessage message)
        {
            // Only records the direction; the move happens on the next OnCurrentCellSet call,
            // which runs even for an unchanged cell while a direction is pending.
            _arrowDirection = message.Direction;
        }

        protected void ShowGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
        }

        protected void HideGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
        }

        public IEnumerable<Cell> OccupiedCells
        {
            // Falls back to the block at (0,0) before any cell has been set.
            get { return GetCoreCells(_currentCell ?? Cell.GetCell(0, 0)); }
        }

        public void Flip() { }

        private CellSet CellSetFromRect(Rectangle2D rect)
        {
            var cellSet = new CellSet(0, 0, 0, 0);
            // Adds each cell of the rectangle, e.g. a 4x4 rectangle gives 16 cells.
            for (var x = 0; x < rect.Width; x++)
            {
                for (var y = 0; y < rect.Height; y++)
                {
                    cellSet.Add(Cell.GetCell(x + rect.X, y + rect.Y));
                }
            }

            return cellSet;
        }
    }
}
