using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A thing in the park: a position and footprint (Spatial), how it is drawn (Renderer) and any
    /// number of modules, looked up by their class or by any interface they implement.
    /// </summary>
    public class GameEntity : IDisposable
    {
        /// <summary>
        /// The manager of an entity in no park yet: empty and silent. The game asks a new entity's manager
        /// too (removing the entity that stands for a manager-level batch target, as NpcManager's).
        /// </summary>
        internal static readonly IEntityManager Detached = new SilentEntityManager(null);

        private readonly List<object> _modules = new List<object>();
        private IEntityManager _entityManager = Detached;

        public GameEntity()
        {
            Spatial = new SpatialModule(this);
        }

        public SpatialModule Spatial { get; set; }

        public SpriteRenderModule Renderer { get; set; }

        public GameEntityState CurrentState { get; set; }

        /// <summary>
        /// The manager holding the entity, Detached while it is in none. Set by the manager; modules that
        /// are IGameEntityManagerListener hear of every change.
        /// </summary>
        public IEntityManager EntityManager
        {
            get { return _entityManager; }
            internal set
            {
                var old = _entityManager;
                if (old == value)
                {
                    return;
                }
                _entityManager = value;
                foreach (var each in GetModules<IGameEntityManagerListener>())
                {
                    each.OnNewEntityManager(old);
                }
            }
        }

        /// <summary>
        /// Adds any object as a module; an IGameEntityModule gets this entity as its Owner.
        /// </summary>
        public void AddModule(object module)
        {
            _modules.Add(module);
            var entityModule = module as IGameEntityModule;
            if (entityModule != null)
            {
                entityModule.Owner = this;
            }
        }

        /// <summary>
        /// The first module that is a T, or null.
        /// </summary>
        public T GetModule<T>()
        {
            return _modules.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetModules<T>()
        {
            return _modules.OfType<T>().ToList();
        }

        public bool HasModule<T>()
        {
            return _modules.OfType<T>().Any();
        }

        public bool HasModule(Type type)
        {
            return _modules.Any(type.IsInstanceOfType);
        }

        /// <summary>
        /// Disposes every module that is IDisposable.
        /// </summary>
        public void Dispose()
        {
            foreach (var each in _modules.OfType<IDisposable>().ToList())
            {
                each.Dispose();
            }
        }
    }
}
