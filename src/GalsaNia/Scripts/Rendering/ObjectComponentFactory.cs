/*
 * Builds the scene objects for one game-object component. It makes a static container child under
 * the entity's object and gives it one static child per visual object. The base class's
 * CreateVisualObject fills each of those children.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Core.Game;

namespace GalsaNia.Scripts.Rendering
{
    public class ObjectComponentFactory : AbstractComponentFactory
    {
        public ObjectComponentFactory(IVisualElementFactory factory)
            : base(factory)
        {
        }

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
        {
            // Entities pass Cell.Empty, so placement comes from that value's X and Y; the returned
            // container is not kept here.
            BuildObject(gameObject, entity.Spatial.Flipped, component, componentref,  Cell.Empty);

        }

        public GameObject BuildObject(GameObject gameObject, bool flipped, GameObjectComponentDefinition component, GameObjectComponentRef componentref, Cell cell)
        {
            // Cell Y maps to negative Z, so a cell at (3, 2) sits at local (3, 0, -2) under the
            // parent.
            Vector3 position = new Vector3((float)cell.X, 0f, (float)-cell.Y);
            GameObject box = new GameObject(componentref.id);
            // The editor-only tag links the container back to its component definition; builds
            // outside the editor skip it.
            if(Application.isEditor)
            {
                GameObjectComponentEditorComponent subjectTag = box.AddComponent<GameObjectComponentEditorComponent>();
                subjectTag.Subject = component;
            }

            box.transform.parent = gameObject.transform;
            box.transform.localPosition = position;
            box.isStatic = true;

            foreach(VisualObjectDefinition visualObject in component.visualObjects)
            {
                GameObject gameObjectElement = new GameObject(visualObject.id);

                gameObjectElement.transform.parent = box.transform;
                gameObjectElement.transform.localPosition = Vector3.zero;
                gameObjectElement.isStatic = true;

                // Each element starts at the container's origin; CreateVisualObject gets the flip
                // flag and the component reference to fill it.
                CreateVisualObject(gameObjectElement, flipped, visualObject, componentref);
            }

            return box;
        }
    }
}
