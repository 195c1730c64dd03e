#region Header

/**
 * ZooMobileFactoryManager.cs
 * Implements the IFactoryManager.
 * Handles Card, Entity and GameObject creation.
 */

#endregion Header

using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Npcs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Games.ZooMobile
{
    /// <summary>
    /// Builds the per-category entity factories once, in the constructor, and routes each request
    /// through one of four lookup tables: by card type, game entity type, definition type string,
    /// or the runtime type of a park data object.
    /// </summary>
    public class ZooMobileFactoryManager : IInitializableFactoryManager, IFactoryManager
    {
        #region Fields
        /// <summary>
        /// Created in CreateFactories rather than injected, which is why these fields are not
        /// readonly.
        /// </summary>
        private AnimalFactory _animalFactory;
        private DecorationFactory _decoFactory;
        private EnclosureFactory _enclosureFactory;
        private EnclosureObjectFactory _enclosureObjectFactory;
        private BuildingFactory _buildingsFactory;
        /// <summary>
        /// Injected, not built here, and placed only in the definition-type table, so card and data
        /// lookups never return them.
        /// </summary>
        private readonly VisitorFactory _visitorFactory;
        private readonly WorkerFactory _workerFactory;
        private NpcFactory _npcFactory;
        

        private readonly IMessageBus _messageBus;
        private readonly IInstanceManager _instanceManager;
        private readonly ExecutionBatchManager _executionBatchManager;
        private readonly IJobProviderRegistry _jobProviderRegistry;
        private readonly IInfluenceMap _influenceMap;
        private ISoundManager _soundManager;

        private readonly Dictionary<CardType, IQuataTiaEntityFactory> _factoriesByCardType = new Dictionary<CardType, IQuataTiaEntityFactory>();
        private readonly Dictionary<GameEntityType, IQuataTiaEntityFactory> _factoriesByGameEntityType = new Dictionary<GameEntityType, IQuataTiaEntityFactory>();
        private readonly Dictionary<string, IGameObjectDefinitionRepository> _factoriesByGameObjectDefinitionType = new Dictionary<string, IGameObjectDefinitionRepository>();
        /// <summary>
        /// Keyed by exact runtime type, because CreateEntity looks it up with data.GetType().
        /// </summary>
        private readonly Dictionary<Type, IQuataTiaEntityFactory> _factoriesByDataType = new Dictionary<Type, IQuataTiaEntityFactory>();
        #endregion Fields

        #region Constructors

        public ZooMobileFactoryManager(VisitorFactory visitorFactory, WorkerFactory workerFactory, IMessageBus messageBus,
            IInstanceManager instanceManager, ExecutionBatchManager executionBatchManager,
            IJobProviderRegistry jobProviderRegistry, IInfluenceMap influenceMap, ISoundManager soundManager)
        {
            _visitorFactory = visitorFactory;
            _workerFactory = workerFactory;
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            _executionBatchManager = executionBatchManager;
            _jobProviderRegistry = jobProviderRegistry;
            _influenceMap = influenceMap;
            _soundManager = soundManager;
            // Must come after the field assignments, because CreateFactories passes those
            // dependencies into the factory constructors.
            CreateFactories();
        }

        #endregion Constructors

        #region Methods

        private void CreateFactories()
        {
            _animalFactory = new AnimalFactory(_messageBus, _executionBatchManager, _soundManager);
            _decoFactory = new DecorationFactory(_instanceManager, _messageBus, _jobProviderRegistry, _influenceMap, _executionBatchManager, _soundManager);
            _enclosureFactory = new EnclosureFactory(_instanceManager, _messageBus, _jobProviderRegistry, _influenceMap, _executionBatchManager, _soundManager);
            _buildingsFactory = new BuildingFactory(_messageBus, _jobProviderRegistry, _influenceMap, _executionBatchManager, _soundManager, _instanceManager);
            _enclosureObjectFactory = new EnclosureObjectFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager);
            _npcFactory = new NpcFactory(_instanceManager);

            // create CardType => Factory Mappings
            _factoriesByCardType[CardType.Animal] = _animalFactory;
            // Baby cards share the animal factory with Animal cards.
            _factoriesByCardType[CardType.Baby] = _animalFactory;
            _factoriesByCardType[CardType.Decoration] = _decoFactory;
            _factoriesByCardType[CardType.Enclosure] = _enclosureFactory;
            _factoriesByCardType[CardType.Enclosure_Object] = _enclosureObjectFactory;
            _factoriesByCardType[CardType.Building] = _buildingsFactory;
            _factoriesByCardType[CardType.Npc] = _npcFactory;

            // create GameEntity => Factory Mappings
            _factoriesByGameEntityType[GameEntityTypeZoo.ANIMALS] = _animalFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.DECORATIONS] = _decoFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.ENCLOSURES] = _enclosureFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.BUILDINGS] = _buildingsFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.ENCLOSURE_OBJECTS] = _enclosureObjectFactory;

            // create GameObject => Factory Mappings
            _factoriesByGameObjectDefinitionType["decoration"] = _decoFactory;
            _factoriesByGameObjectDefinitionType["animal"] = _animalFactory;
            _factoriesByGameObjectDefinitionType["enclosure"] = _enclosureFactory;
            _factoriesByGameObjectDefinitionType["building"] = _buildingsFactory;
            // Visitors and workers appear only in this table, so they can receive definitions but
            // cannot be created from cards or data objects here.
            _factoriesByGameObjectDefinitionType["visitor"] = _visitorFactory;
            _factoriesByGameObjectDefinitionType["worker"] = _workerFactory;
            _factoriesByGameObjectDefinitionType["enclosureobject"] = _enclosureObjectFactory;
            _factoriesByGameObjectDefinitionType["npc"] = _npcFactory;

            // create VOu_Data => Factory Mappings
            _factoriesByDataType[typeof(VOAnimal)] = _animalFactory;
            _factoriesByDataType[typeof(VOBuilding)] = _buildingsFactory;
            _factoriesByDataType[typeof(VODecoration)] = _decoFactory;
            _factoriesByDataType[typeof(VOEnclosure)] = _enclosureFactory;
            _factoriesByDataType[typeof(VOEnclosureObject)] = _enclosureObjectFactory;
            _factoriesByDataType[typeof(VONpc)] = _npcFactory;
        }

        /// <summary>
        /// Returns null when no factory is mapped to the card's type. A non-null entity is added to
        /// the EntityManager of _instanceManager.Own before it is returned, so callers must not add
        /// it again.
        /// </summary>
        public GameEntity CreateNewEntityFromCard(ICard card)
        {
            var id = card.Id;
            var type = card.type;
            var factory = GetFactoryByCardType(type);

            if (factory == null) return null;

            var entity = factory.CreateNewEntityFromCard(id);
            if (entity != null)
                 _instanceManager.Own.EntityManager.AddEntity(entity);
            return entity;
        }

        /// <summary>
        /// The ContainsKey guard turns an unmapped type into a null result instead of a
        /// KeyNotFoundException.
        /// </summary>
        private IQuataTiaEntityFactory GetFactoryByCardType(CardType type)
        {
            if (!_factoriesByCardType.ContainsKey(type))
                return null;
            return _factoriesByCardType[type];
        }

        /// <summary>
        /// Unlike the card path, there is no guard: a runtime type missing from
        /// _factoriesByDataType throws KeyNotFoundException, and null data throws on GetType.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
            return _factoriesByDataType[data.GetType()].CreateEntity(data);
        }

        /// <summary>
        /// Loads the server prototypes into each factory's templates. Attachments are filtered to
        /// those whose attachment_type is exactly "enclosure" and given to the enclosure factory as
        /// a deferred LINQ query, which runs when SetAttachments enumerates it.
        /// </summary>
        public void HandlePrototypes(GetGamePrototypesResponse response)
        {
            _decoFactory.Templates.SetTemplates(response.decorations);
            _animalFactory.Templates.SetTemplates(response.animals);
            _enclosureFactory.Templates.SetTemplates(response.enclosures);
            _buildingsFactory.Templates.SetTemplates(response.buildings);
            _enclosureObjectFactory.Templates.SetTemplates(response.enclosureObjects);
            _npcFactory.Templates.SetTemplates(response.Npcs);
            _enclosureFactory.SetAttachments(response.attachments.Where(each => each.attachment_type == "enclosure"));
        }

        /// <summary>
        /// Clears the templates and enclosure attachments set by HandlePrototypes, so a new
        /// response can be loaded afterward.
        /// </summary>
        public void ClearProtoypes()
        {
            _decoFactory.Templates.ClearTemplates();
            _animalFactory.Templates.ClearTemplates();
            _enclosureFactory.Templates.ClearTemplates();
            _buildingsFactory.Templates.ClearTemplates();
            _enclosureObjectFactory.Templates.ClearTemplates();
            _enclosureFactory.ClearAttachments();
        }

        /// <summary>
        /// type must match a key exactly, such as "enclosureobject"; the string lookup is
        /// case-sensitive, and an unknown type throws KeyNotFoundException.
        /// </summary>
        public void SetGameObjectDefinition(string type, string id, GameObjectDefinition def)
        {
            _factoriesByGameObjectDefinitionType[type].SetGameObjectDefinition(id, def);
        }

        /// <summary>
        /// Searches only the data-type table's factories and returns the first that is a T, or
        /// default(T) if none is. For example, GetFactory&lt;AnimalFactory&gt;() returns
        /// _animalFactory, while a VisitorFactory is never found here. If several factories are a
        /// T, which one is returned depends on dictionary enumeration order.
        /// </summary>
        public T GetFactory<T>()
        {
            return _factoriesByDataType.Values.OfType<T>().FirstOrDefault();
        }

        public IQuataTiaEntityFactory GetFactoryByCard(ICard card)
        {
            return GetFactoryByCardType(card.type);
        }

        /// <summary>
        /// Indexes the card-type table directly, so an unmapped type throws KeyNotFoundException
        /// rather than returning null as GetFactoryByCard does.
        /// </summary>
        public GameObjectDefinition GetGameObjectDefinition(string id, CardType type)
        {
            return _factoriesByCardType[type].GetGameObjectDefinition(id);
        }

        #endregion Methods
    }
}
