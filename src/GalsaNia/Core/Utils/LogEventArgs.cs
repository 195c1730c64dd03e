/*
 * Carries one log line and its level to Logger.LoggingMessage listeners; the line is already text,
 * so a null message arrives as "null".
 */
using System;

namespace GalsaNia.Core.Utils
{
    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(string message, LogLevel level)
        {
            this.message = message;
            this.level = level;
        }

        public string message { get; private set; }

        public LogLevel level { get; private set; }
    }
}
