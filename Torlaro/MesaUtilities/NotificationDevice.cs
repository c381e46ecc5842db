/*
 * Reminder channels as flags; both together are 3, and no member is 0.
 */
using System;

namespace MesaUtilities
{
    [Flags]
    public enum NotificationDevice
    {
        PopupReminder = 1,
        Email = 2
    }
}
