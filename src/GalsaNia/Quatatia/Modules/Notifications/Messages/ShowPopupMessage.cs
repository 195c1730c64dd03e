/*
 * Bus message asking for a popup of PopupType with the given buttons and data;
 * BackendNotificationManager orders these messages by Data.Priority.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class ShowPopupMessage : MessageBase
	{
        public Type PopupType;
        public IEnumerable<NotificationButton> Buttons;
		public INotificationData Data;

        /// <summary>
        /// Copies the three config fields, so reassigning a field on the config later does not
        /// reach the message, though the button and data objects stay shared.
        /// </summary>
        public ShowPopupMessage(object sender, NotificationConfig config )
            : base(sender)
		{
			PopupType = config.Type;
			Buttons = config.Buttons;
			Data = config.Data;
		}

        public ShowPopupMessage(object sender, Type type, IEnumerable<NotificationButton> buttons, INotificationData data) 
            : base(sender)
        {
            PopupType = type;
            Buttons = buttons;
            Data = data;
        }
	}
}
