namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Identifies distinct instrument trading types
    /// See EDS ClientData/ContractList/ContractTypeCode
    /// 
    /// Not all are currently used and may need to be remodelled to terminal instrument / product types.
    /// * This  model from metastock  appears to be obsolete.
    /// Actual use could differ.
    //    "FUNDS":    "Mutual Funds / ETF's & CFD on Funds",
    //    "INDICES":  "Indices, Cash CFD's & CFD on Indices",
    //    "OPTION":   "Contract Options",
    //    "BOND":     "Bonds & CFD on Bonds",
    //    "EQUITY":   "Shares, DRR & CFD on Equities",
    //    "FOREX":    "Forex & FX CFD",
    //    "FUTURE":   "Futures & CFD on Futures",
    //    "CFD":      "??? CFD on Currency ???",
    /// </summary>
    public static class ContractTypes
    {
        /// <summary>ContractType const for instrument type 2 CFD ()</summary>
        public const string Cfds = "SF";    // 2
        /// <summary>ContractType const for instrument type 4 </summary>
        public const string Shares = "SH";  // 4

        /// <summary>ContractType const for instrument type 3 (OTC forex trades, as opposed to exchange traded) </summary>
        public const string Forex = "VT";   // 3

        /// <summary>ContractType const for instrument type 7 Forex option </summary>
        public const string ForexOptions = "VO";  // 7

        /// <summary>ContractType const for instrument type 5 Mutual Funds</summary>
        public const string MutualFunds = "MF";   // 5

        /// <summary>ContractType const for instrument type 1, Exchange or central counter-party traded futures/options</summary>
        public const string Futures = "CF";       // 1

        /// <summary>
        /// Indicates that the contract type is bonds.
        /// </summary>
        public const string Bonds = "BO";         // 18

        /// <summary>
        /// The trailing numbers are the instrument type codes named in the summaries. This one, 24,
        /// has no summary.
        /// </summary>
        public const string CfdOnFutures = "FF";  // 24

        /// <summary>
        /// These exotic forex option codes carry no instrument type number.
        /// </summary>
        public const string ForexKnockInOptions = "KI";
        public const string ForexKnockOutOptions = "KO";
        public const string ForexBinaryOptions = "BI";
        public const string ForexOneTouchOptions = "OT";
        public const string ForexNoTouchOptions = "NT";
        /// <summary>
        /// These are two-letter contract type codes. Each must be unique, because the codes are
        /// compared as strings.
        /// </summary>
        public const string ContractOptions = "CO"; // exchange traded exotic options, for example share price one touch.
        /// <summary>
        /// Cash is not a complete product on its own; the currency is needed as well.
        /// </summary>
        public const string Cash = "CM";            // not strictly a product, as you need to know the currency also
    }
}
