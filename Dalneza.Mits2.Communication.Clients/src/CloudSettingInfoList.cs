/*
 * Holds cloud settings in a list that can hand out a read-only counterpart of itself.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class CloudSettingInfoList : ListBase<CloudSettingInfo>
    {
        public CloudSettingInfoList()
        {
        }

        public CloudSettingInfoList(IEnumerable<CloudSettingInfo> source)
            : base(source)
        {
        }

        public CloudSettingInfoList AsReadOnly()
        {
            if (IsReadOnly)
            {
                return this;
            }
            // A read-only list is returned unchanged; otherwise a new list built from this one is
            // made read-only, and this list keeps its own state.
            CloudSettingInfoList list = new CloudSettingInfoList(this);
            list.MakeReadOnly();
            return list;
        }
    }
}
