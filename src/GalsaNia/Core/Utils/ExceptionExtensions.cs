using System;
using System.Text;

namespace GalsaNia.Core.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type and message of the exception and of each inner exception, followed by the stack trace.
        /// </summary>
        public static string GetFormatted(this Exception exception)
        {
            var text = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e != exception)
                {
                    text.Append(" ---> ");
                }
                text.Append(e.GetType().Name).Append(": ").Append(e.Message);
            }
            if (exception != null && exception.StackTrace != null)
            {
                text.AppendLine().Append(exception.StackTrace);
            }
            return text.ToString();
        }
    }
}
