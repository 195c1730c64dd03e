/*
 * Backend notification for a finished breeding. Its data processing only hands off to the standard
 * backend notification handling.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingFinishedNotification : StandardBackendNotification
    {
        public BreedingFinishedNotification()
        {
        }

        protected override void ProcessData(BackendNotificationData data)
        {
            base.ProcessData(data);
        }
    }
}
