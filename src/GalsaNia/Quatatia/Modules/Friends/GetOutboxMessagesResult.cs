/*
 * One page of outbox messages with its offset and total count.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class GetOutboxMessagesResult
    {
        public int Offset;
        public int Total;
        public List<VOMessage> Data;
    }
}
