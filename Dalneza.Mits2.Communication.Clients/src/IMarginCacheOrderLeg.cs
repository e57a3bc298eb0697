/*
 * One order leg as the multi-leg margin methods of IMarginInfo take it.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public interface IMarginCacheOrderLeg
    {
        Instrument Instrument { get; }

        ContractParameters ContractParameters { get; }

        double Amount { get; }

        OpenCloseType OpenClose { get; }

        BuySellType BuySell { get; }
    }
}
