/*
 * Message carrying only its sender; LoadingScreen deactivates its game object when one is
 * published.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    internal class HideLoadingScreenMessage : IMessage
    {
        private readonly object _sender;

        public HideLoadingScreenMessage(object sender)
        {
            _sender = sender;
        }

        public object Sender
        {
            get { return _sender; }
        }
    }
}
