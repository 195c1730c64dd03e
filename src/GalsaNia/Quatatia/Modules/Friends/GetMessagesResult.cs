/*
 * One page of inbox messages with offset, total and an inbox-enabled flag.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class GetMessagesResult
    {
        public bool InboxEnabled;
        public int Offset;
        public int Total;
        public List<VOMessage> Data;
    }
}
