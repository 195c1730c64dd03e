/*
 * Keeps one Unity GameObject for each game entity on its layer, parented under this component's
 * transform, and drives it from message bus events. Added entities are queued and turned into
 * GameObjects on the next TimedUpdate. Moves, flips, state changes and deformation update the
 * position or rebuild the child visuals through the overridable RecreateVisuals hook. Subclasses
 * request sprites or prefabs through TryToApplySprites and TryToApplyPrefab; an asset missing from
 * its repository parks the GameObject in a waiting list by name until a ResourceMessage from that
 * repository delivers it. Hit tests, visibility refreshes and sorting-order rebuilds for all
 * children are also run here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.ZooMobile;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

using UnityEngine;
using Application = UnityEngine.Application;

internal class EntityRenderComponent : MonoBehaviour, IUpdatable
{
	/// <summary>
	/// Entities from EntitiesAddedMessage wait here until TimedUpdate builds them. OnParkSwitched
	/// also uses it as a scratch list and empties it before returning.
	/// </summary>
	private List<GameEntity> _toAdd = new List<GameEntity>();

	private IMessageBus _eventBus;
	private SpriteArrayRepository _spriteSheetRepo;
	private AnimationRepository _animationRepository;

	public Sprite[] PinSprites;
	public Sprite PinBase;
	public float PinFullSizeMultiplyer;
	public float PinBaseSizeMultiplyer;
	public float PinIconSizeMultiplyer;

	public Material SpriteMaterial;
	public bool Resort;
	/// <summary>
	/// Sprite name to the GameObjects waiting for that sheet. Entries are added when a resource
	/// pack load is requested and removed once the sheet's repository reports it.
	/// </summary>
	private readonly Dictionary<string, List<GameObject>> _gameObjectsWaitingForSpritesheets = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Resource name to the GameObjects waiting for that prefab. It is drained the same way as the
	/// sprite sheet list.
	/// </summary>
	private readonly Dictionary<string, List<GameObject>> _gameObjectsWaitingForPrefab = new Dictionary<string, List<GameObject>>();

	/// <summary>
	/// Set whenever a sprite or prefab is applied. TimedUpdate reads it at most once per tick and
	/// then clears it.
	/// </summary>
	public bool _visbilityDirty;

	private IResourceManager _resourceManager;

	private MasterSpriteAnimatorComponent _masterSpriteAnimator;
	private PrefabRepository _prefabRepo;
	/// <summary>
	/// Holds one root GameObject per entity. AddGameEntity uses it to skip duplicates, and lookups
	/// return null for entities that are not in it.
	/// </summary>
	private Dictionary<GameEntity, GameObject> _objectsByEntity = new Dictionary<GameEntity, GameObject>();
	protected IServiceLocator _serviceLocator;
	/// <summary>
	/// Init sets this to "GameObject". Entities whose Renderer.Layer differs are never built, and a
	/// subclass can assign another value after calling the base Init.
	/// </summary>
	protected string _layerName;
    private IInstanceManager _instanceManager;
	
	private void Awake()
	{
		// Running Init from Awake subscribes the handlers as soon as Unity creates the component,
		// before the first update.
		Init();
	}

	protected virtual void Init()
	{
		// Services are resolved before any subscription, so handlers that fire early already have
		// their repositories. SetUpdater then registers this object so that TimedUpdate is called.
		_serviceLocator = ServiceLocator.Instance;
		_masterSpriteAnimator = GetComponent<MasterSpriteAnimatorComponent>();

		_spriteSheetRepo = _serviceLocator.GetService<SpriteArrayRepository>();
		_animationRepository = _serviceLocator.GetService<AnimationRepository>();
		_prefabRepo = _serviceLocator.GetService<PrefabRepository>();
		_resourceManager = _serviceLocator.GetService<IResourceManager>();
        _instanceManager = _serviceLocator.GetService<IInstanceManager>();

		_eventBus = _serviceLocator.GetService<IMessageBus>();
		_eventBus.Subscribe<EntitiesAddedMessage>(OnEntityAdded);
		_eventBus.Subscribe<EntityMovedMessage>(OnEntityMoved);
		_eventBus.Subscribe<EntityFlippedMessage>(OnEntityFlipped);
		_eventBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved);
		_eventBus.Subscribe<EntityStateChangedMessage>(OnEntityStateChanged);
		_eventBus.Subscribe<EntityDeformedMessage>(OnEntityDeformed);
		_eventBus.Subscribe<ResourceMessage>(OnResourceMessage);
		_eventBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
		_eventBus.Subscribe<HitTestMessage>(OnHitTest);
		_eventBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);

		SetUpdater(_serviceLocator.GetService<IUpdater>());
		_layerName = "GameObject";
	}

	private void OnDeInitializeApp(DeInitializeApplicationMessage message)
	{
		// Only the pending queues are cleared; existing GameObjects and _objectsByEntity are left
		// as they are.
		_toAdd.Clear();
		_gameObjectsWaitingForPrefab.Clear();
		_gameObjectsWaitingForSpritesheets.Clear();
	}

	private void OnHitTest(HitTestMessage obj)
	{
		// don't test gameobjects underneath the GUI
		if (obj.Handled)
		{
			return;
		}

		bool wobbleAnimHandled = false;
		// Every entity root is parented under this transform in AddGameEntity, so this array holds
		// every rendered entity.
		GameEntityComponent[] gameEntityObjects = GetComponentsInChildren<GameEntityComponent>();
		foreach (var entityComponent in gameEntityObjects)
		{
            // Ignore not shown visuals

			var allChildSpriteRenderers = entityComponent.gameObject.GetComponentsInChildren<SpriteRenderer>();
			// An entity is skipped when none of its SpriteRenderers is visible to any camera,
			// which includes an entity with no SpriteRenderer at all.
			if (!allChildSpriteRenderers.Any(each => each.isVisible))
			{
				continue;
			}

			RaycastResult result = entityComponent.Intersects(obj.Ray);
			// A pin, sign or bubble hit returns Handled true with Hit false. That ends the loop
			// without adding an entity. A plain visual hit returns Hit true with Handled false, so
			// the entity is added and the search goes on to collect further overlapping entities.
			obj.Handled |= result.Handled;
			if (result.Hit)
			{
				obj.ConditionallyAddEntity(result.Entity);

				// queue wobble animation only for first hit component
				if (!wobbleAnimHandled && !result.Handled)
				{
					GameEntityWobbleModule wobbleModule = entityComponent.GameEntity.GetModule<GameEntityWobbleModule>();
					if (wobbleModule != null)
					{
						wobbleModule.Play(entityComponent.gameObject);
						wobbleAnimHandled = true;
					}
				}
			}

			if (obj.Handled)
			{
				break;
			}
		}
	}

	protected virtual void OnParkSwitched(ParkSwitchedMessage obj)
	{
		// The keys are copied to an array because RemoveGameEntity removes entries from the
		// dictionary during the loop.
		foreach (GameEntity entity in _objectsByEntity.Keys.ToArray())
		{
			RemoveGameEntity(entity);
		}

		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so the children are detached now.
		// This keeps later GetComponentsInChildren calls from finding them in the meantime.
		transform.DetachChildren();
		_objectsByEntity.Clear();
		_toAdd.Clear();

		try
		{
			// If reading the new park's entities throws, the exception is swallowed and _toAdd
			// stays empty, so the switch leaves no entity objects.
			_toAdd.AddRange(obj.New.EntityManager.GetEntities().Where(each => each.Renderer.Layer == _layerName));
		}
		catch (Exception)
		{
			// entity manager not yet initialized
		}

		//GO managment
		foreach (GameEntity entity in _toAdd)
		{
			// The new park's entities are built at once rather than waiting for TimedUpdate.
			AddGameEntity(entity);
		}

		_toAdd.Clear();
	}

	public void FlagVisibilitiesDirty()
	{
		_visbilityDirty = true;
	}

	private void OnEntityDeformed(EntityDeformedMessage obj)
	{
		RemoveAndRecreateVisuals(obj.Entity);
	}

	private void OnEntityAdded(EntitiesAddedMessage message)
	{
        // Entity add, move, flip, remove and state-change messages are ignored unless
        // _instanceManager.IsOwn. Deform messages are not gated this way.
        if (!_instanceManager.IsOwn || message.Layer != _layerName)
        {
            return;
        }

		// The message layer and each entity's own renderer layer must both match for the entity to
		// be queued.
		foreach (GameEntity entity in message.Entities.Where(each => each.Renderer.Layer == _layerName))
		{
			_toAdd.Add(entity);
		}
	}

	private void OnEntityMoved(EntityMovedMessage message)
	{
        if (!_instanceManager.IsOwn)
        {
            return;
        }

        UpdatePositionOfEntity(message.Entity);
	}

	private void OnEntityFlipped(EntityFlippedMessage message)
	{
        if (!_instanceManager.IsOwn)
        {
            return;
        }

		UpdateFlipStateOfEntity(message.Entity);
	}

	private void OnEntityRemoved(EntitiesRemovedMessage message)
	{
        if (!_instanceManager.IsOwn)
        {
            return;
        }

		foreach (GameEntity entity in message.Entities)
		{
			RemoveGameEntity(entity);
		}
	}

	private void OnEntityStateChanged(EntityStateChangedMessage message)
	{
        if (!_instanceManager.IsOwn)
        {
            return;
        }

		UpdateStateOfEntity(message.Entity);
	}

	private void OnResourceMessage(ResourceMessage message)
	{
		// One name is checked against both waiting lists because a resource could be awaited
		// either as a prefab or as a sprite sheet.
		if (message.Sender == _prefabRepo || message.Sender == _spriteSheetRepo)
		{
			UpdatePrefabs(message.SpriteName);
			UpdateSpritesheets(message.SpriteName);

			FlagVisibilitiesDirty();
		}
	}

	public void SetUpdater(IUpdater updater)
	{
		updater.AddUpdatable(this);
	}

	/// <summary>
	/// New entities are built first, so the visibility refresh and resort that follow in the same
	/// tick already cover their visuals.
	/// </summary>
	public virtual bool TimedUpdate(float dtime)
	{
		//GO managment
		if (_toAdd.Count > 0)
		{
			foreach (GameEntity entity in _toAdd)
			{
				AddGameEntity(entity);
			}
			_toAdd.Clear();
		}

		if (_visbilityDirty)
		{
			UpdateVisibilities();
		}

		if (Resort)
		{
			ResortVisuals();
		}

		return true;
	}

	private void ResortVisuals()
	{
		// The flag is cleared before the sort runs, so setting Resort again during it schedules
		// another pass.
		Resort = false;

		// Every Renderer under this root, pin renderers included, is renumbered. This overwrites
		// the sortingOrder values set when the pins were built.
		List<Renderer> rends = new List<Renderer>(GetComponentsInChildren<Renderer>());
		rends.Sort(entitySort);
		int sortingOrder = 0;
		foreach (Renderer renderer in rends)
		{
			// Orders are consecutive from 0 in ascending key order. For example, keys 3, -1 and 2
			// receive orders 2, 0 and 1.
			renderer.sortingOrder = sortingOrder++;
		}
	}

	private int entitySort(Renderer comp1, Renderer comp2)
	{
		// The key is x minus z. UpdatePositionOfEntity sets z to -Spatial.Y, so an entity without
		// offsets at X=2, Y=3 sorts by 5.
		float comp1Y = comp1.transform.position.x - comp1.transform.position.z;
		float comp2Y = comp2.transform.position.x - comp2.transform.position.z;

		return comp1Y.CompareTo(comp2Y);
	}

	private void RemoveGameEntity(GameEntity ge)
	{
		// An entity without a GameObject is ignored. Otherwise the animator registration is
		// removed through RemoveVisuals before the object is destroyed and unmapped.
		GameObject key = GetGameObjectByEntity(ge);
		if (key != null)
		{
			RemoveVisuals(key, ge);
			Destroy(key);
			_objectsByEntity.Remove(ge);
		}
	}

	private void AddGameEntity(GameEntity entity)
	{
		if (_objectsByEntity.ContainsKey(entity))
		{
			return;
		}

		// The entity is mapped and parented before its visuals are built, so the position is local
		// to this root. Pins are added last, and RemoveVisuals keeps PinBase and PinIcon children,
		// so later rebuilds do not remove them.
		GameObject go = CreateGOForEntity(entity);

		_objectsByEntity.Add(entity, go);
		go.transform.parent = transform;

		UpdatePositionOfEntity(entity, go);
		RecreateVisuals(go, entity);
		AddGameEntityComponents(entity, go);
	}

	protected virtual void AddGameEntityComponents(GameEntity entity, GameObject o)
	{
		if (entity == null || o == null)
		{
			return;
		}

		if (entity.HasModule(typeof(PinModule)))
		{
			PinModule pinModule = entity.GetModule<PinModule>();

			// The SpriteRenderer is added at construction. The world rotation is set directly, so
			// it does not follow the rotation of the parent.
			var pinBase = new GameObject("PinBase", new[] { typeof(SpriteRenderer) });
			pinBase.transform.parent = o.transform;
			pinBase.transform.localPosition = Vector3.zero;
			pinBase.transform.rotation = Quaternion.Euler(30.0f, -45.0f, 0.0f);
			if (!entity.HasModule<NpcDataProvider>())
			{
				// The base scale is the product of the two multipliers, for example 0.5 × 2 = 1.
				// Entities with NpcDataProvider keep unit scale here.
				pinBase.transform.localScale = new Vector3(PinBaseSizeMultiplyer * PinFullSizeMultiplyer, PinBaseSizeMultiplyer * PinFullSizeMultiplyer, 1);
			}
			else
			{
				pinBase.transform.localScale = Vector3.one;
			}
			var pinBaseRenderer = pinBase.GetComponent<SpriteRenderer>();
			if (pinBaseRenderer != null)
			{
				pinBaseRenderer.material = SpriteMaterial;
				pinBaseRenderer.sprite = PinBase;
				pinBaseRenderer.sortingOrder = 1;
				// PinIcon is created without a renderer, so pin.GetComponent below may return
				// null, and then no material or order is set on the icon.
				var pin = new GameObject("PinIcon");
				pin.transform.parent = pinBase.transform;
				pin.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
				if (!entity.HasModule<NpcDataProvider>())
				{
					pin.transform.localScale = new Vector3(PinIconSizeMultiplyer, PinIconSizeMultiplyer, 1);
				}
				else
				{
					pinBase.transform.localScale = new Vector3(2,2,1);
				}

				var pinComponent = pin.AddComponent<GameEntityPinComponent>();
				pinComponent.Sprites = PinSprites;
				pinComponent.BaseRenderer = pinBaseRenderer;

				if (pinModule != null)
				{
					// Only "variant1pin" tints the base renderer. Any other value keeps the
					// sprite's default colour.
					switch (pinModule.Pinbasetype)
					{
						case "standardpin":
							break;
						case "variant1pin":
							pinComponent.BaseRenderer.color = new Color(0.44f, 0.14f, 0.64f);
							break;
					}
				}

				var pinRenderer = pin.GetComponent<SpriteRenderer>();
				if (pinRenderer != null)
				{
					pinRenderer.material = SpriteMaterial;
					pinRenderer.sortingOrder = 1;
				}
			}
		}

		// breeding
		if (entity.HasModule(typeof(EnclosureBreedingModule)))
		{
			// An enclosure with breeding gets its own PinBase at fixed scale 2, sorting order 0,
			// carrying a BreedingPinComponent instead of a GameEntityPinComponent.
			var pinBase = new GameObject("PinBase", new[] { typeof(SpriteRenderer) });
			pinBase.transform.parent = o.transform;
			pinBase.transform.localPosition = Vector3.zero;
			pinBase.transform.rotation = Quaternion.Euler(30.0f, -45.0f, 0.0f);
			pinBase.transform.localScale = new Vector3(2.0f, 2.0f, 1);
			var pinBaseRenderer = pinBase.GetComponent<SpriteRenderer>();
			if (pinBaseRenderer != null)
			{
				pinBaseRenderer.material = SpriteMaterial;
				pinBaseRenderer.sprite = PinBase;
				pinBaseRenderer.sortingOrder = 0;
			}

			var pinComponent = pinBase.AddComponent<BreedingPinComponent>();
			pinComponent.Sprites = PinSprites;
		}
		else if (entity.HasModule(typeof(NpcDataProvider)) && ZooMobileParkManager.InOwnPark)
		{
			var pin = GetComponentInChildren<GameEntityPinComponent>();
			if (pin != null)
			{
				pin.Sprites = PinSprites;
			}
		}
	}

	private GameObject CreateGOForEntity(GameEntity entity)
	{
		// The object is named after the entity's sprite name. The attached GameEntityComponent is
		// what OnHitTest and hit rays use to find the entity again.
		var o = new GameObject(entity.Renderer.SpriteName);
		
		o.isStatic = true;
		
		o.AddComponent<GameEntityComponent>().GameEntity = entity;
		if (Application.isEditor)
		{
			// The editor-only component is added only when running inside the Unity editor.
			o.AddComponent<GameEntityEditorComponent>().Subject = entity;
		}

		return o;
	}

	private void UpdateFlipStateOfEntity(GameEntity gameEntity)
	{
		RemoveAndRecreateVisuals(gameEntity);
	}

	private void RemoveAndRecreateVisuals(GameEntity gameEntity)
	{
		// Used for flips, state changes and deformation. Entities without a GameObject are
		// skipped, and the root itself is kept, so its position and pins remain.
		GameObject gameObject = GetGameObjectByEntity(gameEntity);
		if (gameObject != null)
		{
			RemoveVisuals(gameObject, gameEntity);
			RecreateVisuals(gameObject, gameEntity);
		}
	}

	private void UpdateStateOfEntity(GameEntity gameEntity)
	{
		RemoveAndRecreateVisuals(gameEntity);
	}

	private void RemoveVisuals(GameObject go, GameEntity gameEntity)
	{
		// The animator registration is dropped first, so it no longer targets children that are
		// about to be destroyed.
		if (_masterSpriteAnimator != null)
		{
			_masterSpriteAnimator.RemoveAnimation(go);
		}

		foreach (Transform child in go.transform)
		{
			// Destroy is deferred until the end of the frame, which is why the children can be
			// destroyed while iterating the transform. PinBase and PinIcon are kept so that pins
			// survive visual rebuilds.
			if (child.gameObject.name != "PinIcon" && child.gameObject.name != "PinBase")
			{
				Destroy(child.gameObject);
			}
		}
	}

	private void UpdatePositionOfEntity(GameEntity gameEntity)
	{
		GameObject go = GetGameObjectByEntity(gameEntity);
		if (go != null)
		{
			UpdatePositionOfEntity(gameEntity, go);
		}
	}

	protected virtual void UpdatePositionOfEntity(GameEntity entity, GameObject gameObject)
	{
		const float yPos = 0f;
		// Spatial (X, Y) maps to local (X, 0, -Y). Agents shift by (-0.15, +0.15), so an agent at
		// (4, 2) sits at (3.85, 0, -2.15). Animals shift by (+0.1, -0.1), giving (4.1, 0, -2.1)
		// for the same spot.
		float xPos = entity.Spatial.X;
		float zPos = -entity.Spatial.Y;

		if (entity.HasModule<AgentModule>())
		{
		    xPos -= 0.15f;
			zPos += 0.15f;
		}
        else if (entity.HasModule<AnimalDataProvider>())
        {
            xPos += 0.1f;
            zPos -= 0.1f;
        }

		Vector3 pos = new Vector3(xPos, yPos, zPos);
		// The transform is assigned only when the position actually differs.
		if (pos != gameObject.transform.localPosition)
		{
			gameObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Copies the spatial module's Flipped flag to every VisualElementComponent under the object
	/// and has each one refresh.
	/// </summary>
	protected void UpdateFlipStateOfEntity(ISpatialModule spatial, GameObject gameObject)
	{
		var allEffectComponents = gameObject.GetComponentsInChildren<VisualElementComponent>();
		foreach (var effectComponent in allEffectComponents)
		{
			effectComponent.Flipped = spatial.Flipped;
			effectComponent.Refresh();
		}
	}

	public GameObject GetGameObjectByEntity(GameEntity gameEntity)
	{
		GameObject ret;
		return _objectsByEntity.TryGetValue(gameEntity, out ret) ? ret : null;
	}

	/// <summary>
	/// Subclasses build an entity's child visuals here. The base version adds nothing, which leaves
	/// only the pins.
	/// </summary>
	protected virtual void RecreateVisuals(GameObject gameObject, GameEntity entity)
	{
	}

	protected void QueryResourcePackForSpritesheet(GameObject gameObject, string spriteName, string resourcePack)
	{
		// With a null pack nothing is queued or loaded, and the object stays without a sprite.
		// Each call appends the object again and requests another load of the pack, even when the
		// name is already awaited.
		if (resourcePack != null) //if TryToApply relies on us, not loading resources would break hunting.
		{
			//find out if we are already waiting for the spritesheet we are besides adding the gameobject to the ones which wait
			if (!_gameObjectsWaitingForSpritesheets.ContainsKey(spriteName))
			{
				_gameObjectsWaitingForSpritesheets[spriteName] = new List<GameObject>();
			}
			 _gameObjectsWaitingForSpritesheets[spriteName].Add(gameObject);
			_resourceManager.LoadResource(resourcePack);
		}
	}

	protected void QueryResourcePackForPrefab(GameObject gameObject, string resourceName, string resourcePack)
	{
		if (resourcePack != null) //if TryToApply relies on us, not loading resources would break hunting.
		{
			//find out if we are already waiting for the prefab we are besides adding the gameobject to the ones which wait
			if (!_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
			{
				_gameObjectsWaitingForPrefab[resourceName] = new List<GameObject>();
			}
			_gameObjectsWaitingForPrefab[resourceName].Add(gameObject);
			_resourceManager.LoadResource(resourcePack);
		}
	}

	private void UpdateSpritesheets(string spriteName)
	{
		if (_gameObjectsWaitingForSpritesheets.ContainsKey(spriteName))
		{
			// Every waiting object receives the same definition, and the name's entry is then
			// removed whether or not it existed.
			SpriteArrayDefintion entry = _spriteSheetRepo.GetEntry(spriteName);
			// an die zu warten waren will der reliable resource manager nun sprites haben
			foreach (GameObject go in _gameObjectsWaitingForSpritesheets[spriteName])
			{
				ApplySprites(go, entry);
			}
		}
		_gameObjectsWaitingForSpritesheets.Remove(spriteName);
	}

	private void UpdatePrefabs(string resourceName)
	{
		if (_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
		{
			// The prefab is instantiated once for each waiting object, and the waiting entry is
			// then removed.
			GameObject entry = _prefabRepo.GetEntry(resourceName);
			// an die zu warten waren will der reliable resource manager nun sprites haben
			foreach (GameObject go in _gameObjectsWaitingForPrefab[resourceName])
			{
				ApplyPrefab(go, entry);
			}
		}
		_gameObjectsWaitingForPrefab.Remove(resourceName);
		FlagVisibilitiesDirty();
	}

	protected void TryToApplyPrefab(GameObject gameObject, string resourceName, string resourcePack)
	{
		// A prefab already in the repository is applied at once; otherwise the object is queued
		// for it.
		if (_prefabRepo.Contains(resourceName))
		{
			ApplyPrefab(gameObject, _prefabRepo.GetEntry(resourceName));
		}
		else
		{
			QueryResourcePackForPrefab(gameObject, resourceName, resourcePack);
		}
	}

	protected void TryToApplySprites(GameObject gameObject, string spriteName, string resourcePack)
	{
		// Lookups are tried in a fixed order: an animation image first, then a sprite sheet with
		// frames, and only then a resource pack load. For an animation image the sprite is applied
		// in a callback, and that callback reads setAnimationFrame.Sprite rather than its own
		// parameter.
		if (_animationRepository.HasImage(spriteName))
		{
			var setAnimationFrame = _animationRepository.GetImage(spriteName);

			setAnimationFrame.AddInitializationTarget(sprite => {
				ApplySprite(gameObject, setAnimationFrame.Sprite);
			});
		}
		else if (_spriteSheetRepo.Contains(spriteName) && _spriteSheetRepo.GetEntry(spriteName).frames != null) //frames may be null for dummy entries
		{
			ApplySprites(gameObject, _spriteSheetRepo.GetEntry(spriteName));
		}
		else
		{
			QueryResourcePackForSpritesheet(gameObject, spriteName, resourcePack);
		}
	}

	protected void ApplyPrefab(GameObject gameObject, GameObject prefab)
	{
		// Unity's bool conversion also treats an object destroyed while it was waiting as missing.
		if (!gameObject)
		{
			return;
		}

		// The instance is reset to the identity pose relative to the entity root, and a
		// LegacyAnimator is attached to it.
		var newGo = (GameObject) Instantiate(prefab);
		newGo.transform.parent = gameObject.transform;
		newGo.transform.localPosition = Vector3.zero;
		newGo.transform.localRotation = Quaternion.identity;
		newGo.transform.localScale = Vector3.one;		
		newGo.AddComponent<LegacyAnimator>();
		FlagVisibilitiesDirty();
	}

	private void ApplySprites(GameObject gameObject, SpriteArrayDefintion sprite)
	{
		// The first frame is shown at once. Sheets with more than one frame are also handed to the
		// master animator, which is expected to exist here.
		Sprite actualSprite = sprite.frames[0];

		if(gameObject == null) return;

		ApplySprite(gameObject, actualSprite);

		if (sprite.frames.Length > 1)
		{
		  _masterSpriteAnimator.SetAnimation(gameObject, sprite);
		}
	}

	private void ApplySprite(GameObject gameObject, Sprite actualSprite)
	{
		if (!gameObject)
		{
			return;
		}

		// A SpriteRenderer is added on demand, so one object never carries two renderers from
		// repeated applications.
		var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		if (spriteRenderer == null)
		{
			spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
		}
		
		spriteRenderer.sprite = actualSprite;
		ApplyMaterial(spriteRenderer);
		
		FlagVisibilitiesDirty();
	}

	protected virtual void ApplyMaterial(SpriteRenderer renderer)
	{
		// Assigning sharedMaterial gives all sprites one material without creating a copy per
		// renderer. Subclasses can override this to choose a different material.
		renderer.sharedMaterial = SpriteMaterial;
	}

	private void UpdateVisibilities()
	{
		_visbilityDirty = false;

		// The flag is cleared even when no master animator is present, in which case nothing is
		// refreshed.
		if (_masterSpriteAnimator)
		{
			_masterSpriteAnimator.UpdateVisibilities();
		}
	}
}
