/*
 * Message carrying the type of a window that has opened, fixed at construction.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Navigator.Messages
{
	public class WindowOpenedMessage: MessageBase
	{
		public WindowOpenedMessage(object sender, Type windowType) : base(sender)
		{
			WindowType = windowType;
		}

		public Type WindowType { get; private set; }
	}
}
