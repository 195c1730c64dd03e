/*
 * Bus message asking to show the pin of a given type on a pin provider at the given depth.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Pins
{
	public class ShowPinMessage : MessageBase
	{
        public readonly string PinType;
        public readonly IPinProvider PinProvider;
        public readonly int Depth;

        public ShowPinMessage(object sender, string pinType, IPinProvider pinProvider, int depth) : base(sender)
        {
            PinType = pinType;
            PinProvider = pinProvider;
            Depth = depth;
        }
    }
}
