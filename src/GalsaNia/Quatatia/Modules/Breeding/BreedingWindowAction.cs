/*
 * Window action for showing the breeding window. EnclosureBreedingModule sets Enclosure to its
 * owner entity and sends the action inside a Navigate message for BreedingWindow, so the window
 * gets the enclosure it should work on.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class BreedingWindowAction : BaseWindowAction
    {
        public BreedingWindowAction()
        {
        }

        /// <summary>
        /// Enclosure that breeding happens in.
        /// </summary>
        public GameEntity Enclosure { get; set; }
    }
}
