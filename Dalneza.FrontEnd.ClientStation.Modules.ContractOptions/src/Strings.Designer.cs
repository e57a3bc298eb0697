using System.Resources;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    internal sealed class Strings : ResourceStrings
    {
        private static Strings s_instance;

        public static string RootExpansionFailure
        {
            get { return GetStringInternal("RootExpansionFailure"); }
        }

        public static string NoTradableOptions
        {
            get { return GetStringInternal("NoTradableOptions"); }
        }

        public static string NoOptions
        {
            get { return GetStringInternal("NoOptions"); }
        }

        public static string NoUnderlyingInstruments
        {
            get { return GetStringInternal("NoUnderlyingInstruments"); }
        }

        public static string ContractOptionsClosePositionSummary
        {
            get { return GetStringInternal("ContractOptionsClosePositionSummary"); }
        }

        public static string ContractOptionsAccountInfo
        {
            get { return GetStringInternal("ContractOptionsAccountInfo"); }
        }

        public static string ContractOptionsSpecificOptionsInfo
        {
            get { return GetStringInternal("ContractOptionsSpecificOptionsInfo"); }
        }

        public static string ContractOptionsCall
        {
            get { return GetStringInternal("ContractOptionsCall"); }
        }

        public static string ContractOptionsPut
        {
            get { return GetStringInternal("ContractOptionsPut"); }
        }

        public static string ContractOptionsSquareNetAccountInfo
        {
            get { return GetStringInternal("ContractOptionsSquareNetAccountInfo"); }
        }

        public static string ContractOptionsSquareNetPositionSummary
        {
            get { return GetStringInternal("ContractOptionsSquareNetPositionSummary"); }
        }

        public static string ExerciseSummary2
        {
            get { return GetStringInternal("ExerciseSummary2"); }
        }

        public static string DeliverySummary3
        {
            get { return GetStringInternal("DeliverySummary3"); }
        }

        public static string SupplySummary3
        {
            get { return GetStringInternal("SupplySummary3"); }
        }

        public static string ColumnSelectorTitle
        {
            get { return GetStringInternal("ColumnSelectorTitle"); }
        }

        public static string ColumnHeadingCall
        {
            get { return GetStringInternal("ColumnHeadingCall"); }
        }

        public static string ColumnHeadingPut
        {
            get { return GetStringInternal("ColumnHeadingPut"); }
        }

        public static string InstrumentNotAllowed
        {
            get { return GetStringInternal("InstrumentNotAllowed"); }
        }

        public static string ContractSizeHeaderSingular1
        {
            get { return GetStringInternal("ContractSizeHeaderSingular1"); }
        }

        public static string ContractSizeHeaderPlural1
        {
            get { return GetStringInternal("ContractSizeHeaderPlural1"); }
        }

        public static string ExpiryHeader1
        {
            get { return GetStringInternal("ExpiryHeader1"); }
        }

        public static string LastTradingDateHeader1
        {
            get { return GetStringInternal("LastTradingDateHeader1"); }
        }

        public static string ExpiryAndLastTradingDateHeader2
        {
            get { return GetStringInternal("ExpiryAndLastTradingDateHeader2"); }
        }

        public static string SummaryTotalCostMarginRequirements2
        {
            get { return GetStringInternal("SummaryTotalCostMarginRequirements2"); }
        }

        private Strings()
            : base(typeof(Strings))
        {
        }

        private static Strings Instance
        {
            get
            {
                lock (s_syncObject)
                {
                    if (s_instance == null)
                    {
                        s_instance = new Strings();
                    }
                    return s_instance;
                }
            }
        }

        private static string GetStringInternal(string name)
        {
            return Instance.GetStringBase(null, name);
        }

        private static readonly object s_syncObject = new object();
    }
}
