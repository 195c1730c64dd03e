/*
 * Payload-free bus message; GridOverlay starts drawing its grid when it arrives.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.GridOverlay
{

	public class ShowGridMessage : MessageBase {

		public ShowGridMessage(object sender) : base(sender) {
			
		}
	}
}
