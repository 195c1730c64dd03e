/*
 * Unity component that switches every Behaviour in its ExcludedComponents list on or off together,
 * logging each call; the list is a public field, so it can be filled in the inspector.
 */
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class ExcludeFromTutorial : MonoBehaviour
    {
        public List<Behaviour> ExcludedComponents;

        public void ActivateComponents()
        {
            Logger.Log("[ExcludeFromTutorial] ActivateComponents");

            foreach (var component in ExcludedComponents)
            {
                component.enabled = true;
            }
        }

        public void DeactivateComponents()
        {
            Logger.Log("[ExcludeFromTutorial] DeactivateComponents");

            foreach (var component in ExcludedComponents)
            {
                component.enabled = false;
            }
        }
    }
}
