/*
 * Extends the tab model with the read-only buy or sell side of the primary order.
 */
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IUnderlyingLegsModel : ITabModel
    {
        BuySellType PrimaryOrderBuySell { get; }
    }
}
