/*
 * Reads log entries by row count and offset, exposes a total message count, and requests
 * notifications with the same count and offset pair.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public interface ILogManager
    {
        IEnumerable<ILogEntry> GetEntries(int rowCount, int offset);

        int TotalMessages { get; set; }
 
        void RetrieveNotifications(int count, int offset);
    }
}
