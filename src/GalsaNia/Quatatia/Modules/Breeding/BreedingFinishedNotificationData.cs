/*
 * Notification data extending BackendNotificationData with a single Success flag.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Breeding
{
  public class BreedingFinishedNotificationData : BackendNotificationData
  {
    public BreedingFinishedNotificationData() { }
    public bool Success { get; set; }
  }
}
