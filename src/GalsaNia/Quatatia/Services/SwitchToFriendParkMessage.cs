/*
 * Bus message asking for a switch to another park. It carries the sender, the target park id and a
 * callback, all fixed at construction and read through getters.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Services
{
	public class SwitchToFriendParkMessage:IMessage
	{
		private readonly object _sender;
		private readonly int _parkId;
		private readonly Action _callback;

		public SwitchToFriendParkMessage (object sender, int parkId, Action callback)
		{
			_sender = sender;
			_parkId = parkId;
			_callback = callback;
		}

		public object Sender
		{
			get { return _sender; }
		}

		public int ParkId
		{
			get { return _parkId; }
		}
		public Action Callback
		{
			get { return _callback; }
		}

	}
}
