using System;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Holds the default input mode (the park view's scrolling) and at most one other mode on top.
    /// Starting a mode cancels the one running; stopping it ends it the way the reason says and
    /// restarts the default mode. OnInputModeChanged is raised after every switch.
    /// </summary>
    public class InputManager : IInputManager
    {
        private IInputMode _default;
        private IInputMode _current;

        public event EventHandler OnInputModeChanged;

        public IWorldPositionProvider WorldView { get; set; }
        public float HandledTouchX { get; set; }
        public float HandledTouchY { get; set; }

        public bool SchouldScrollAtBorder
        {
            get { return _current != null && _current.ShouldScrollAtBorder; }
        }

        public void SetDefaultInputMode(IInputMode mode)
        {
            if (_current == null || _current == _default)
            {
                _current = mode;
            }
            _default = mode;
        }

        public bool IsDefaultInputMode()
        {
            return _current == _default;
        }

        public IInputMode GetCurrentInputMode()
        {
            return _current;
        }

        public void StartInputMode(IInputMode mode)
        {
            var old = _current;
            _current = mode;
            if (old != null && old != mode)
            {
                old.Cancel();
            }
            mode.Start();
            Changed();
        }

        /// <summary>
        /// Ends the running mode (Confirm for SMInputModeStopByOK, Commit for Commit, Cancel
        /// otherwise) and returns to the default mode, unless the ended mode started another one.
        /// </summary>
        public void StopInputMode(InputModeStop stop = InputModeStop.Canceled)
        {
            var mode = _current;
            _current = _default;
            if (mode != null && mode != _default)
            {
                switch (stop)
                {
                    case InputModeStop.SMInputModeStopByOK:
                        mode.Confirm();
                        break;
                    case InputModeStop.Commit:
                        mode.Commit();
                        break;
                    default:
                        mode.Cancel();
                        break;
                }
            }
            if (_current == _default)
            {
                if (_default != null)
                {
                    _default.Start();
                }
                Changed();
            }
        }

        public bool Handles(Cell cell)
        {
            return _current != null && _current.IsHotZone(cell);
        }

        public void InjectDown(Cell cell)
        {
            if (_current != null)
            {
                _current.SetDown(true, cell);
            }
        }

        public void InjectUp(Cell cell)
        {
            if (_current != null)
            {
                _current.SetDown(false, cell);
            }
        }

        public void InjectCurrentCell(Cell cell)
        {
            if (_current != null)
            {
                _current.SetCurrentCell(cell);
            }
        }

        public void InjectClicked(Cell cell)
        {
            if (_current != null)
            {
                _current.OnClicked(cell);
            }
        }

        /// <summary>
        /// Input modes know no double tap; it reaches them as a click.
        /// </summary>
        public void InjectDoubleClick(Cell cell)
        {
            InjectClicked(cell);
        }

        /// <summary>
        /// Nothing in the game reacts to a selection through the input manager; the park view opens
        /// its context menu itself.
        /// </summary>
        public void EntitySelected(GameEntity entity)
        {
        }

        private void Changed()
        {
            var handler = OnInputModeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
