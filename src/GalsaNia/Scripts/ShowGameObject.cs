/*
 * Activates every listed GameObject when this component wakes; an empty or missing entry makes
 * Awake throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Scripts
{
    public class ShowGameObject : MonoBehaviour
    {
        public List<GameObject> GameObjects; 
        void Awake()
        {
            foreach (var gameObject in GameObjects)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
