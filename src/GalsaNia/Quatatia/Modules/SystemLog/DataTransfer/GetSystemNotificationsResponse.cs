/*
 * Holds one page of system notifications in Data, plus Total, which SystemLogWindow divides by its
 * row count to get the number of pages.
 */
using GalsaNia.Quatatia.Modules.SystemLog;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.SystemLog.DataTransfer
{
    public class GetSystemNotificationsResponse
    {
        public GetSystemNotificationsResponse()
        {
        }

        public List<VOSystemNotification> Data { get; set; }

        public int Total { get; set; }

        public int Offset { get; set; }
    }
}
