/*
 * A list of net positions that can be made read-only, either when it is built or later through
 * AsReadOnly.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class NetPositionInfoList : ListBase<NetPositionInfo>
    {
        public NetPositionInfoList()
        {
        }

        public NetPositionInfoList(IEnumerable<NetPositionInfo> source, bool readOnly = false)
            : base(source)
        {
            if (readOnly)
            {
                MakeReadOnly();
            }
        }

        /// <summary>
        /// Returns this same instance if it is already read-only. Otherwise it returns a read-only
        /// copy and leaves this list writable.
        /// </summary>
        public NetPositionInfoList AsReadOnly()
        {
            if (IsReadOnly)
            {
                return this;
            }

            var data = new NetPositionInfoList(this);
            data.MakeReadOnly();
            return data;
        }
    }
}
