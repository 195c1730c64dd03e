/*
 * Bus message carrying a sender, a callback and a friends window delay that defaults to 0. There
 * are no setters, so all three stay as constructed.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Services
{
	public class SwitchToOwnParkMessage:IMessage
	{
		private readonly object _sender;
		private Action _callback;
		private float _friendsWindowDelay;

		public float FriendsWindowDelay {
			get { return _friendsWindowDelay; }
		}

		public SwitchToOwnParkMessage (object sender, Action callback, float friendsWindowDelay = 0)
		{
			_sender = sender;
			_callback = callback;
			_friendsWindowDelay = friendsWindowDelay;
		}

		public object Sender
		{
			get { return _sender; }
		}

		public Action Callback
		{
			get { return _callback; }
		}
	}
}
