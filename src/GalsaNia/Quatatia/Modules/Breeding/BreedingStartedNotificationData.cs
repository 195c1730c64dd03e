/*
 * Standard notification data extended with the enclosure entity a breeding started in. Enclosure
 * is settable and stays null until it is assigned.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class BreedingStartedNotificationData : StandardNotificationData
    {
        public BreedingStartedNotificationData()
        {
        }

        /// <summary>
        /// Enclosure that breeding happens in.
        /// </summary>
        public GameEntity Enclosure { get; set; }
    }
}
