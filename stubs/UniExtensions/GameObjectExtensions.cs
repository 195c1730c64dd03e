// Stand-in for the UniExtensions library's GameObject extension methods.
using System.Collections.Generic;
using UnityEngine;

namespace UniExtensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The direct children of the object, in order.
        /// </summary>
        public static IEnumerable<GameObject> Children(this GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
                yield return child.gameObject;
        }
    }
}
