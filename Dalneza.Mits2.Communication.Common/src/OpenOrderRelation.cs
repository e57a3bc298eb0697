using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// How an open order relates to other orders; one byte in TradeData and the OpenOrderRelation
    /// column of the order lists.
    /// </summary>
    [Serializable]
    public enum OpenOrderRelation : byte
    {
        None = 0,
        Single = None,
        Normal = None,
        New = None,
        Undefined = None,
        /// <summary>One cancels other: related order A.</summary>
        Oco = 1,
        OCO = Oco,
        OneCancelOther = Oco,
        Alternate = Oco,
        /// <summary>If done order: placed when related order A is done.</summary>
        IfDone = 2,
        /// <summary>If done with A, one cancels other with B.</summary>
        IfDoneOco = 3,
        IfDoneOCO = IfDoneOco,
        /// <summary>Primary order of if done orders A and B.</summary>
        Primary = 4,
        Parent = Primary,
        ParentOrder = Primary,
        NormalFirstOrder = Primary,
        /// <summary>Not working until its primary is done (triggered).</summary>
        IfDoneSlave = 5,
        Done = IfDoneSlave,
        IfTriggered = IfDoneSlave,
        OnTrigger = IfDoneSlave,
        OpenIfTriggered = IfDoneSlave,
        Trigger = IfDoneSlave,
        /// <summary>Not working until activated by its related order; one of an if done pair.</summary>
        IfDoneLimit = 6,
        Related = IfDoneLimit,
        IfActivated = IfDoneLimit,
        EntryOrder = 7,
        OrderLockedAsEntryOrder = 8,
        CombinationOrderMaster = 9,
        CombinationChildMaster = CombinationOrderMaster,
        CombinationOrderSlave = 10,
        CombinationChild = CombinationOrderSlave,
        Linked = 11,
        LinkLegMO = 12,
        OneSendsOther = 13,
        OUO = 14,
        Strategy = 15,
        StrategyCreated = Strategy,
        StrategyClosed = 16,
        Position = 17,
        FifoCloseOrder = 18,
        MultiLeg = 19,
        SimpleLimitOrder = 20,
        LimitOrder = SimpleLimitOrder,
        SimpleStopOrder = 21,
        Stop = SimpleStopOrder,
        Peg = 22,
        OpenIfOpen = 23,
    }
}
