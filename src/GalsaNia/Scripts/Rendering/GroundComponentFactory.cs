/*
 * Configures ground rendering by writing the ref's skin as the material name, plus a fixed
 * transition material name, onto the entity's first GroundModule. Entities without one are left
 * unchanged, and the component definition is not read.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Park;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering {
    public class GroundComponentFactory : IComponentFactory {
        public GroundComponentFactory() {
        }

        public void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref) {
            GroundModule module = entity.GetModules<GroundModule>().FirstOrDefault();

            if (module != null) {
                module.MaterialName = componentref.skin;
                module.TransitionMaterialName = "transition1";
            }
        }
    }
}
