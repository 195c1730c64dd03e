/*
 * Payload-free bus message; GridOverlay stops drawing its grid when it arrives.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.GridOverlay
{

	public class HideGridMessage : MessageBase {

		public HideGridMessage(object sender) : base(sender) {
			
		}
	}
}
