/*
 * Bus message asking to hide the pin of a given type on a pin provider. It can optionally carry an
 * effect configuration, which defaults to null.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Pins
{
	public class HidePinMessage : MessageBase
	{
        public readonly string PinType;
        public readonly IPinProvider PinProvider;
        public readonly EffectConfig EffectConfig;

        public HidePinMessage(object sender, string pinType, IPinProvider pinProvider, EffectConfig effectConfig = null) : base(sender)
        {
            PinType = pinType;
            PinProvider = pinProvider;
            EffectConfig = effectConfig;
        }
    }
}
