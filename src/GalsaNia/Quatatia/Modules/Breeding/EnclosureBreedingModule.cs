/*
 * Entity module that attaches breeding to an enclosure entity. Setting Owner caches the owner's
 * EnclosureContainerModule, which IsBreedingPossible then queries. The module keeps the current
 * breeding and a pin-position flag that BreedingPinComponent reads and clears. Both the
 * context-menu button and a pin click publish the same Navigate message, which opens
 * BreedingWindow with a BreedingWindowAction that holds the owner. The simulation callbacks do
 * nothing.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Input.Scripts;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class EnclosureBreedingModule : IGameEntityModule, IContextMenuSpecialButtonProvider, ISimulationListener
	{
		private EnclosureContainerModule _enclosure;
		private GameEntity _owner;
		/// <summary>
		/// Raised in the constructor and lowered in the finalizer, so it counts instances that have
		/// not yet been collected, not instances still in use.
		/// </summary>
		public static int InstanceCount = 0;
		private IMessageBus _bus;

		public EnclosureBreedingModule ()
		{
			UpdatePinPosition = false;
			// The message bus is fetched once, when the module is constructed, so the service must
			// be registered before any module is created.
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			InstanceCount++;
		}

		public GameEntity Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;

				// Owner must be assigned before IsBreedingPossible is called, because that method
				// uses the cached enclosure module without a null check.
				_enclosure = value == null ? null : Owner.GetModule<EnclosureContainerModule> ();
			}
		}

		~EnclosureBreedingModule()
		{
			InstanceCount--;
		}

		public void AdvanceSimulation (ParkState state)
		{
		}

		public void UpdateSimulation ()
		{
		}

		public Cell GetBreedingPinPosition ()
		{
			// LINQ's OrderBy is stable and the later call becomes the primary key, so this picks
			// the lowest X and, among equal X, the lowest Y. For cells (2,5), (1,7) and (1,3) it
			// returns (1,3). First throws if the entity occupies no cells.
			var lowerCell = Owner.Spatial.OccupiedCells.OrderBy (cell => cell.Y).OrderBy (cell => cell.X).First ();

			return lowerCell;
		}

		public void BreedingPinClicked()
		{
			BreedingWindowAction action = new BreedingWindowAction() { Enclosure = Owner };
			var navMessage = new Navigate(this, typeof(BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);

			_bus.Publish(navMessage);
		}

		public BreedingState IsBreedingPossible()
		{
			// The checks run in order and the first match wins. For example, an enclosure with one
			// grown animal and one baby passes the any-animal check but returns NotEnoughAnimals,
			// because the grown count is 1. A running breeding is reported before any animal
			// check.
			if (CurrentBreeding != null)
			{
				return BreedingState.InProgress; // Slot not Free
			}
			else if (_enclosure.GetAnyAnimal() == null)
			{
				return BreedingState.NoAnimals; // No animals in enclosure !
			}
			else if (_enclosure.GetGrownAnimalsCount() < 2)
			{
				return BreedingState.NotEnoughAnimals; // One animal (or less) in enclosure !
			}
            else if (!_enclosure.IsCoupleAvailable())
			{
				return BreedingState.NoCouple; // No couple available => Babies ?
			}
			else
			{
				return BreedingState.Possible;
			}
		}

		public ContextMenuButtonConfig GetSpecialButton ()
		{
			// OnBreed is the click handler; the last argument is a localized string for the
			// button.
			return new ContextMenuButtonConfig(string.Empty, "züchten_n" , OnBreed, true, Loca.Get("tt_context_menu_building_breed"));
		}

		private void OnBreed(ContextMenuButton button)
		{
			_bus.Publish(new Navigate(this, typeof(BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new BreedingWindowAction() { Enclosure = _owner }));
		}

		/// <summary>
		/// Set from outside. The pin shows only while this is not null.
		/// </summary>
		public VOBreeding CurrentBreeding { get; set; }

		/// <summary>
		/// Starts false. BreedingPinComponent repositions the pin while this is true and then
		/// clears it, so setting it to true asks for one reposition.
		/// </summary>
		public bool UpdatePinPosition { get; set; }
	}
}
