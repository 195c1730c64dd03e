/*
 * Bus message carrying the kind of terminating error, plus the web error that caused it when there
 * is one.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class TerminateGameMessage : MessageBase
    {
        public WebError Error { get; set; }
        public TerminateError ErrorType { get; set; }

        public TerminateGameMessage(object sender, TerminateError type, WebError error) : base(sender)
        {
            ErrorType = type;
            Error = error;
        }

        /// <summary>
        /// Leaves Error null; receivers must allow for it.
        /// </summary>
        public TerminateGameMessage(object sender, TerminateError type) : base(sender)
        {
            ErrorType = type;
        }
    }
}
