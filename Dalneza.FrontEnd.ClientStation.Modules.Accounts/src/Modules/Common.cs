/*
 * Declares two enumerations: the result states an order processor can report, and the identifiers
 * of algorithmic order strategies.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Values are implicit, starting with OK = 0, so inserting a member shifts the value of every
    /// member after it.
    /// </summary>
    public enum OrderProcessorStatus
    {
        OK,
        Error,
        None,
        Processing,
        ErrorWrongMarketOrder,
        ErrorNotSupported,
        ErrorAlreadyAllocated,
        ErrorDmaOrdersNotSupported,
        SkippedOK,
        Rejected
    };
}

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Values are explicit. 15 to 19 are unassigned, and Nordic_Mid_DK is 20.
    /// </summary>
    public enum AlgorithmicOrderStrategyType : int
    {
        None = 0,
        VWAP_EU = 1,
        VWAP_Asia = 2,
        VWAP_US = 3,
        With_Volume_EU = 4,
        With_Volume_Asia = 5,
        With_Volume_US = 6,

        IS_EU = 7,
        IS_Asia = 8,
        IS_US = 9,

        Smart_Dark_EU_US = 10,

        Smart_Dark_Asia = 11,

        Reload_EU = 12,

        Reload_Asia = 13,

        Work_And_Pounce = 14,

        Nordic_Mid_DK = 20,
    }
} // namespace Dalneza.FrontEnd.ClientStation.Modules.Common
