/*
 * Holds the settings for one custom context-menu button: label, icon, click callback, enabled
 * state, close-on-click, progress, tooltip and a callback for clicks while disabled. Label, Icon,
 * both callbacks, Enabled and CloseOnClick are fixed when the object is built, while Progress,
 * ToolTip and Hidden can change afterwards.
 */
using GalsaNia.Quatatia.Input.Scripts;
using System;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextMenuButtonConfig
    {
        public string Label { get; private set; }
        public string Icon { get; private set; }
        public ContextMenuButton.ContextMenuButtonClicked ClickDelegate { get; private set; }

        /// <summary>
        /// Gets called when the button is pressed while it's disabled
        /// </summary>
        public ContextMenuButton.ContextMenuButtonClicked ClickWhileDisabledDelegate { get; private set; }
        public bool Enabled { get; private set; }
        public bool CloseOnClick { get; private set; }
        public float Progress { get; set; }
        public string ToolTip { get; set; }
        public bool Hidden { get; set; }

        public ContextMenuButtonConfig(string label, string icon, ContextMenuButton.ContextMenuButtonClicked clickDelegate, bool enabled, string toolTip = "", bool closeOnClick = true, float progress = -1, ContextMenuButton.ContextMenuButtonClicked clickWhileDisabledDelegate = null)
        {
			Label = label;
			Icon = icon;
			ClickDelegate = clickDelegate;
            Enabled = enabled;
            CloseOnClick = closeOnClick;
            Progress = progress;
            ToolTip = toolTip;
            ClickWhileDisabledDelegate = clickWhileDisabledDelegate;
        }

        /// <summary>
        /// Every other property keeps its default here: null strings and callbacks, Enabled and
        /// CloseOnClick false, Progress 0.
        /// </summary>
        public ContextMenuButtonConfig(bool hidden)
        {
            Hidden = hidden;
        }
    }
}
