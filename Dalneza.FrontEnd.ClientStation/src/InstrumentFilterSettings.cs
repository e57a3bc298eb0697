using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Filter settings that decide which instruments an instrument tree or search list shows: the
    /// asset classes switched on, the instrument types and strategies asked for, the display mode
    /// and the text typed by the user.
    /// </summary>
    public class InstrumentFilterSettings : IInstrumentFilterSettings
    {
        /// <summary>
        /// The kind of list the settings are used for.
        /// </summary>
        public enum DisplayTypes
        {
            None,
            InstrumentSelectionTree
        }

        private InstrumentTypes _instrumentTypes;

        public InstrumentFilterSettings()
        {
            ShowForex = true;
            ShowForexOptions = true;
            ShowCfds = true;
            ShowStocks = true;
            ShowStockOptions = true;
            ShowIndices = true;
            ShowFutures = true;
            ShowMutualFunds = true;
            ShowBonds = true;
            ShowContractOptions = true;
            ShowGeneralInstrumentGroups = true;
            Filter = new InstrumentTypeFilter(0);
        }

        public bool ShowForex { get; set; }
        public bool ShowForexOptions { get; set; }
        public bool ShowCfds { get; set; }
        public bool ShowStocks { get; set; }
        public bool ShowStockOptions { get; set; }
        public bool ShowIndices { get; set; }
        public bool ShowFutures { get; set; }
        public bool ShowMutualFunds { get; set; }
        public bool ShowBonds { get; set; }
        public bool ShowContractOptions { get; set; }

        public bool ShowInstrumentGroups { get; set; }
        public bool ShowGeneralInstrumentGroups { get; set; }
        public bool ShowPositionsInstrumentGroups { get; set; }

        /// <summary>
        /// When set, the text filter also searches the instrument descriptions.
        /// </summary>
        public bool DescriptionFilter { get; set; }

        /// <summary>
        /// When set, an instrument also matches the text filter through the exchange or sector it is
        /// listed under.
        /// </summary>
        public bool ExchangeSectorFilter { get; set; }

        public DisplayTypes DisplayType { get; set; }

        public InstrumentDisplayMode DisplayMode { get; set; }

        public ForexOptionStrategyTypes StrategyFilter { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrumentFilter Filter { get; set; }

        /// <summary>
        /// Shows only instruments of <paramref name="instrumentTypes"/>; 0 shows all types.
        /// </summary>
        public void SetFilter(InstrumentTypes instrumentTypes)
        {
            _instrumentTypes = instrumentTypes;
            Filter = new InstrumentTypeFilter(instrumentTypes);
        }

        public void SetStrategyFilter(ForexOptionStrategyTypes strategyFilter)
        {
            StrategyFilter = strategyFilter;
        }

        public bool AllowByCategory(InstrumentData id, bool useStockFilterOnIndices)
        {
            return AllowCategory(id.InstrumentCategory, useStockFilterOnIndices);
        }

        /// <summary>
        /// Whether the asset class of <paramref name="category"/> is switched on; with
        /// <paramref name="useStockFilterOnIndices"/> indices follow the stock switch.
        /// </summary>
        public bool AllowCategory(InstrumentCategory category, bool useStockFilterOnIndices)
        {
            switch (category)
            {
                case InstrumentCategory.Forex:
                    return ShowForex;
                case InstrumentCategory.ForexVanillaOptions:
                case InstrumentCategory.ForexExoticOptions:
                    return ShowForexOptions;
                case InstrumentCategory.CFD:
                    return ShowCfds;
                case InstrumentCategory.Stock:
                    return ShowStocks;
                case InstrumentCategory.StockOption:
                    return ShowStockOptions;
                case InstrumentCategory.Index:
                    return useStockFilterOnIndices ? ShowStocks : ShowIndices;
                case InstrumentCategory.Future:
                case InstrumentCategory.FuturesStrategy:
                    return ShowFutures;
                case InstrumentCategory.ContractOptions:
                    return ShowContractOptions;
                case InstrumentCategory.MutualFund:
                    return ShowMutualFunds;
                case InstrumentCategory.Bond:
                    return ShowBonds;
                default:
                    return true;
            }
        }

        public bool AllowByInstrumentType(InstrumentTypes instrumentType)
        {
            return _instrumentTypes == 0 || (instrumentType & _instrumentTypes) != 0;
        }

        public bool AllowByTextFilter(InstrumentData id, string txtFilter, ViewStates viewState, string rootText)
        {
            return AllowByTextFilter(id, txtFilter, viewState, null, false, rootText);
        }

        /// <summary>
        /// Whether the instrument matches the text the user typed: through its symbol, keywords, ISIN
        /// code or (with <see cref="DescriptionFilter"/>) description, through the folder it is
        /// listed in (<paramref name="rootText"/>), or (with <see cref="ExchangeSectorFilter"/>)
        /// through its exchange or sector (<paramref name="parentText"/>, exactly when
        /// <paramref name="parentExactMatch"/> is set). An empty text matches everything.
        /// </summary>
        public bool AllowByTextFilter(InstrumentData id, string txtFilter, ViewStates viewState, string parentText,
            bool parentExactMatch, string rootText)
        {
            if (string.IsNullOrEmpty(txtFilter))
                return true;

            if (Contains(rootText, txtFilter))
                return true;

            if (ExchangeSectorFilter && !string.IsNullOrEmpty(parentText)
                && (parentExactMatch ? string.Equals(parentText, txtFilter, StringComparison.OrdinalIgnoreCase) : Contains(parentText, txtFilter)))
                return true;

            return Contains(id.Symbol, txtFilter)
                   || id.IsInKeywords(txtFilter)
                   || (DescriptionFilter && Contains(id.Description, txtFilter))
                   || InstrumentHelper.IsIsinCodeMatch(id, txtFilter);
        }

        private static bool Contains(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Lets through the instruments of the given types; all instruments for 0.
        /// </summary>
        private sealed class InstrumentTypeFilter : IInstrumentFilter
        {
            private readonly InstrumentTypes _types;

            public InstrumentTypeFilter(InstrumentTypes types)
            {
                _types = types;
            }

            public bool Allow(Instrument instrument)
            {
                return _types == 0 || (instrument.Type & _types) != 0;
            }
        }
    }
}
