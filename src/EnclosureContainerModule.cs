/*
 * Tracks the entities placed inside an enclosure entity and keeps them moving and flipping with
 * it. It checks whether an animal or enclosure object may be placed, and routes fodder card drops
 * to chargeable contents. RegisterContainedEntity and UnregisterContainedEntity maintain the
 * _containedObjects set and set or clear each object's IEnclosureObjectModule.EnclosureEntity
 * back-link. The placement checks read that set together with the enclosure's
 * EnclosureDataProvider and the global inner cells from its BorderModule. The constructor
 * subscribes to DragDropMessage on the bus, and Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

public class EnclosureContainerModule : IDisposable, IGameEntityModule, ICanCancelEntityRemoval, ISpatialStateListener,
	IHostsEntities, IConstrainedClickArea
{
	/// <summary>
	/// The enclosure entity this module belongs to; its Spatial and its BorderModule,
	/// EnclosureDataProvider and EnclosureBreedingModule are read throughout.
	/// </summary>
	private readonly GameEntity _entity;
	/// <summary>
	/// Left null until the DataProvider property first fetches and caches it.
	/// </summary>
	private EnclosureDataProvider _dataProvider;
	/// <summary>
	/// Registered contents; being a set, registering the same entity twice keeps a single entry.
	/// </summary>
	private readonly HashSet<GameEntity> _containedObjects;
	private GameEntity _owner;
	private MessageSubscriptionToken _token;
	private bool _disposed;
	/// <summary>
	/// Incremented in the constructor and decremented in the finalizer.
	/// </summary>
	public static int InstanceCount = 0;

	public EnclosureContainerModule(GameEntity entity, IMessageBus messageBus)
	{
		_entity = entity;
		_containedObjects = new HashSet<GameEntity>();
		// The token is kept so Dispose can end the drag/drop subscription.
		_token = messageBus.Subscribe<DragDropMessage>(OnDragDrop);
		InstanceCount++;
	}

#region ISpatialStateListener implementation
	/// <summary>
	/// Shifts every contained object by the enclosure's own delta, e.g. a move from (3,4) to (5,1)
	/// gives dx=2, dy=-3 for each contained spatial.
	/// </summary>
	void ISpatialStateListener.OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
	{
		int dx = @new.X - old.X;
		int dy = @new.Y - old.Y;

		foreach (SpatialModule each in _containedObjects.Select(each => each.Spatial))
		{
			each.Move(dx, dy);
		}
	}

	/// <summary>
	/// Each object is flipped, then its cell is mirrored within the enclosure by converting to
	/// local coordinates, flipping and converting back to global.
	/// </summary>
	void ISpatialStateListener.OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
	{
		foreach (SpatialModule each in _containedObjects.Select(each => each.Spatial))
		{
			each.Flip();
			each.MoveTo(_entity.Spatial.ToGlobal(_entity.Spatial.ToLocal(each.Cell).Flipped()));
		}
	}

	void ISpatialStateListener.OnDeformed(IEnumerable<Cell> oldOccupiedCells)
	{
	}
#endregion

 #region ICanCancelEntityRemoval implementation

	EntityRemovalCancelResult ICanCancelEntityRemoval.GetCancelResult()
	{
		// Each contained object's ICanCancelEnclosureRemoval modules are asked in turn, and the
		// first result that forbids removal is returned before breeding is even checked.
		var firstCancelResult = _containedObjects.SelectMany(each => each.GetModules<ICanCancelEnclosureRemoval>())
			.Select(each => each.GetCancelResultOfEnclosure())
			.Where(each => !each.CanEntityBeRemoved)
			.FirstOrDefault();

		if (firstCancelResult != null)
		{
			return firstCancelResult;
		}
		
		if (IsBreeding)
		{
			return new IsBreedingCancelResult();
		}

		return EntityRemovalCancelResult.Empty;
	}
	 #endregion
	 
	/// <summary>
	/// Adds the entity, points its enclosure-object modules at this enclosure and, for animals,
	/// assigns a temporary gender that balances the group before publishing
	/// EntityStateChangedMessage.
	/// </summary>
	public void RegisterContainedEntity(GameEntity entity)
	{
		if (_containedObjects.Contains(entity))
		{
			// Already registered
			return;
		}
		_containedObjects.Add(entity);

		foreach (var each in entity.GetModules<IEnclosureObjectModule>())
		{
			each.EnclosureEntity = _entity;
		}

		foreach (var each in entity.GetModules<AnimalDataProvider>())
		{
			// GetNextGender excludes the entity itself, so its current gender does not count
			// toward the balance.
			each.SetTempGender(GetNextGender(entity));
			
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, entity));
		}
	}

	/// <summary>
	/// Only links the enclosure-object modules of non-ground entities on the enclosure's cells;
	/// _containedObjects is not filled here, so the placement checks do not see them until they are
	/// registered.
	/// </summary>
	public void InitializeContainedEntities()
	{
		foreach (var each in _entity.Spatial.OccupiedCells.SelectMany(eachCell =>
			_entity.EntityManager.GetNonGroundEntitiesAt(eachCell, false)
				.SelectMany(eachEntity => eachEntity.GetModules<IEnclosureObjectModule>())))
		{
			each.EnclosureEntity = _entity;
		}
	}

	/// <summary>
	/// Returns the gender of the next entity getting rehomed from the enclosure.
	/// </summary>
	/// <param name="exclude">The entity that is currently being rehomed into this enclosure.</param>
	/// <returns>Usually the gender less common among contained entities (excluding the soon-to-be rehomed) is returned. If no other entites are contained in the enclosure, <see cref="AnimalGender.FEMALE"/> will be returned.</returns>
	private AnimalGender GetNextGender(GameEntity exclude)
	{
		// Except with a one-element sequence removes the excluded entity.
		var containedEntities =
			ContainedUnits
				.Except(Enumerable.Repeat(exclude, 1))
				.SelectMany(each => each.GetModules<AnimalDataProvider>()).ToArray();

		var maleCount = containedEntities.Count(each => each.Gender == AnimalGender.MALE);
		// Every gender other than MALE is counted as female here.
		var femaleCount = containedEntities.Length - maleCount;

		// Ties give FEMALE: 2 males and 2 females gives FEMALE, 1 male and 2 females gives MALE,
		// and an empty enclosure (0 >= 0) gives FEMALE.
		return maleCount >= femaleCount ? AnimalGender.FEMALE : AnimalGender.MALE;
	}

	public void UnregisterContainedEntity(GameEntity entity)
	{
		if (!_containedObjects.Contains(entity))
		{
			// Not registered
			return;
		}

		// Unknown entities were already turned away above, so this removal always hits.
		_containedObjects.Remove(entity);

		foreach (var each in entity.GetModules<IEnclosureObjectModule>())
		{
			// The back-link is cleared so the object no longer refers to this enclosure.
			each.EnclosureEntity = null;
		}
	}

	#region properties

	private EnclosureDataProvider DataProvider
	{
		get
		{
			// The module is fetched once on first use and reused afterwards.
			return _dataProvider ?? (_dataProvider = _entity.GetModule<EnclosureDataProvider>());
		}
	}

	public IEnumerable<GameEntity> ContainedUnits
	{
		get
		{
			// This is the live set, not a copy, so registering or unregistering while a caller
			// enumerates it makes that enumeration throw.
			return _containedObjects;
		}
	}

	#endregion properties

	#region cell checking

	/// <summary>
	/// An array of <see cref="Cell"/>s of the given entity that are not valid to be placed within this enclosure.
	/// </summary>
	public IEnumerable<Cell> GetInvalidCells(GameEntity entity, out IEnumerable<NotPlacableReason> reasons, bool ignoreEntity)
	{
		// The out parameter is the same list the helpers fill, so the caller sees every reason
		// added later. An entity that is neither an animal nor an enclosure object is rejected on
		// all its cells with NotAnAnimal.
		var reasonsList = new List<NotPlacableReason>();
		var cellList = new List<Cell>();

		reasons = reasonsList;

		if (entity.HasModule<AnimalDataProvider>())
		{
			return GetAnimalInvalidCells(entity, reasonsList, cellList, ignoreEntity);
		}

		if (entity.HasModule<EnclosureObjectDataProvider>())
		{
			return GetEnclosureObjectInvalidCells(entity, reasonsList, cellList, ignoreEntity);
		}

		reasonsList.Add(NotPlacableReason.NotAnAnimal);

		return entity.Spatial.OccupiedCells;
	}

	private IEnumerable<Cell> GetEnclosureObjectInvalidCells(GameEntity entity, List<NotPlacableReason> reasonsList, List<Cell> cellList, bool ignoreEntity)
	{
		var provider = entity.GetModule<EnclosureObjectDataProvider>();
		// An object already linked to a different enclosure is refused; one with no link, or
		// linked here, passes.
		if (provider.EnclosureEntity != null && provider.EnclosureEntity != _entity)
		{
			reasonsList.Add(NotPlacableReason.EnclosureObjectFromOtherEnclosure);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		// Enclosure types are bit flags, and placement needs at least one shared bit.
		if ((provider.AllowedEnclosureType & DataProvider.EnclosureTypes) == 0)
		{
			reasonsList.Add(NotPlacableReason.WrongEnclosureType);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		// Only one object of each EnclosureObjectType is allowed. The entity itself is skipped, so
		// re-checking an already placed object does not flag it against itself.
		IEnumerable<EnclosureObjectDataProvider> objectProviders =
			_containedObjects.SelectMany(each => each.GetModules<EnclosureObjectDataProvider>());
		foreach (var containedEnclosureObjectProvider in objectProviders)
		{
			if (containedEnclosureObjectProvider.EnclosureObjectType == provider.EnclosureObjectType &&
			    containedEnclosureObjectProvider.GetEntity() != entity)
			{
				reasonsList.Add(NotPlacableReason.AlreadyPlaced);
				cellList.AddRange(entity.Spatial.OccupiedCells);
				break;
			}
		}

		// With ignoreEntity set, the position checks (fence and overlap) are skipped and only the
		// rule checks remain; CanHost passes true.
		if (!ignoreEntity)
		{
			GetInvalidCells(entity, reasonsList, cellList);
		}

		// Returned without Distinct, so a cell appears once per failed rule.
		return cellList;
	}

	private IEnumerable<Cell> GetAnimalInvalidCells(GameEntity entity, List<NotPlacableReason> reasonsList, List<Cell> cellList,
		bool ignoreEntity)
	{
		var animalDataProvider = entity.GetModule<AnimalDataProvider>();
		// The entity's own provider is removed, so an animal that is already contained is checked
		// against its roommates only.
		var otherAnimals = _containedObjects.SelectMany(each => each.GetModules<AnimalDataProvider>()).ToList();
		otherAnimals.Remove(entity.GetModule<AnimalDataProvider>());
		var enclosureDataProvider = DataProvider;

		// Free space is the enclosure Size minus every roommate's RequiredSpace, e.g. size 10 with
		// roommates needing 3 and 4 leaves 3, so an animal needing 4 gets NotEnoughPlace.
		var requiredSpace = animalDataProvider.RequiredSpace;
		var provideSpace = enclosureDataProvider.Size;

		foreach (var other in otherAnimals)
		{
			provideSpace -= other.RequiredSpace;
		}

		if (provideSpace < requiredSpace)
		{
			reasonsList.Add(NotPlacableReason.NotEnoughPlace);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		// Species is compared with the first roommate only.
		var other2 = otherAnimals.FirstOrDefault();
		if (other2 != null && !AreSameSpecies(other2, animalDataProvider))
		{
			reasonsList.Add(NotPlacableReason.WrongSpecies);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		// MaxRoommates counts the others: with MaxRoommates 2, two roommates pass and three fail.
		if (otherAnimals.Count() > animalDataProvider.MaxRoommates)
		{
			reasonsList.Add(NotPlacableReason.TooManyRoomMates);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		if ((animalDataProvider.AllowedEnclosureTypes & enclosureDataProvider.EnclosureTypes) == 0)
		{
			reasonsList.Add(NotPlacableReason.WrongEnclosureType);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}

		if (!ignoreEntity)
		{
			GetInvalidCells(entity, reasonsList, cellList);
		}

		// Distinct merges the cells added by several failed rules.
		return cellList.Distinct();
	}
	
	/// <summary>
	/// Applies the same four rule checks as GetAnimalInvalidCells but returns only a bool, with no
	/// position checks and no reasons; the entity must carry an AnimalDataProvider.
	/// </summary>
	public bool ValidEnclosureCheck(GameEntity animalEntity)
	{
		bool isValid = true;

		var animalDataProvider = animalEntity.GetModule<AnimalDataProvider>();
		var otherAnimals = _containedObjects.SelectMany(each => each.GetModules<AnimalDataProvider>()).ToList();
		otherAnimals.Remove(animalEntity.GetModule<AnimalDataProvider>());
		var enclosureDataProvider = DataProvider;

		var requiredSpace = animalDataProvider.RequiredSpace;
		var provideSpace = enclosureDataProvider.Size;

		foreach (var other in otherAnimals)
		{
			provideSpace -= other.RequiredSpace;
		}

		if (provideSpace < requiredSpace)
		{
			isValid = false;
		}

		var other2 = otherAnimals.FirstOrDefault();
		if (other2 != null && !AreSameSpecies(other2, animalDataProvider))
		{
			isValid = false;
		}

		if (otherAnimals.Count() > animalDataProvider.MaxRoommates)
		{
			isValid = false;
		}

		if ((animalDataProvider.AllowedEnclosureTypes & enclosureDataProvider.EnclosureTypes) == 0)
		{
			isValid = false;
		}

		return isValid;
	}

	private void GetInvalidCells(GameEntity entity, List<NotPlacableReason> reasonsList, List<Cell> cellList)
	{
		// Any cell outside the inner area, i.e. on the fence or beyond it, is reported as
		// PlacedOnFence.
		var notInsideCells = entity.Spatial.OccupiedCells.Except(GetInnerCells()).ToArray();
		if (notInsideCells.Any())
		{
			reasonsList.Add(NotPlacableReason.PlacedOnFence);
			cellList.AddRange(notInsideCells);
		}

		// Finds overlap with every other contained object; the entity itself is excluded so it
		// does not collide with its own cells.
		var intersectAllCells =
			_containedObjects.Except(Enumerable.Repeat(entity, 1)).SelectMany(each => each.Spatial.OccupiedCells)
				.Intersect(entity.Spatial.OccupiedCells).ToArray();
		if (intersectAllCells.Any())
		{
			reasonsList.Add(NotPlacableReason.PlaceOccupied);
		}
		cellList.AddRange(intersectAllCells);
	}

	public IEnumerable<Cell> GetInnerCells()
	{
		// BorderModule's inner cells are local, so they are converted to global cells to compare
		// with OccupiedCells.
		return _entity.Spatial.ToGlobal(_entity.GetModule<BorderModule>().InnerCells);
	}

	private static bool AreSameSpecies(AnimalDataProvider one, AnimalDataProvider other)
	{
		// Animals count as one species if their IDs match or if one's ParentID equals the other's
		// AnimalID, in either direction. Two animals with different IDs that only share a ParentID
		// do not match.
		return one.AnimalID == other.AnimalID ||
		       (one.ParentID.HasValue && other.AnimalID == one.ParentID.Value) ||
		       (other.ParentID.HasValue && one.AnimalID == other.ParentID.Value);
	}

	public string GetAnimalType()
	{
		var animalDataProvider = GetAnyAnimal();
		return animalDataProvider != null ? animalDataProvider.SpeciesType : String.Empty;
	}

	public AnimalDataProvider GetAnyAnimal()
	{
		// GetModule yields null for entities without an animal provider, and those are skipped.
		var animalDataProvider = ContainedUnits
			.Select(each => each.GetModule<AnimalDataProvider>())
			.FirstOrDefault(each => each != null);
		return animalDataProvider;
	}

	public AnimalDataProvider GetAnyGrownAnimal()
	{
		var animalDataProvider = ContainedUnits
			.Select(each => each.GetModule<AnimalDataProvider>())
			.FirstOrDefault(each => each != null && !each.IsBaby);
		return animalDataProvider;
	}

	public int GetGrownAnimalsCount()
	{
		return
			this.GetContainedModules<AnimalDataProvider>().Count(a => !a.IsBaby);
	}

	/// <summary>
	/// Scans the grown animals and stops as soon as both a male and a female have been seen. Babies
	/// and any other gender value set neither flag.
	/// </summary>
	public bool IsCoupleAvailable()
	{
		IEnumerable<AnimalDataProvider> animals = this.GetContainedModules<AnimalDataProvider>();

		bool hasMale = false;
		bool hasFemale = false;
		foreach (var animal in animals)
		{
			if (animal.IsBaby)
			{
				continue;
			}

			if (animal.Gender == AnimalGender.MALE)
			{
				hasMale = true;
			}
			else if (animal.Gender == AnimalGender.FEMALE)
			{
				hasFemale = true;
			}

			if (hasMale && hasFemale)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets all modules of type T of the contained entities.
	/// </summary>
	/// <typeparam name="T">The module type to look for.</typeparam>
	public IEnumerable<T> GetContainedModules<T>()
	{
		return _containedObjects.SelectMany(each => each.GetModules<T>());
	}

	private bool IsBreeding
	{
		get
		{
			// Breeding counts as in progress when any breeding module on the enclosure has a
			// CurrentBreeding.
			return _entity.GetModules<EnclosureBreedingModule>().Any(each => each.CurrentBreeding != null);
		}
	}
	#endregion

    public GameEntity Owner
    {
	    get { return _owner; }
	    set { _owner = value; }
    }

    /// <summary>
    /// Combines the rule checks without position checks with a shape test against the empty inner
    /// area, ignoring current contents.
    /// </summary>
    public bool CanHost(GameEntity entity)
    {
	    IEnumerable<NotPlacableReason> reasons;
	    var invalidCells = GetInvalidCells(entity, out reasons, true);
        return !invalidCells.Any() && HasTheoreticalSpaceFor(entity);
    }

    /// <summary>
    /// Tries every inner cell as the origin of the entity's bounding rectangle in both
    /// orientations, so a 2x3 entity fits if some 2x3 or 3x2 block lies wholly inside.
    /// </summary>
    private bool HasTheoreticalSpaceFor(GameEntity entity)
    {
	    var entityrect = entity.Spatial.OccupiedCells.Bounds;
        var cells = GetInnerCells();

	    foreach (var cell in cells)
	    {
		    if (IsRectContainedIn(new Rectangle2D(cell.X, cell.Y, entityrect.Width, entityrect.Height), cells))
		    {
                return true;    
		    }
            if (IsRectContainedIn(new Rectangle2D(cell.X, cell.Y, entityrect.Height, entityrect.Width), cells))
		    {
                return true;    
		    }
	    }
	    return false;
    }

	/// <summary>
	/// Looks up every cell of the rectangle; a rectangle with zero width or height is contained
	/// trivially.
	/// </summary>
	private bool IsRectContainedIn(Rectangle2D rect, IEnumerable<Cell> cells)
	{
		for (int curX = 0; curX < rect.Width; curX++)
		{
			for (int curY = 0; curY < rect.Height; curY++)
			{
				if (!cells.Contains(Cell.GetCell(rect.X + curX, rect.Y + curY)))
				{
					return false;
				}
			}
		}
		return true;
	}
	 
	/// <summary>
	/// Like HasTheoreticalSpaceFor, but first removes the cells of the other contained objects; the
	/// entity's own cells stay free, so it can fit where it already stands.
	/// </summary>
	public bool HasActualSpaceFor(GameEntity entity)
    {
        var entityrect = entity.Spatial.OccupiedCells.Bounds;
		var restrectcell = GetInnerCells().AsEnumerable();
		var ignoredEntities = _containedObjects.ToList();
		ignoredEntities.Remove(entity);
	    // Except is deferred, so this query is re-evaluated every time it is enumerated below.
	    var modfiedCellRange = restrectcell.Except(ignoredEntities.SelectMany(o => o.Spatial.OccupiedCells));

	    foreach (var cell in modfiedCellRange)
	    {
		    if (IsRectContainedIn(new Rectangle2D(cell.X, cell.Y, entityrect.Width, entityrect.Height), modfiedCellRange))
		    {
			    return true;    
		    }
            if (IsRectContainedIn(new Rectangle2D(cell.X, cell.Y, entityrect.Height, entityrect.Width), modfiedCellRange))
		    {
			    return true;    
		    }
	    }
	    return false;
    }

	/// <summary>
	/// Applies only the species and enclosure-type checks, with no space, roommate count or
	/// position checks; entities of any other kind always pass.
	/// </summary>
	public bool CanHostType(GameEntity entity)
	{
		var animal = GetAnyAnimal();
        if (entity.HasModule<AnimalDataProvider>())
        {
            var provider = entity.GetModule<AnimalDataProvider>();
            if (animal != null && !AreSameSpecies(animal, entity.GetModule<AnimalDataProvider>()))
            {
                return false;
            }
            if ((provider.AllowedEnclosureTypes & DataProvider.EnclosureTypes) < 1)
            {
                return false;
            }
        }
        else if (entity.HasModule<EnclosureObjectDataProvider>())
        {
            if ((entity.GetModule<EnclosureObjectDataProvider>().AllowedEnclosureType & DataProvider.EnclosureTypes) < 1)
            {
                return false;
            }
        }
		return true;
	}

	public bool ShowRedArrowFor(GameEntity entity)
	{
		return entity.HasModule<AnimalDataProvider>();
	}

	#region Card Drag/Drop

	/// <summary>
	/// Handles only fodder cards dropped on a cell of the Owner's footprint. With several
	/// chargeable contents the player picks one in a popup, with exactly one it is charged
	/// directly, and with none nothing happens.
	/// </summary>
	private void OnDragDrop(DragDropMessage obj)
	{
		var card = obj.DraggedObject as ICard;

		// check if it is a fodder card and ourselfs (the enclosure) are target
		if (card == null || card.type != CardType.Fodder || obj.DragTarget == null || ContainedUnits == null)
		{
			return;
		}

		if (Owner.Spatial.OccupiedCells.Contains(obj.DragTarget))
		{
			if (ContainedUnits.Where(e => e.HasModule<ChargeModule>()).Count() > 1)
			{
				ShowChargePopup(card);
			}
			else if (ContainedUnits.Any(e => e.HasModule<ChargeModule>()))
			{
				ChargeObject(card, ContainedUnits.First(e => e.HasModule<ChargeModule>()).GetModule<ChargeModule>());
			}
		}
	}

	/// <summary>
	/// The cancel button has no callback; the OK button runs OnPopupClosed.
	/// </summary>
	private void ShowChargePopup(ICard card)
	{
		var childCharges = ContainedUnits.Where(c => c.HasModule<ChargeModule>()).Select(c => c.GetModule<ChargeModule>());
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this,
		typeof(ChargeEnclosureNotification),
		new List<NotificationButton> { new NotificationButton(Loca.Get("alert_button_cancel")), new NotificationButton(Loca.Get("alert_button_ok"), OnPopupClosed) },
		new ChargeEnclosureNotificationData
		{
			Title = Loca.Get("charge_enclosure_popup_title"),
			Content = Loca.Get("charge_enclosure_popup_content"),
			Rechargables = childCharges,
			ChargeCard = card
		}));
	}

	/// <summary>
	/// Takes the card stored in the notification's data and the module the player selected; nothing
	/// is charged when no module was chosen.
	/// </summary>
	void OnPopupClosed(INotification n)
	{
		var chargeNotification = n as ChargeEnclosureNotification;
		var card = (chargeNotification.GetData() as ChargeEnclosureNotificationData).ChargeCard;
		var charge = chargeNotification.SelectedModule;
		if (charge != null)
		{
			ChargeObject(card, charge);
		}
	}

	/// <summary>
	/// A module that cannot be charged is left alone, and a notification is shown with the charge
	/// module as its sender.
	/// </summary>
	private static void ChargeObject(ICard rechargeCard, ChargeModule charge)
	{
		if (charge.IsChargable)
		{
			charge.RechargeByCard(rechargeCard);
		}
		else
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(charge,
			typeof(StandardNotification),
			new List<NotificationButton> { new NotificationButton(Loca.Get("alert_button_ok")) },
			new StandardNotificationData
			{
				Title = Loca.Get("charge_enclosure_popup_already_full"),
				Content = Loca.Get("tt_context_menu_encobject_no_recharge_needed"),
				Icon = "icon_fill_object"
			}));
		}
	}
	#endregion Card Drag/Drop


	#region Cleanup

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The _disposed flag turns repeat calls into no-ops, and the token is released only on an
	/// explicit Dispose call.
	/// </summary>
	protected virtual void Dispose(bool explicitCall)
	{
		if (_disposed)
		{
			return;
		}
		if (explicitCall)
		{
			_token.Dispose();
		}
		_disposed = true;
	}

	~EnclosureContainerModule()
	{
		Dispose(false);
		InstanceCount--;
	}
	#endregion Cleanup

	#region IConstrainedClickArea implementation

	/// <summary>
	/// The clickable cells are the enclosure's occupied cells outside the inner area, i.e. its
	/// border ring.
	/// </summary>
	public bool IsClickableCell(Cell cell)
	{
		return _entity.Spatial.OccupiedCells.Except(GetInnerCells()).Contains(cell);
	}

	public IEnumerable<Cell> GetClickableCells()
	{
		return _entity.Spatial.OccupiedCells.Except(GetInnerCells());
	}

	#endregion

	/// <summary>
	/// Returned when a running breeding blocks removal; it always forbids removal and reports a
	/// fixed text key as its reason.
	/// </summary>
	private class IsBreedingCancelResult : EntityRemovalCancelResult
	{
		public IsBreedingCancelResult() : base()
		{
		}

		public override bool CanEntityBeRemoved
		{
			get
			{
				return false;
			}
		}

		public override string ReasonDisplay
		{
			get
			{
				return "cancel_result_is_breeding_scrollingmessage";
			}
		}
	}
}
