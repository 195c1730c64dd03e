/*
 * Drives placing a card's entity on the grid. The factory manager builds the entity from the card,
 * and it can start flipped. Confirm asks the entity's data provider to commit the creation, but
 * only while no cell is invalid, and Commit marks the entity placed. While the card still has
 * copies left, Commit and Rollback chain into a fresh instance of this mode for the same card and
 * pass the last two positions along. PostStart uses those positions to pre-place the new copy next
 * to the last one. When no spot fits, it puts the entity on a fallback cell and, for an animal
 * with no suitable enclosure, offers to build one or open the shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;


namespace Assets.Scripts.ViewModels
{
    public partial class CardPlacementInputmode : MoveEntityInputMode, IStartPositionInputMode
    {
		#region private Fields

		private readonly IFactoryManager _factoryManager;
		/// <summary>
		/// Index 0 is the cell where the previous copy of this card was placed and index 1 is the
		/// one before it; either may be null, and PostStart reads them to choose the next spot.
		/// </summary>
		private readonly Cell[] _prevCells;

		#endregion private Fields

		#region public Constructor

		/// <summary>
		/// cell and prevCell become the remembered positions; a first placement passes neither, so
		/// PostStart leaves the entity where it starts unless that spot is invalid.
		/// </summary>
		public CardPlacementInputmode(ICard card, IFactoryManager factoryManager, bool drag, bool flipped, bool discardFirstInvalidMsg, Cell cell = null, Cell prevCell = null)
			: base(factoryManager.CreateNewEntityFromCard(card), drag, card, discardFirstInvalidMsg)
		{
			_factoryManager = factoryManager;
			_prevCells = new[] { cell, prevCell };
			if (flipped) Entity.Spatial.Flip();
		}

		#endregion public Constructor

		#region public Properties

		/// <summary>
		/// Write-only: assigning a cell moves the entity there through MoveTo.
		/// </summary>
		public Cell StartPosition
		{
			set { MoveTo(value); }
		}

		#endregion public Properties

		#region public Methodes

		public override void Commit()
		{
			_started = false;
			ClearInValidCells();
			ClearArrows();
			
			Entity.CurrentState = GameEntityState.Placed;

			// Placement continues only while copies remain: the view focuses just right of this
			// entity and a new mode starts; otherwise the grid is hidden.
			if( _card.Count > 0)
			{
				int column = int.MinValue;
				foreach( var cell in Entity.Spatial.OccupiedCells)
				{
					column = System.Math.Max( column, cell.X);
				}
				// The focus column is one past the rightmost occupied cell; for example, an entity
				// covering X 3 and 4 gives column 5, on the Y of the entity's anchor cell.
				column += 1;

				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(column, Entity.Spatial.Cell.Y),this));
				// The new mode remembers this entity's cell plus the cell this mode was seeded
				// with, which shifts the position history by one, and it keeps the flip state.
				ServiceLocator.Instance.GetService<IInputManager>().StartInputMode( new CardPlacementInputmode( _card, _factoryManager, false, Entity.Spatial.Flipped, true, Entity.Spatial.Cell, _prevCells[0]));
			}
			else
			{
				HideGrid();
			}

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, Cell.GetCell(Entity.Spatial.Cell.X, Entity.Spatial.Cell.Y)));
		}

		protected override void Rollback()
		{
			if( _card.Count > 0 )
			{
				int column = int.MinValue;
				foreach( var cell in Entity.Spatial.OccupiedCells)
				{
					column = System.Math.Max( column, cell.X);
				}
				column += 1;

				// Cell and flip state are read before Cancel, which removes the entity, and the
				// restarted mode reuses them; with no copies left, Rollback does nothing.
				var prevCell = Entity.Spatial.Cell;
				var flipped = Entity.Spatial.Flipped;
				Cancel();

				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(column, prevCell.Y),this));
				ServiceLocator.Instance.GetService<IInputManager>().StartInputMode( new CardPlacementInputmode( _card, _factoryManager, false, flipped, true, prevCell, _prevCells[0]));
			}
		}


		public override void Cancel()
		{
			_started = false;
			ClearInValidCells();
			ClearArrows();
			HideGrid();
			EntityManager.RemoveEntity(Entity);
		}

		public override void Confirm()
		{
			// Only a fully valid position goes on to the server, and the mode then flags that it
			// is waiting; an invalid position is ignored without a message here.
			if (!_placableModule.GetInvalidCells(out _invalidReasons).Any())
			{
				SetEnclosures();
				WaitingForServerConfirmation = true;
				Entity.GetModules<IGameEntityDataProvider>().First().CommitEntityCreation(this);
			}
		}

		protected override void PostStart()
		{
			base.PostStart ();

			var nextCell = _prevCells[0];
			Cell stickyCell = null;
			// With no remembered cell, a valid start position is kept as is; only an invalid start
			// makes the search run around the entity's own cell.
			if (nextCell == null) {
				if (_placableModule.GetInvalidCells(out _invalidReasons).Any()) {
					nextCell = Entity.Spatial.Cell;
				} else {
					return;
				}
			}

			//get stickyCell
			if (_prevCells[0] != null && _prevCells[1] != null) {
				int deltaX = _prevCells[0].X - _prevCells[1].X;
				int deltaY = _prevCells[0].Y - _prevCells[1].Y;
				var prevMember = Entity.Spatial.OccupiedCells;
				// The sticky cell repeats the step between the last two placements when that step
				// is no larger than the footprint. For example, previous cells (5,3) and (3,3)
				// give a delta of (2,0), so with a width of at least 2 the next try is (7,3).
				if (Math.Abs(deltaX) <= prevMember.Bounds.Width && Math.Abs(deltaY) <= prevMember.Bounds.Height) {
					stickyCell = Cell.GetCell(_prevCells[0].X + deltaX, _prevCells[0].Y + deltaY);
				}
			}

			//if stickyCell is valid, return
			if (stickyCell != null) {
				if (CheckCell(stickyCell)) {
					return;
				}
			}
			var directions = new [] {
				Cell.GetCell(1, 0),
				Cell.GetCell(0, 1),
				Cell.GetCell(-1, 0),
				Cell.GetCell(0, -1)
			};

			foreach (var direction in directions) {
				// Neighbours lie one footprint away and are tried in +X, +Y, -X, -Y order; from
				// (4,2) with bounds 2 wide and 3 high, the tries are (6,2), (4,5), (2,2) and
				// (4,-1).
				var checkedCell = Cell.GetCell(direction.X * Entity.Spatial.OccupiedCells.Bounds.Width + nextCell.X, direction.Y  * Entity.Spatial.OccupiedCells.Bounds.Height + nextCell.Y);
				if (CheckCell(checkedCell)) {
					return;
				}
			}

			// No candidate fits, so the entity is put on the fallback cell anyway and the
			// no-matching-enclosure reason is shown.
			OnCurrentCellSet(nextCell, true);
			AnimalPlaceableCheck(Entity);


			ShowPlacementReasons (new []{NotPlacableReason.NoMatchingEnclosure});
		}

		/// <summary>
		/// Acts only on entities with an AnimalDataProvider. If no collected enclosure's container
		/// module accepts the animal, a popup offers the shop when no owned enclosure card matches,
		/// or offers to place the first matching card.
		/// </summary>
		private void AnimalPlaceableCheck(GameEntity entity)
		{

			// check if this animal is valid animal.
			if (entity.HasModule<AnimalDataProvider>())
			{
				// check if this has any matched enclousre 
				// if not show notification
				bool matchedEclousure = false;
				var enclousures = GameEntityCollector.Instance.GetGameobjectByType(GameEntityCollector.Type.Enclosure);
				for (var i = 0; i < enclousures.Count; i++)
				{
					if (enclousures[i].GetComponent<GameEntityComponent>().GameEntity.HasModule<EnclosureContainerModule>()
						&& enclousures[i].GetComponent<GameEntityComponent>().GameEntity.GetModule<EnclosureContainerModule>().ValidEnclosureCheck(entity))
					{
						matchedEclousure = true;
						break;
					}
				}

				if (!matchedEclousure)
				{
					var cardManager = ServiceLocator.Instance.GetService<ICardManager>();
					var category = CardUtils.GetDefaultEnclosureCategoryForAnimal(entity.GetModule<AnimalDataProvider>());
					// A card matches when it has copies left, is an enclosure, and shares at least
					// one category bit with the animal's default enclosure category.
					var cards = cardManager.GetUserCards().Where(card => card.stack_size > 0 && card.type == CardType.Enclosure && (category & card.category) > 0).ToList();



					if (cards.Count == 0)
					{
						ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, typeof(StandardNotification), new List<NotificationButton>()
						{
							new NotificationButton(Loca.Get("alert_button_yes_goto_shop"), OnToShop(entity.GetModule<AnimalDataProvider>())),
							new NotificationButton(Loca.Get("alert_button_not_now"), null)
						}, new StandardNotificationData()
						{
							Title = Loca.Get("not_placable_reason_scrollingmessage_no_matching_enclosure"),
							Content = Loca.Get("no_enclosure_notification_animal"),
							Icon = "success"
						}));
					}
					else
					{
						ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, typeof(StandardNotification), new List<NotificationButton>()
						{
							new NotificationButton(Loca.Get("alert_button_yes_build_enclosure"), OnPlaceEnclosure(cards[0])),
							new NotificationButton(Loca.Get("alert_button_not_now"), null)
						}, new StandardNotificationData()
						{
							Title = Loca.Get("not_placable_reason_scrollingmessage_no_matching_enclosure"),
							Content = Loca.Get("popup_enclosure_in_library_text"),
							Icon = "success"
						}));
					}
				}
			}
		}
		/// <summary>
		/// The returned delegate starts a fresh placement of the given card with no remembered
		/// cells and announces the card as selected.
		/// </summary>
		private NotificationButton.NotificationDelegate OnPlaceEnclosure(ICard card)
		{
			return notification =>
			{
				ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new CardPlacementInputmode(card, _factoryManager, false, false, true, null));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new CardSelectedMessage(this, card));
				Debug.LogWarning("in cardbar "+card.name);
			};
		}
		private NotificationButton.NotificationDelegate OnToShop(AnimalDataProvider animalData)
		{
			return notification =>
			{
				// Filters the shop to enclosures and enclosure objects in the animal's default
				// category.
				var filter = new CardFilter(CardType.Enclosure | CardType.Enclosure_Object,CardUtils.GetDefaultEnclosureCategoryForAnimal(animalData));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ShopWindowAction { Filter = filter },true));
			};
		}

		/// <summary>
		/// On success this also moves the entity to the cell, which is why callers stop at the
		/// first true result.
		/// </summary>
		private bool CheckCell(Cell cell)
		{
			if (Entity.GetModule<IPlacableModule>().AnyInvalidCellsAt(cell))
			{
				return false;
			}
			OnCurrentCellSet(cell, true);
			return true;
		}
		#endregion public Methodes

	
    }
}
