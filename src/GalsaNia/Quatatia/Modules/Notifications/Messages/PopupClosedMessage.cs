/*
 * Bus message announcing a closed popup; PopupType tells listeners which popup class it was.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class PopupClosedMessage : MessageBase
    {
        public Type PopupType { get; private set; }

        public PopupClosedMessage(object sender, Type popupType)
            : base(sender)
        {
            PopupType = popupType;
        }
    }
}
