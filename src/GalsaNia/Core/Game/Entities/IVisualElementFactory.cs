/*
 * Attaches one visual element, its sprite from a resource pack and optionally flipped, to a Unity
 * GameObject.
 */
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Core.Game.Entities
{
    public interface IVisualElementFactory
    {
        void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName);
    }
}
