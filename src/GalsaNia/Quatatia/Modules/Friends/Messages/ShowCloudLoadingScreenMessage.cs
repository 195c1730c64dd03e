/*
 * Bus message with an AnimateClosing flag. On receipt, EffectManager hides effects and marks a
 * loading screen as active, without reading the flag.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class ShowCloudLoadingScreenMessage : MessageBase
    {
        public ShowCloudLoadingScreenMessage(object sender, bool animateClosing) : base(sender)
        {
            AnimateClosing = animateClosing;
        }

        public bool AnimateClosing { get; set; }
    }
}
