namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Base of the game's input modes: remembers the current cell and calls OnCurrentCellSet telling
    /// whether the cell changed.
    /// </summary>
    public abstract class InputMode : IInputMode
    {
        private Cell _currentCell;

        public abstract void Start();
        public abstract void Confirm();
        public abstract void Commit();
        public abstract void Cancel();

        public void SetCurrentCell(Cell cell)
        {
            bool changed = cell != _currentCell;
            _currentCell = cell;
            OnCurrentCellSet(cell, changed);
        }

        protected virtual void OnCurrentCellSet(Cell cell, bool changed)
        {
        }

        public virtual void SetDown(bool down, Cell cell)
        {
        }

        public virtual void OnClicked(Cell cell)
        {
        }

        public virtual bool IsHotZone(Cell cell)
        {
            return true;
        }

        public virtual bool ShouldScrollAtBorder
        {
            get { return false; }
        }
    }
}
