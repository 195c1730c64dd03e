/*
 * Payload-free bus message. EffectManager treats it as the end of a loading screen and re-enables
 * effects.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class HideCloudLoadingScreenMessage : MessageBase
    {
        public HideCloudLoadingScreenMessage(object sender) : base(sender)
        {
        }
    }
}
