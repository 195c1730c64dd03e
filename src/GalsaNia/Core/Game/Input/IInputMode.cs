namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// A way of handling taps and drags on the park grid; the input manager runs one at a time.
    /// Start when it becomes active; Confirm, Commit or Cancel when it is stopped.
    /// </summary>
    public interface IInputMode
    {
        void Start();
        void Confirm();
        void Commit();
        void Cancel();
        void SetCurrentCell(Cell cell);
        void SetDown(bool down, Cell cell);
        void OnClicked(Cell cell);
        bool IsHotZone(Cell cell);
        bool ShouldScrollAtBorder { get; }
    }
}
