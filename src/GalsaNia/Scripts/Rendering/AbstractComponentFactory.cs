/*
 * Base for component factories that turn a visual object definition into sprite elements on a
 * GameObject. CreateVisualObject resolves one sprite name per element through the overridable
 * GetSpriteName. It passes each name to the injected element factory together with the ref's
 * resource pack and the flip flag. In the editor it also attaches a component that records the
 * definition. Subclasses supply CreateComponent.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering {
    public abstract class AbstractComponentFactory : IComponentFactory {
        protected IVisualElementFactory factory;

        public abstract void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref);

        public AbstractComponentFactory(IVisualElementFactory factory) {
            this.factory = factory;
        }

        public void CreateVisualObject(GameObject gameObject, bool flipped, VisualObjectDefinition visualObject, GameObjectComponentRef componentref) {
            if (Application.isEditor) {
                VisualObjectEditorComponent editorModel = gameObject.AddComponent<VisualObjectEditorComponent>();
                editorModel.Subject = visualObject;
            }

            foreach (VisualElementDefinition element in visualObject.elements) {
                string spriteName = GetSpriteName(componentref, visualObject, element);
                factory.CreateVisualElement(gameObject, componentref.resourcePack, flipped, element, spriteName);
            }
        }

        /// <summary>
        /// The name is the skin when one is set, otherwise the visual object id, plus "_suffix"
        /// when the element has a suffix. Example: skin "oak" with suffix "top" gives "oak_top".
        /// </summary>
        protected virtual string GetSpriteName(GameObjectComponentRef componentref, VisualObjectDefinition visualObject, VisualElementDefinition element) {
            string spriteName;

            if (string.IsNullOrEmpty(componentref.skin)) {
                spriteName = visualObject.id;
            } else {
                spriteName = componentref.skin;
            }

            if (!string.IsNullOrEmpty(element.suffix)) {
                spriteName += "_" + element.suffix;
            }

            return spriteName;
        }
    }
}
