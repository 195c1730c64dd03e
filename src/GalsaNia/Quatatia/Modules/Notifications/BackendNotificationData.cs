/*
 * Standard popup data for server notifications; it adds the server id and fixes ShowWhenWindowOpen
 * to true.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Notifications {
    public class BackendNotificationData : StandardNotificationData {
        public int Id { get; set; }
        public override bool ShowWhenWindowOpen { get { return true; } }
    }
}
