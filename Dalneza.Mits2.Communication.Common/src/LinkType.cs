using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// How this OrderStruct is linked, if at all, with other OrderStructs
    /// </summary>
    [Serializable]
    public enum LinkType : byte
    {
        /// <summary>
        /// The enum is byte-backed, so any new value must fit in 0 to 255.
        /// </summary>
        None                   = 0,
        AgencyExecutionOrder   = 1,
        OriginatingOrder       = 2,
        ResidualOriginatingOrder = 3,
        MultiLegOrder          = 4,
        Auto = None,
        MultiLeg = MultiLegOrder,
        MultilegOrderRequest = MultiLegOrder,
        OCO = 5,
        BO = 6,
        CombinationOrder = MultiLegOrder,
        LinkGuid = MultiLegOrder,
        OrderLink = MultiLegOrder,
        Synthetic = 10,
    }
}
