/*
 * Holds one page of ignored users from the server, and the event arguments that IgnoreManager
 * passes to its listeners.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
    public class GetIgnoredUsersResult
    {
        public int offset;
        public int total;
        public List<VOFriend> data;
    }

    public class IgnoreEventArgs : EventArgs
    {
        public IgnoreEventArgs() { }
        /// <summary>
        /// Copies offset, total and the data list reference; success and reason keep their
        /// defaults, false and null. A null result throws.
        /// </summary>
        public IgnoreEventArgs(GetIgnoredUsersResult result)
        {
            offset = result.offset;
            total = result.total;
            data = result.data;
        }

        public bool success { get; set; }
        // Ignore page specific
        public int offset { get; set; }
        public int total { get; set; }
        public List<VOFriend> data { get; set; }
        public string reason { get; set; }

    }

}
