/*
 * Holds the settings for one of the fixed context-menu buttons (remove, move or flip): tooltip,
 * enabled state, hidden flag and an optional callback for clicks while the button is disabled.
 */
using GalsaNia.Quatatia.Input.Scripts;
using System;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextMenuBaseButtonConfig
    {
        public enum BaseButtonType
        {
            Remove,
            Move,
            Flip
        }

        public bool Enabled { get; private set; }
        public string ToolTip { get; set; }
        public BaseButtonType Type { get; set; }
        public bool Hide { get; set; }

        /// <summary>
        /// Gets called when the button is pressed while it's disabled
        /// </summary>
        /// 
        public ContextMenuButton.ContextMenuButtonClicked ClickWhileDisabledDelegate { get; private set; }

        public ContextMenuBaseButtonConfig(BaseButtonType type, string toolTip, bool enabled = true, ContextMenuButton.ContextMenuButtonClicked clickWhileDisabledDelegate = null)
        {
            Type = type;
            Enabled = enabled;
            ToolTip = toolTip;
            ClickWhileDisabledDelegate = clickWhileDisabledDelegate;
        }

        /// <summary>
        /// This constructor sets only the type and the hidden flag, so Enabled stays false and
        /// ToolTip and the callback stay null.
        /// </summary>
        public ContextMenuBaseButtonConfig(BaseButtonType type, bool hide)
        {
            Type = type;
            Hide = hide;
        }
    }
}
