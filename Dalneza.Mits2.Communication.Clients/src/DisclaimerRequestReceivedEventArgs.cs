/*
 * Event data for a disclaimer request result: an integer request id, a short error code and a
 * disclaimer list, all assigned once in the constructor and read-only afterwards.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class DisclaimerRequestReceivedEventArgs : EventArgs
    {
        public DisclaimerRequestReceivedEventArgs(int requestId, short errorCode, DisclaimerInfoList disclaimers)
        {
            RequestId = requestId;
            ErrorCode = errorCode;
            Disclaimers = disclaimers;
        }

        public int RequestId { get; }

        public short ErrorCode { get; }

        public DisclaimerInfoList Disclaimers { get; }
    }
}
