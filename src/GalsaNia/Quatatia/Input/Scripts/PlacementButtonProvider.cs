using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Input.Scripts
{
    /// <summary>
    /// Place this script on the buttons that are displayed when in placement mode.
    /// </summary>
    public class PlacementButtonProvider : MoveToGameObject
    {
        /// <summary>
        /// Collected once in Awake, including inactive widgets, so LateUpdate can mark every child
        /// as changed even while hidden.
        /// </summary>
        private IEnumerable<UIWidget> _children;
        private bool _confirmEnabled;

        private InputManager _input;

        public PlacementButton CancelButton;

        public PlacementButton ConfirmButton;

        public PlacementButton FlipButton;
        private IPlacementInputMode _placementInputMode;

        /// <summary>
        /// Checks if confirming the placement is valid.
        /// </summary>
        /// <value><c>true</c> if confirming the placement is valid; otherwise, <c>false</c></value>
        public bool ConfirmEnabled
        {
            get
            {
                return _confirmEnabled;
            }
            set
            {
                _confirmEnabled = value;
            }
        }


        public new void Awake()
        {
            base.Awake();

            IServiceLocator locator = ServiceLocator.Instance;
            // The cast to the concrete InputManager fails if the registered IInputManager is
            // another implementation.
            _input = (InputManager) locator.GetService<IInputManager>();
            // Subscribed for the lifetime of this object; removed again in OnDestroy.
            _input.OnInputModeChanged += OnInputModeChanged;
            _children = GetComponentsInChildren<UIWidget>(true);
        }

        private void OnDestroy()
        {
            if (_input != null)
            {
                _input.OnInputModeChanged -= OnInputModeChanged;
            }
        }

        private void Update()
        {
            if (ConfirmButton != null)
            {
                // Copied every frame so the confirm button follows whatever the placement mode
                // last set on ConfirmEnabled.
                ConfirmButton.isEnabled = _confirmEnabled;
            }
        }

        /// <summary>
        /// Cancels the current placement input.
        /// </summary>
        public void CancelInputMode()
        {
            _input.StopInputMode(InputModeStop.SMInputModeStopByCancel);
        }


        /// <summary>
        /// Confirms the placment.
        /// </summary>
        public void ConfirmInputMode()
        {
            _input.StopInputMode(InputModeStop.SMInputModeStopByOK);
        }

        /// <summary>
        /// Hide the buttons.
        /// </summary>
        private void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Show the buttons.
        /// </summary>
        private void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Is called then the current input mode changes.
        /// </summary>
        /// <param name='sender'>
        /// The sender of the event.
        /// </param>
        /// <param name='e'>
        /// The event arguments.
        /// </param>
        private void OnInputModeChanged(object sender, System.EventArgs e)
        {
            // Null when the new mode is not a placement mode, which makes GetWorldPosition fall
            // back to the touch position and FlipEntity do nothing.
            _placementInputMode = _input.GetCurrentInputMode() as IPlacementInputMode;

            //a committable input mode has been started
            if (_input.GetCurrentInputMode() is ICommittableInputMode)
            {
                // Shown before registering, so the mode sees an active provider as soon as it gets
                // it.
                Show();
                //registers this class as button provider
                if (_input.GetCurrentInputMode() is ICommittableInputMode)
                {
                    ((ICommittableInputMode) _input.GetCurrentInputMode()).ButtonProvider = this;
                }
            }
            //another input mode has been started
            else
            {
                // Any non-committable mode hides the whole button group.
                Hide();
            }
        }


        /// <summary>
        /// Called after a frame update, it updates the position of the GUI elements.
        /// </summary>
        public override void LateUpdate()
        {
            // The base class updates mVisible, which the three buttons then follow.
            base.LateUpdate();

            //update visibility
            ConfirmButton.gameObject.SetActive(mVisible);
            CancelButton.gameObject.SetActive(mVisible);
            FlipButton.gameObject.SetActive(mVisible);

            // Each widget is marked changed every frame so NGUI redraws it at the position that
            // moved.
            foreach (UIWidget ui in _children)
            {
                ui.MarkAsChanged();
            }
        }

        /// <summary>
        /// Returns the world position of the touch injection on the screen.
        /// </summary>
        /// <returns>The world position of the touch injection.</returns>
        protected override Vector3 GetWorldPosition()
        {
            if (_placementInputMode != null)
            {
                // Grid Y maps to negative world Z. For example, cells (2,3) and (4,5) average to
                // (3, 0, -4).
                Vector3 centerPos = new Vector3();
                foreach(Cell c in _placementInputMode.OccupiedCells)
                {
                    centerPos += new Vector3(c.X, 0, -c.Y);
                }
                // An empty OccupiedCells divides by zero, giving NaN components.
                centerPos /= _placementInputMode.OccupiedCells.Count();
                return centerPos;
            }
            // Same axis mapping as above, applied to the touch that was last handled.
            return new Vector3(_input.HandledTouchX, 0, -_input.HandledTouchY);
        }

        /// <summary>
        /// Called when the flip button is pressed and flips the current entity.
        /// </summary>
        public void FlipEntity()
        {
            if (_placementInputMode == null)
            {
                return;
            }
            _placementInputMode.Flip();
        }
    }
}
