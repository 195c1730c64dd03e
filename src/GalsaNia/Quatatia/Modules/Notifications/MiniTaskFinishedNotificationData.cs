/*
 * Standard popup data that also carries achievement display data for a finished mini task.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class MiniTaskFinishedNotificationData : StandardNotificationData
    {
        public const string ICON_ERROR = "b_animals_n";

        public PopupDisplayData AchievementData { get; set; }
    }
}
