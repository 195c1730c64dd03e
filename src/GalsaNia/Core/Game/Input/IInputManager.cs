using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Runs one input mode at a time and feeds it the touches of the park view.
    /// </summary>
    public interface IInputManager
    {
        IWorldPositionProvider WorldView { get; set; }
        float HandledTouchX { get; set; }
        float HandledTouchY { get; set; }
        bool SchouldScrollAtBorder { get; }

        void SetDefaultInputMode(IInputMode mode);
        bool IsDefaultInputMode();
        IInputMode GetCurrentInputMode();
        void StartInputMode(IInputMode mode);
        void StopInputMode(InputModeStop stop = InputModeStop.Canceled);

        bool Handles(Cell cell);
        void InjectDown(Cell cell);
        void InjectUp(Cell cell);
        void InjectCurrentCell(Cell cell);
        void InjectClicked(Cell cell);
        void InjectDoubleClick(Cell cell);
        void EntitySelected(GameEntity entity);
    }
}
