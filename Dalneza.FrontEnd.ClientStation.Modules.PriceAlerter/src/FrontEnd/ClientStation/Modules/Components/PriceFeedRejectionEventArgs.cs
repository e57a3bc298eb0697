/*
 * Carries a price feed rejection reason to event handlers; the constructor sets it, and the
 * private setter keeps outside code from changing it.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class PriceFeedRejectionEventArgs : EventArgs
    {
        public RejectReason Reason { get; private set; }

        public PriceFeedRejectionEventArgs(RejectReason reason)
        {
            Reason = reason;
        }
    }
}
