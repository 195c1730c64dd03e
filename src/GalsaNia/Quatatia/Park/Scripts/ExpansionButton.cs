/*
 * On-screen button anchored to a fixed world Position, shown only while the active park is the own
 * one and scaled with camera zoom.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Scripts
{
    public class ExpansionButton : MoveToGameObject
    {
        public Vector3 Position;
        public string Direction;

        private CameraComponent _camera;
        private MessageSubscriptionToken _token;

        protected override Vector3 GetWorldPosition()
        {
            return Position;
        }

        public void Awake()
        {
            base.Awake();
            _token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ParkSwitchedMessage>(OnParkSwitched);

            if (_camera == null)
            {
                _camera = FindObjectOfType<CameraComponent>();
            }
        }

        void OnDestroy()
        {
            // Disposing the token ends the bus subscription made in Awake.
            _token.Dispose();
        }

        void OnParkSwitched(ParkSwitchedMessage obj)
        {
            // A destroyed Unity object compares as false, so a message arriving after destruction
            // does not touch gameObject.
            if (this)
            {
                gameObject.SetActive(obj.IsOwn);
            }
        }

        protected override float Scale
        {
            // Scale grows linearly with zoom, so zoom 1.5 gives 3.
            get { return _camera.Zoom * 2; }
        }
    }
}
