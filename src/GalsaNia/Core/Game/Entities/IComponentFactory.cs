using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Builds the Unity objects of one component of an entity's definition.
    /// </summary>
    public interface IComponentFactory
    {
        void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref);
    }
}
