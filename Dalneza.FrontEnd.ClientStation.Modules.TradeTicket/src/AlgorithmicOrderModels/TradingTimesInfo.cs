/*
 * Stores a start and an end time and can shift both by a market time zone offset.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class TradingTimesInfo
    {
        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public TradingTimesInfo(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// The offset is looked up for StartTime only and added to both ends, so both move by the
        /// same amount. Each call shifts them again.
        /// </summary>
        public void AddMarketTimeZoneOffset(TimeZoneId timeZoneId)
        {
            var offset = TimeZoneHelper.GetTimeZoneOffset(timeZoneId, StartTime);

            StartTime = StartTime.Add(offset);
            EndTime = EndTime.Add(offset);
        }
    }
}
