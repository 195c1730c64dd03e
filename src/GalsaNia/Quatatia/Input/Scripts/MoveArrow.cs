/*
 * A clickable arrow in the world. On every HitTestMessage it tests the ray against its renderer
 * and, on a hit, publishes MoveArrowClickedMessage with its Direction. The subscription lasts from
 * Awake to OnDestroy.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts {
    public class MoveArrow : MonoBehaviour {
        public Vector2 Direction;

        private GalsaNia.Core.Messages.IMessageBus _bus;
        private GalsaNia.Core.Messages.MessageSubscriptionToken _hitTestToken;

        // Use this for initialization
        private void Awake() {

            _bus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();

            _hitTestToken = _bus.Subscribe<HitTestMessage>(OnHitTest);
        }

        private void OnDestroy() {
            _hitTestToken.Dispose();
        }

        private void OnHitTest(HitTestMessage message) {
            MeshRenderer rend = gameObject.GetComponent<MeshRenderer>();

            // Renderer bounds form a world-space axis-aligned box, so rays that hit that box but
            // miss the mesh itself still count as hits.
            if (rend.bounds.IntersectRay(message.Ray)) {
                _bus.Publish(new MoveArrowClickedMessage(this, Direction));
            }
        }
    }
}
