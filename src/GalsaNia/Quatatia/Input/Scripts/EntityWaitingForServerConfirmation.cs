/*
 * Marks a placement still awaiting the server. It anchors over the centre of the placement's
 * occupied cells and destroys itself when a confirmation for that same placement arrives.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class EntityWaitingForServerConfirmation : MoveToGameObject {
        private MessageSubscriptionToken _token;
        public IPlacementInputMode Placement { get; set; }

        /// <summary>
        /// Averages the occupied cells, e.g. (2, 3) and (4, 3) give (3, 0, -3). Grid Y becomes
        /// negative world Z.
        /// </summary>
        protected override Vector3 GetWorldPosition()
        {
            Vector3 vector3;
            vector3 = new Vector3();
            foreach (var each in Placement.OccupiedCells) {
                vector3 += new Vector3(each.X, 0, -each.Y);
            }

            vector3 /= Placement.OccupiedCells.Count();
            return vector3;
        }

        protected override void OnAwake() {
            base.OnAwake();
            _token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ServerConfirmationReceivedMessage>(OnConfirmationReceived);
        }

        private void OnConfirmationReceived(ServerConfirmationReceivedMessage message) {
            // Placements are compared by reference, so only the message for this exact placement
            // object removes the icon.
            if (message.Placement == Placement) {                
                _token.Dispose();
                _token = null;
                Destroy(gameObject);                
            }
        }
    }
}
