using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.ContainerMessages;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Customer.Scripts;
using GalsaNia.Quatatia.Modules.Customer.Scripts.Highscores;
using GalsaNia.Quatatia.Modules.Customer.Scripts.Highscores.Messages;
using GalsaNia.Quatatia.Modules.Dialog;
using GalsaNia.Quatatia.Modules.Dialog.Scripts;
using GalsaNia.Quatatia.Modules.Invite;
using GalsaNia.Quatatia.Modules.Invite.Scripts;
using GalsaNia.Quatatia.Modules.LogIn.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Placementmode.Scripts;
using GalsaNia.Quatatia.Modules.Popups.Scripts;
using GalsaNia.Quatatia.Modules.Popups.Scripts.FacebookPopup;
using GalsaNia.Quatatia.Modules.Popups.Scripts.LocalNotifications;
using GalsaNia.Quatatia.Modules.Quest.Scripts.QuestHud;
using GalsaNia.Quatatia.Modules.Quest.Scripts.QuestJournal;
using GalsaNia.Quatatia.Modules.Scoutzknivez.Scripts;
using GalsaNia.Quatatia.Modules.Seaside.Habitats.Scripts;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Animals;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Breeding;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Consulate;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Currency;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Habitat;
using GalsaNia.Quatatia.Modules.Shop.Scripts.HabitatComponent;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Items;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ParkArea;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ParkArea.StandardArea;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ParkArea.Weather;
using GalsaNia.Quatatia.Modules.Shop.Scripts.Powerup;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ShopDetails;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ShopDetails.Speedup;
using GalsaNia.Quatatia.Modules.Shop.Scripts.ShopDetails.Vip;
using GalsaNia.Quatatia.Modules.Shop.Scripts.TecTree;
using GalsaNia.Quatatia.Modules.Shop.Scripts.TecTreeUnlock;
using GalsaNia.Quatatia.Modules.Social.Scripts;
using GalsaNia.Quatatia.Modules.Social.Scripts.Multiplayer;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Modules.Urgency.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Presets;
using GalsaNia.Quatatia.Park.Components;
using GalsaNia.Quatatia.Park.Components.Special;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// Passed with the Navigate message that opens the breeding window, telling it which enclosure
    /// to show. Both the context-menu button and the pin click build one from the module's owner.
    /// </summary>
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
