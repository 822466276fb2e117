/*
 * Immutable bus message describing a park switch: the instance left, the instance entered, the
 * sender, and IsOwn, which is true when returning to the own park. Old is null when returning home
 * with no friend park open; when entering a friend park, Old is the own instance.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Park
{
    class ParkSwitchedMessage : IMessage
	{
        private readonly Instance _old;
        private readonly Instance _new;
        readonly object _sender;
        bool _isOwn;

		public ParkSwitchedMessage(Instance old, Instance @new, object sender, bool isOwn)
		{
            _old = old;
            _new = @new;
            _sender = sender;
            _isOwn = isOwn;
		}

        public Instance Old
        {
            get
            {
                return _old;
            }
        }

        public Instance New
        {
            get
            {
                return _new;
            }
        }

		public object Sender
		{
			get
			{
				return _sender;
			}
		}

        public bool IsOwn
        {
            get
            {
                return _isOwn;
            }
        }
	}
}
