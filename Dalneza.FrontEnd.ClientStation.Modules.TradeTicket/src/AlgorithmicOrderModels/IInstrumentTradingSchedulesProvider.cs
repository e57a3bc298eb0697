/*
 * Supplies an instrument's trading start and end times for a given UTC moment, in the
 * TradingTimesInfo form that ValidateTimeFields takes.
 */
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public interface IInstrumentTradingSchedulesProvider
    {
        TradingTimesInfo GetStartEndTimes(InstrumentData instrument, DateTime utcNow);
    }
}
