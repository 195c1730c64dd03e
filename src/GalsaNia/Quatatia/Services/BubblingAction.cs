using UnityEngine;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// A click action that bubbles up the object hierarchy: a click (or TriggerAction) calls the
    /// method named ActionName on this object and on each of its parents.
    /// </summary>
    public class BubblingAction : MonoBehaviour
    {
        public string ActionName;

        private void OnClick()
        {
            TriggerAction();
        }

        public void TriggerAction()
        {
            if (enabled && !string.IsNullOrEmpty(ActionName))
            {
                SendMessageUpwards(ActionName);
            }
        }
    }
}
