using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The entities of one park, in the order they were added, plus its static entities (entrance,
    /// fences) kept apart. Adding and removing publish EntitiesAddedMessage / EntitiesRemovedMessage.
    /// Ground entities are the tiles on the renderer layer "Ground" (with a GroundModule); an enclosure
    /// carries a GroundModule for its floor but stands on the "GameObject" layer, so it is not ground.
    /// </summary>
    public class EntityManager : IEntityManager
    {
        private readonly IMessageBus _bus;
        private readonly List<GameEntity> _entities = new List<GameEntity>();
        private readonly HashSet<GameEntity> _contained = new HashSet<GameEntity>();
        private readonly List<GameEntity> _statics = new List<GameEntity>();

        public EntityManager(IMessageBus bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// A snapshot, so callers may add or remove while going through it.
        /// </summary>
        public IEnumerable<GameEntity> GetEntities()
        {
            return _entities.ToArray();
        }

        /// <summary>
        /// Entities having a module whose TemplateName is the type's name.
        /// </summary>
        public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type)
        {
            return _entities.Where(each => each.GetModules<ITemplateNameProviderModule>().Any(module => module.TemplateName == type.TypeString)).ToList();
        }

        public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer)
        {
            return _entities.Where(each => each.Renderer != null && each.Renderer.Layer == layer).ToList();
        }

        /// <summary>
        /// Non-ground entities whose occupied cells contain the cell; static entities count only when
        /// includeStatics is set.
        /// </summary>
        public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includeStatics = false)
        {
            var candidates = includeStatics ? _entities.Concat(_statics.Where(each => !_contained.Contains(each))) : _entities;
            return candidates.Where(each => each.Spatial != null && each.Spatial.OccupiedCells.Contains(cell) && !IsGround(each)).ToList();
        }

        /// <summary>
        /// The ground entity whose origin is the cell, or null.
        /// </summary>
        public GameEntity GetGroundEntity(Cell cell)
        {
            return _entities.FirstOrDefault(each => each.Spatial != null && each.Spatial.Cell == cell && IsGround(each));
        }

        private static bool IsGround(GameEntity entity)
        {
            return entity.HasModule<GroundModule>() && entity.Renderer != null && entity.Renderer.Layer == "Ground";
        }

        public IEnumerable<GameEntity> GetStaticEntities()
        {
            return _statics.ToArray();
        }

        public void AddEntity(GameEntity entity)
        {
            AddEntities(new[] { entity }, entity.Renderer != null ? entity.Renderer.Layer : null);
        }

        /// <summary>
        /// Adds the entities not yet held and publishes them in one message for the given layer.
        /// </summary>
        public void AddEntities(IEnumerable<GameEntity> entities, string layer)
        {
            var added = new List<GameEntity>();
            foreach (var each in entities.ToList())
            {
                if (each != null && _contained.Add(each))
                {
                    _entities.Add(each);
                    each.EntityManager = this;
                    added.Add(each);
                }
            }
            if (added.Count > 0)
            {
                Publish(new EntitiesAddedMessage(this, added, layer));
            }
        }

        /// <summary>
        /// Static entities are not part of GetEntities and are announced to nobody.
        /// </summary>
        public void AddStaticEntity(GameEntity entity)
        {
            if (!_statics.Contains(entity))
            {
                _statics.Add(entity);
            }
            entity.EntityManager = this;
        }

        public void RemoveEntity(GameEntity entity)
        {
            RemoveEntities(new[] { entity });
        }

        /// <summary>
        /// Removes the entities (from the statics too) and publishes those that were held. A removed
        /// entity keeps its EntityManager, so removing it again (the game removes an entity at once and
        /// again when the server confirms) does nothing.
        /// </summary>
        public void RemoveEntities(IEnumerable<GameEntity> entities)
        {
            var removed = new List<GameEntity>();
            foreach (var each in entities.ToList())
            {
                if (each == null)
                {
                    continue;
                }
                bool held = _contained.Remove(each);
                if (held)
                {
                    _entities.Remove(each);
                    removed.Add(each);
                }
                _statics.Remove(each);
            }
            if (removed.Count > 0)
            {
                Publish(new EntitiesRemovedMessage(this, removed));
            }
        }

        public void Dispose()
        {
            foreach (var each in _entities.Concat(_statics).ToList())
            {
                each.EntityManager = GameEntity.Detached;
            }
            _entities.Clear();
            _contained.Clear();
            _statics.Clear();
        }

        protected virtual void Publish<T>(T message)
        {
            _bus.Publish(message);
        }
    }
}
