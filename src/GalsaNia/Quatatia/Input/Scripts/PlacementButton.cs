/*
 * Shows one of two icons depending on whether the wrapped UIButton is enabled.
 */
namespace GalsaNia.Quatatia.Input.Scripts {
    using UnityEngine;

    public class PlacementButton : MonoBehaviour
    {
        public UIButton Button;
        public UISprite IconActive;
        public UISprite IconInactive;

        public bool isEnabled
        {
            get
            {
                return Button.isEnabled;
            }
            set
            {
                Button.isEnabled = value;
            }
        }

        /// <summary>
        /// Runs every frame, so the icons follow isEnabled no matter who changes it.
        /// </summary>
        private void Update()
        {
            IconActive.enabled = true;
            IconInactive.enabled = true;
            IconActive.gameObject.SetActive(Button.isEnabled);
            IconInactive.gameObject.SetActive(!Button.isEnabled);
        }
    }
}
