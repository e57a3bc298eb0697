/*
 * Holds PositionInfo objects indexed by PositionId through IndexedListBase, optionally made
 * read-only at construction.
 */
using System.Collections.Generic;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class PositionInfoList : IndexedListBase<int, PositionInfo>
    {
        public PositionInfoList()
        { }

        public PositionInfoList(IEnumerable<PositionInfo> source, bool readOnly = false)
            : base(source)
        {
            if (readOnly)
            {
                MakeReadOnly();
            }
        }

        /// <summary>
        /// Returns this list when it is already read-only; otherwise it returns a read-only copy
        /// and leaves the original writable.
        /// </summary>
        public PositionInfoList AsReadOnly()
        {
            if (IsReadOnly) return this;

            var result = new PositionInfoList(this);
            result.MakeReadOnly();

            return result;
        }

        protected override int GetKey(PositionInfo positionInfo)
        {
            return positionInfo.PositionId;
        }
    }
}
