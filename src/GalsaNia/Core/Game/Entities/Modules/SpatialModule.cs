using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// Where an entity is and which cells it covers. X/Y is the (possibly fractional) position, Cell
    /// the cell it falls in; LocalCells is the footprint relative to Cell and OccupiedCells the same
    /// footprint in park cells. Flipping mirrors the footprint across the diagonal (X and Y swap).
    /// Every move, flip and Reset is reported to the entity's ISpatialStateListener modules with the
    /// cells occupied before.
    /// </summary>
    public class SpatialModule : ISpatialModule
    {
        protected readonly GameEntity _entity;
        private CellSet _localCells = new CellSet(0, 0, 0, 0);
        private CellSet _occupiedCells;

        public SpatialModule(GameEntity entity)
        {
            _entity = entity;
        }

        public float X { get; private set; }
        public float Y { get; private set; }
        public bool Flipped { get; private set; }

        public Cell Cell
        {
            get { return Cell.GetCell((int)Math.Floor(X), (int)Math.Floor(Y)); }
        }

        public CellSet LocalCells
        {
            get { return _localCells; }
        }

        public CellSet OccupiedCells
        {
            get
            {
                if (_occupiedCells == null)
                {
                    _occupiedCells = ToGlobal(_localCells);
                }
                return _occupiedCells;
            }
        }

        /// <summary>
        /// Places a new entity with its footprint; nobody is told.
        /// </summary>
        public void Init(float x, float y, CellSet localCells)
        {
            X = x;
            Y = y;
            _localCells = localCells;
            _occupiedCells = null;
        }

        /// <summary>
        /// Places the entity with a new footprint and reports it as deformed; an entity in no manager
        /// yet (a factory shaping a preview) is only placed, as by Init.
        /// </summary>
        public void Reset(float x, float y, CellSet localCells)
        {
            var old = OccupiedCells;
            Init(x, y, localCells);
            foreach (var each in _entity.EntityManager == GameEntity.Detached ? Enumerable.Empty<ISpatialStateListener>() : Listeners())
            {
                each.OnDeformed(old);
            }
        }

        public void MoveTo(float x, float y)
        {
            if (x == X && y == Y)
            {
                return;
            }
            var oldCell = Cell;
            var old = OccupiedCells;
            X = x;
            Y = y;
            _occupiedCells = null;
            var newCell = Cell;
            foreach (var each in Listeners())
            {
                each.OnSpatialMoved(oldCell, newCell, old);
            }
        }

        public void MoveTo(Cell cell)
        {
            MoveTo(cell.X, cell.Y);
        }

        public void Move(int dx, int dy)
        {
            MoveTo(X + dx, Y + dy);
        }

        public void Flip()
        {
            var old = OccupiedCells;
            var flipped = new CellSet(0, 0, 0, 0);
            foreach (var each in _localCells)
            {
                flipped.Add(each.Flipped());
            }
            _localCells = flipped;
            Flipped = !Flipped;
            _occupiedCells = null;
            foreach (var each in Listeners())
            {
                each.OnSpatialFlipped(old);
            }
        }

        public Cell ToLocal(Cell cell)
        {
            var origin = Cell;
            return Cell.GetCell(cell.X - origin.X, cell.Y - origin.Y);
        }

        public Cell ToGlobal(Cell cell)
        {
            var origin = Cell;
            return Cell.GetCell(cell.X + origin.X, cell.Y + origin.Y);
        }

        public CellSet ToGlobal(IEnumerable<Cell> localCells)
        {
            var origin = Cell;
            var result = new CellSet(0, 0, 0, 0);
            foreach (var each in localCells)
            {
                result.Add(each.Translated(origin.X, origin.Y));
            }
            return result;
        }

        private IEnumerable<ISpatialStateListener> Listeners()
        {
            return _entity.GetModules<ISpatialStateListener>();
        }
    }
}
