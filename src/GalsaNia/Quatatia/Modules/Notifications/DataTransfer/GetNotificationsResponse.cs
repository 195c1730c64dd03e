/*
 * Shape of the server's notification list: each entry has an id, a type that selects its handler,
 * and raw JSON parameters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
    public class GetNotificationsResponse : List<VOBackendNotification> {
	
    }

    public class VOBackendNotification {
        public int Id { get; set; }

        public int Type { get; set; }

        public JToken Params { get; set; }
    }
}
