/*
 * Message with no payload that ProbedInfluenceMap listens for to flip its debug display.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Jobs.Messages {
	public class ToggleJobProviderDebugMessage : MessageBase {
		public ToggleJobProviderDebugMessage(object sender) : base(sender) {
		}
	}
}
