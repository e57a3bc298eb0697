/*
 * Event data pairing an allocation key id with the positions received for it. Both values are set
 * once in the constructor and exposed through get-only properties.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// The positions allocated under one allocation key.
    /// </summary>
    public class AllocatedPositionsReceivedEventArgs : EventArgs
    {
        public AllocatedPositionsReceivedEventArgs(int allocationKeyId, PositionInfoList positions)
        {
            AllocationKeyId = allocationKeyId;
            Positions = positions;
        }

        public int AllocationKeyId { get; }

        public PositionInfoList Positions { get; }
    }
}
