/*
 * System log entry with a creation time, a type string and string-to-string parameters.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public interface ILogEntry
    {
        DateTime Created { get; set; }
        Dictionary<String, String> Params { get; set; }
        String Type { get; set; }
    }
}
