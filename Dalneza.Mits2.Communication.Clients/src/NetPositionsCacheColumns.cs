/*
 * Column names for net position rows, held as internal constants, so they are visible only inside
 * this assembly.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>Datarow columns for NetPositionCache</summary>
    // ReSharper disable once CheckNamespace
    internal static class NetPositionsCacheColumns
    {
        /// <summary>
        /// Id casing in the values is not uniform: NetPositionId holds "NetPositionID" with a
        /// capital D, while ContractId holds "ContractId", so copy the exact string when adding or
        /// matching a column.
        /// </summary>
        public const string NetPositionId = "NetPositionID";
        public const string InstrumentType = "InstrumentType";
        public const string Instrument = "Instrument";
        public const string ValueDate = "ValueDate";
        public const string ExpiryDate = "ExpiryDate";
        public const string PutCall = "PutCall";
        public const string StrikePrice = "StrikePrice";
        public const string Amount = "Amount";
        public const string OpenPriceAvg = "OpenPriceAvg";
        public const string CloseCostCommission = "CloseCostCommission";
        public const string CloseCostExchangeFee = "CloseCostExchangeFee";
        public const string CloseCostStampDuty = "CloseCostStampDuty";
        public const string CloseCostPerformanceFee = "CloseCostPerformanceFee";
        public const string LowerBarrier = "LowerBarrier";
        public const string UpperBarrier = "UpperBarrier";
        public const string ExpiryCut = "ExpiryCut";
        public const string BarrierEventHasOccurred = "BarrierEventHasOccurred";
        public const string OpenDirtyComponentAvg = "OpenDirtyComponentAvg";
        public const string ContractId = "ContractId";
        public const string InfoFlags = "InfoFlags";
        public const string PositionLockReason = "PositionLockReason";
    }
}
