/*
 * Bus message carrying the breeding slot that finished, with its sender passed to MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding
{
  public class BreedingFinishedMessage : MessageBase
  {
    public BreedingFinishedMessage(object sender, VOBreedingSlot slot) : base(sender)
    {
      Slot = slot;
    }
    public VOBreedingSlot Slot {get; private set;}
  }
}
