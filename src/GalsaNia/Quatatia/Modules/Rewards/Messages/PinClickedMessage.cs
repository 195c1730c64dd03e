/*
 * Bus message reporting which pin type was clicked.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
	public class PinClickedMessage : MessageBase
	{
        public PinClickedMessage(object sender, string pinType) : base(sender)
        {
            PinType = pinType;
        }

        public string PinType { get; set; } 
    }
}
