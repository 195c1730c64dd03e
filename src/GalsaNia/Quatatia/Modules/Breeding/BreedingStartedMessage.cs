/*
 * Message carrying the breeding slot a breeding started in, next to the sender kept by
 * MessageBase; the slot is set once in the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class BreedingStartedMessage : MessageBase
    {
        public BreedingStartedMessage(object sender, VOBreedingSlot slot) : base(sender)
        {
            this.Slot = slot;
        }

        public VOBreedingSlot Slot
        {
            get;
            private set;
        }
    }
}
