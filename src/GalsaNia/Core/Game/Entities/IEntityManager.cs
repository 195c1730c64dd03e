/*
 * The contract for a park's entity store: queries over all entities, by type, by render layer and
 * by cell (ground or not), plus adding and removing entities singly or in batches, with statics
 * added separately; being IDisposable, its owner disposes it.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Holds the entities of one park and answers queries on them.
    /// </summary>
    public interface IEntityManager : IDisposable
    {
        IEnumerable<GameEntity> GetEntities();
        IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type);
        IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer);
        IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includeStatics = false);
        GameEntity GetGroundEntity(Cell cell);
        IEnumerable<GameEntity> GetStaticEntities();
        void AddEntity(GameEntity entity);
        void AddEntities(IEnumerable<GameEntity> entities, string layer);
        void AddStaticEntity(GameEntity entity);
        void RemoveEntity(GameEntity entity);
        void RemoveEntities(IEnumerable<GameEntity> entities);
    }
}
