/*
 * One system notification. LogEntryViewModel prints Created as the date and builds the
 * localization key from Type, filling the text with Params.
 */
using System;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public class VOSystemNotification : ILogEntry
    {
        public VOSystemNotification()
        {
        }

        public int Id
        { get; set; }

        public DateTime Created
        { get; set; }

        public DateTime Viewed
        { get; set; }

        public Dictionary<string, string> Params
        { get; set; }

        public string Type
        { get; set; }
    } 
}
