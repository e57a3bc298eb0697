/*
 * Base event data for every rejection. It holds only the reason, which is set once and then read
 * through Reason.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class RejectedEventArgs : EventArgs
    {
        private readonly RejectReason _reason;

        public RejectedEventArgs(RejectReason reason)
        {
            _reason = reason;
        }

        public RejectReason Reason
        {
            get { return _reason; }
        }
    }
}
