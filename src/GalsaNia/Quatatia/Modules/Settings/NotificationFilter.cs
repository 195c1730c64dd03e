/*
 * Flag set for notification filtering: None is 0 and Miniquests is the bit 1, so values combine
 * with bitwise OR.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Settings
{
    [Flags]
    public enum NotificationFilter
    {
        None = 0x0,
        Miniquests = 0x1,
    }
}
