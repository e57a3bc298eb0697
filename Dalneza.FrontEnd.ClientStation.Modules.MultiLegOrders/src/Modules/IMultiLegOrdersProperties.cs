/*
 * Declares the restorable settings of a multi-leg orders module: link and leg order ids, account,
 * allocation key, instrument, and the order's amount, duration, price and type.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public interface IMultiLegOrdersProperties : IModuleProperties<IMultiLegOrdersProperties>, IModuleProperties
    {
        #region implements IMultiLegOrdersProperties

        int LinkId { get; set; }
        IList<int> LegOrderIds { get; set; }
        string AccountId { get; set; }
        /// <summary>
        /// The allocation key is kept only as an integer id, whereas the model exposes a full
        /// AllocationKeyInfo.
        /// </summary>
        int AllocationKeyId { get; set; }
        InstrumentData Instrument { get; set; }
        double OrderAmount { get; set; }
        DurationType OrderDuration { get; set; }
        double OrderPrice { get; set; }

        OrderType OrderType { get; set; }

        #endregion
    }
}
