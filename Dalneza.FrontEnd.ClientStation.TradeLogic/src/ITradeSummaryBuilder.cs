/*
 * Declares a builder that turns position data, an error code, order identifiers and an allocation
 * key lookup into summary text.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface ITradeSummaryBuilder
    {
        String BuildTradeSummary(IOpenPositionData positionData, int errorCode, bool isPositionIdValid, int orderId, IList<int> relatedOrders, GetAllocationKeyDelegate getKeyDelegate);
    }
}
