namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// Log levels, from least to most severe. The code spells them several ways; the variants are
    /// aliases with the same value.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 0,
        VERBOSE = Verbose,
        Debug = 1,
        DEBUG = Debug,
        MessageFlow = 2,
        Sound = 3,
        Info = 4,
        INFO = Info,
        Information = Info,
        Warning = 5,
        WARNING = Warning,
        WARN = Warning,
        warn = Warning,
        Error = 6,
        ERROR = Error,
        error = Error,
        SMLogError = Error,
        CRITICAL = 7
    }
}
