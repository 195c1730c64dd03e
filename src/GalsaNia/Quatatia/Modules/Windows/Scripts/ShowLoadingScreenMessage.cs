/*
 * Asks LoadingScreen to show itself: a non-empty Message replaces its localization key, and
 * UserName, settable after construction, replaces the displayed name.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    internal class ShowLoadingScreenMessage : IMessage
    {
        private readonly string _message;
        private readonly object _sender;



        public ShowLoadingScreenMessage(string message, object sender)
        {
            _message = message;
            _sender = sender;
        }

        public string UserName { get; set; }

        public string Message
        {
            get { return _message; }
        }

        public object Sender
        {
            get { return _sender; }
        }


    }
}
