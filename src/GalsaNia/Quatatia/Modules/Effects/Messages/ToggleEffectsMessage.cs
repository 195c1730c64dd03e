/*
 * Published by EffectManager each time its ShowEffects flag changes. EnableEffects holds the new
 * value.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ToggleEffectsMessage : MessageBase
    {
        public bool EnableEffects;

        public ToggleEffectsMessage(object sender, bool enable) : base(sender)
        {
            EnableEffects = enable;
        }
    }
}
