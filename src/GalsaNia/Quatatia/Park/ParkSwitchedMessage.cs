/*
 * Immutable notice of a park switch, holding the previous and new instances and the sender; IsOwn
 * is true when InstanceManager switches back to the own park and false when it moves to a friend
 * park.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park
{
    internal class ParkSwitchedMessage : IMessage {
        private readonly Instance _old;
		private readonly Instance _new;
        private readonly object _sender;
        private bool _isOwn;

		public ParkSwitchedMessage(Instance old, Instance @new, object sender, bool isOwn)
        {
            _old = old;
			_new = @new;
            _sender = sender;
            _isOwn = isOwn;
        }

        public Instance Old {
            get { return _old; }
        }

	    public Instance New {
		    get { return _new; }
	    }

        public object Sender
        {
            get { return _sender; }
        }

		public bool IsOwn
		{
			get { return _isOwn; }
		}
    }
}
