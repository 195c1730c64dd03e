/*
 * For each WaitingForServerConfirmationMessage, spawns a waiting icon under this object and gives
 * it both cameras and the message's placement, which the icon uses to position itself and to
 * destroy itself once the placement is confirmed. The subscription lasts from Awake to OnDestroy.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts {
    public class EntityInfosComponent : MonoBehaviour {
        public GameObject WaitingIconPrefab;
        public Camera GameCam, UICam;

        private Core.Messages.MessageSubscriptionToken _waitingToken;

        private void Awake() {
            _waitingToken = ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Subscribe<WaitingForServerConfirmationMessage>(OnWaitingMessage);
        }

        private void OnDestroy() {
            _waitingToken.Dispose();
        }

        private void OnWaitingMessage(WaitingForServerConfirmationMessage message) {
            GameObject waitingIcon = NGUITools.AddChild(gameObject, WaitingIconPrefab);
            EntityWaitingForServerConfirmation component = waitingIcon.GetComponent<EntityWaitingForServerConfirmation>();
            component.GameCam = GameCam;
            component.UICam = UICam;
            component.Placement = message.Placement;
        }
    }
}
