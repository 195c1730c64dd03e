/*
 * Bundles the popup type to create, its buttons and its data; ShowPopupMessage copies these three
 * fields when it is built from a config.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NotificationConfig
    {
        public Type Type;
        public IEnumerable<NotificationButton> Buttons;
        public INotificationData Data;

        public NotificationConfig(Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
        {
            Type = type;
            Buttons = buttons;
            Data = data;
        }
    }
}
