namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    using System;

    using GalsaNia.Quatatia.Modules.Notifications;

    using UnityEngine;
    
    /// <summary>
    /// Handles myfarmzoo specific game settings and provides a UI for it.
    /// </summary>
    public class GameSettingsNotification : AbstractNotification<GameSettingsNotificationData>
    {
        /// <summary>
        /// Process a notification data after it has been received by the system.
        /// The notification dataobject describes how a notification looks like.
        /// Initializes a notification view with this data.
        /// </summary>
        /// <param name="data">The notification data object which carries information about how a notification is visualized.</param>
        protected override void ProcessData(GameSettingsNotificationData data)
        {
            this.Title.text = data.Title;

            // Visitor Cap
            this.VisitorsNone.value = data.Settings.VisitorCapLevel == VisitorCap.None;
            // Exactly one visitor toggle is on, matching the stored level; no toggle is on for a
            // level other than these three.
            this.VisitorsMedium.value = data.Settings.VisitorCapLevel == VisitorCap.Medium;
            this.VisitorsHigh.value = data.Settings.VisitorCapLevel == VisitorCap.High;

            // Popup Notification
            this.BlockMiniquests.value = data.Settings.PopupNotificationFilterLevel == NotificationFilter.Miniquests;

            // Friends Blacklist
            this.BlockInvites.value = !data.Settings.AllowFriendRequests;

            // Sound and music
            this.Effects.value = data.Settings.SoundEnabled;

            // The value from the settings object is always overwritten here: a stored volume
            // decides, and a missing key turns effects on.
            if (PlayerPrefs.HasKey("mfzm_sound"))
            {
                // Any stored volume not equal to zero, negative included, counts as enabled.
                this.Effects.value = Math.Abs(PlayerPrefs.GetFloat("mfzm_sound")) > 0.0f;
            }
            else
            {
                this.Effects.value = true;
            }

            if (PlayerPrefs.HasKey("mfzm_music"))
            {
                // Music comes only from the local prefs, never from the settings object; a missing
                // key means on.
                this.Music.value = Math.Abs(PlayerPrefs.GetFloat("mfzm_music")) > 0.0f;
            }
            else
            {
                this.Music.value = true;
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public UILabel Title;

        /// <summary>
        /// Gets or sets the visitors none toggle.
        /// </summary>
        public UIToggle VisitorsNone;

        /// <summary>
        /// Gets or sets the visitors medium toggle.
        /// </summary>
        public UIToggle VisitorsMedium;

        /// <summary>
        /// Gets or sets the visitors high toggle.
        /// </summary>
        public UIToggle VisitorsHigh;

        /// <summary>
        /// Gets or sets the effects toggle.
        /// </summary>
        public UIToggle Effects;

        /// <summary>
        /// Gets or sets the Music toggle.
        /// </summary>
        public UIToggle Music;

        /// <summary>
        /// Gets or sets the miniquests toggle.
        /// </summary>
        public UIToggle BlockMiniquests;

        /// <summary>
        /// Gets or sets the invites toggle.
        /// </summary>
        public UIToggle BlockInvites;
    }

    /// <summary>
    /// Carries necessary fields to show the "GameSettingsNotification".
    /// </summary>
    public class GameSettingsNotificationData : INotificationData
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public PopupPriority Priority { get; set; }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        public ISettings Settings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should be shown in a foreign park.
        /// </summary>
        /// <value><c>true</c> if this instance should be shown in a foreign park; otherwise, <c>false</c>.</value>
        public bool ShowInForeignPark { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether "this" notification should be shown while other windows are open.
        /// </summary>
        public bool ShowWhenWindowOpen
        {
            // Always true, so this dialog shows even while other windows are open.
            get { return true; }
        }
    }
}
