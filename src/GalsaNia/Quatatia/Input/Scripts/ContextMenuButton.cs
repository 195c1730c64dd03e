/*
 * A single pooled menu slot whose look and click behaviour come entirely from its
 * ContextMenuButtonConfig. Assigning Config moves the config's ClickDelegate onto the OnClicked
 * event and redraws the slot. Clicked fires OnClicked only while the UIButton is enabled. A press
 * and release on DisabledClickCollider instead reaches the config's ClickWhileDisabledDelegate.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts {
    public class ContextMenuButton : MonoBehaviour {

        public delegate void ContextMenuButtonClicked(ContextMenuButton button);

        public event ContextMenuButtonClicked OnClicked;

        public UISprite Icon;
        public UIButton Button;
        public GameObject ProgressBar;
        public UISprite ProgressBarFill;
        public ToolTip ToolTip;
        public BoxCollider DisabledClickCollider;

        private ContextMenuButtonConfig _config;

        private bool _disabledClickArmed;

        /** CONFIG **/
        public ContextMenuButtonConfig Config {
            get {
                return _config;
            }
            // The old config's delegate is removed before the new one is added, so reassigning
            // never leaves two actions on the event. Setting null frees and hides the slot.
            set {
                if (_config != null && _config.ClickDelegate != null) {
                    OnClicked -= _config.ClickDelegate;
                }
                _config = value;
                if (_config != null && _config.ClickDelegate != null) {
                    OnClicked += _config.ClickDelegate;
                }

                Refresh();
            }
        }

        private void Awake() {
            if (DisabledClickCollider != null) {
                UIEventListener.Get(DisabledClickCollider.gameObject).onPress += OnClickWhileDisabledDelegate;
            }
        }

        /// <summary>
        /// Acts on release only, and only when the collider was pressed before, no tooltip is
        /// showing, the button is disabled and the config has a ClickWhileDisabledDelegate.
        /// </summary>
        private void OnClickWhileDisabledDelegate(object sender, bool pressed) {
            if (pressed) {
                _disabledClickArmed = true;
            } else {
                if ((ToolTip == null || !ToolTip.Showing) && _disabledClickArmed && !pressed && !Button.isEnabled && Config.ClickWhileDisabledDelegate != null) {
                    Config.ClickWhileDisabledDelegate(this);
                }
            }
        }

        private void Refresh() {
            if (Config == null || Config.Hidden) {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            if (Icon != null) {
                if (Config.Icon != null && Config.Icon.Length > 0) {
                    Icon.gameObject.SetActive(true);
                    Icon.spriteName = Config.Icon;
                    Icon.Update();
                } else {
                    Icon.gameObject.SetActive(false);
                }
            }

            if (Button != null) {
                Button.isEnabled = Config.Enabled;
            }

            // Progress -1 hides the ring. Otherwise the colour follows thresholds: 0.85 and above
            // is full, above 0.5 yellow, above 0.1 orange, and anything else red.
            if (Config.Progress != -1) {
                ProgressBar.SetActive(true);

                if (Config.Progress >= 0.85) {
                    ProgressBarFill.spriteName = "circle_full";
                } else if (Config.Progress > 0.5) {
                    ProgressBarFill.spriteName = "circle_full_yellow";
                } else if (Config.Progress > 0.1) {
                    ProgressBarFill.spriteName = "circle_full_orange";
                } else {
                    ProgressBarFill.spriteName = "circle_full_red";
                }

                // Progress 1 fills 0.5 and Progress 0.5 fills 0.3. Exactly 0 gives no fill rather
                // than 0.1.
                ProgressBarFill.fillAmount = Config.Progress != 0 ? 0.4f*Config.Progress + 0.1f: 0; // 0.1 die leere, 0.5 die volle füllung
            } else {
                ProgressBar.SetActive(false);
            }

            // An empty config tooltip leaves the previous tooltip text in place.
            if (ToolTip != null && !string.IsNullOrEmpty(_config.ToolTip)) {
                ToolTip.Text = _config.ToolTip;
            } else if (ToolTip == null && !string.IsNullOrEmpty(_config.ToolTip)) {
                Core.Utils.Logger.Log("[ContextMenu] A ToolTip Instance is required!", Core.Utils.LogLevel.Error);
            }
        }

        /// <summary>
        /// OnClicked carries the config's ClickDelegate plus any handler the menu added.
        /// </summary>
        public void Clicked() {
            if (Button.isEnabled && OnClicked != null) {
                OnClicked(this);
            }

        }
    }
}
