/*
 * Defines the option item used by the chain, a strike-and-expiry key with value equality, and the
 * column identifiers for the expiry and underlying grids. OptionModelItem reads the strike once at
 * construction and builds its StrikeExpiryKey from that strike and the option's expiry, so both
 * stay fixed afterwards. The key's Equals, hash and operators let it serve as a dictionary key.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    public class OptionModelItem
    {
        private readonly IOptionInfo _optionInfo;
        private readonly OptionChainUnderlyingModelItem _underlying;
        private readonly double _strike;
        private readonly StrikeExpiryKey _strikeExpiryKey;
        private readonly InstrumentData _optionRoot;

        public OptionModelItem(IOptionInfo optionInfo, OptionChainUnderlyingModelItem underlying, InstrumentData root)
        {
            _optionInfo = optionInfo;
            _underlying = underlying;
            _optionRoot = root;
            _strike = optionInfo.Strike;
            _strikeExpiryKey = new StrikeExpiryKey(Strike, optionInfo.Expiry);
        }

        public InstrumentData OptionRoot => _optionRoot;

        public IOptionInfo OptionInfo => _optionInfo;

        public OptionChainUnderlyingModelItem Underlying => _underlying;

        public double Strike => _strike;

        public StrikeExpiryKey StrikeExpiryKey => _strikeExpiryKey;
    }

    public class StrikeExpiryKey
    {
        private readonly double _strike;
        private readonly OptionExpiryDate _expiry;

        public StrikeExpiryKey(double strike, OptionExpiryDate expiry)
        {
            _strike = strike;
            _expiry = expiry;
        }

        public double Strike => _strike;

        public OptionExpiryDate Expiry => _expiry;

        /// <summary>
        /// Two keys are equal only when both strike and expiry match; double.Equals treats NaN as
        /// equal to NaN, unlike ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            StrikeExpiryKey key = obj as StrikeExpiryKey;
            return key != null && key.Strike.Equals(Strike) && key.Expiry.Equals(Expiry);
        }

        public override int GetHashCode()
        {
            // Equal keys always give equal hashes, because the hash is built from the same two
            // fields that Equals compares.
            return Strike.GetHashCode() ^ Expiry.GetHashCode();
        }

        public static bool operator==(StrikeExpiryKey lhs, StrikeExpiryKey rhs)
        {
            // The object casts avoid recursing into this operator. Null equals only null, and a
            // non-null lhs defers to Equals, which returns false for a null rhs.
            if ((object)lhs == null)
            {
                return (object)rhs == null;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator!=(StrikeExpiryKey lhs, StrikeExpiryKey rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or reordering a
    /// member changes the numeric value of every later column.
    /// </summary>
    public enum OptionChainExpiryGridColumn : int
    {
        Key,
        CallBid,
        CallAsk,
        CallLast,
        CallNetChange,
        CallVol,
        CallOpenInt,
        CallLow,
        CallHigh,
        CallOpen,
        CallClose,
        CallLastUpdated,
        CallLastSize,
        CallBidSize,
        CallAskSize,
        CallVolatilityBid,
        CallVolatilityAsk,
        CallVolatilityMid,
        CallDeltaMid,
        CallGammaMid,
        CallVegaMid,
        CallRhoMid,
        CallThetaMid,
        PutBid,
        PutAsk,
        PutLast,
        PutNetChange,
        PutVol,
        PutOpenInt,
        PutLow,
        PutHigh,
        PutOpen,
        PutClose,
        PutLastUpdated,
        PutLastSize,
        PutBidSize,
        PutAskSize,
        PutVolatilityBid,
        PutVolatilityAsk,
        PutVolatilityMid,
        PutDeltaMid,
        PutGammaMid,
        PutVegaMid,
        PutRhoMid,
        PutThetaMid,
        Strike,
        Expiry,
        ExpiryContractSize
    }

    /// <summary>
    /// The underlying accessor parses column names into these members with Enum.Parse, so renaming
    /// a member changes the property name it answers to.
    /// </summary>
    public enum OptionChainUnderlyingGridColumn : int
    {
        Key,
        Symbol,
        Instrument,
        MarketIcon,
        Bid,
        Ask,
        LastTraded,
        Open,
        High,
        Low,
        PercentChanged,
        NetChange,
        Volume,
        OpenInterest,
        ExpiryDate,
        NoticeDate
    }
}
