/*
 * Message carrying whether an overlay should be shown and which window modality to use; the
 * modality is fully modal when not given.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Navigator.Messages
{
	public class ToggleOverlayMessage : MessageBase
	{
		public ToggleOverlayMessage(object sender, bool showOverlay, WindowMode modalityMode = WindowMode.FullyModal)
			: base(sender)
		{
			ShowOverlay = showOverlay;
			ModalityMode = modalityMode;
		}

		public bool ShowOverlay { get; private set; }
		public WindowMode ModalityMode { get; private set; }
	}
}
