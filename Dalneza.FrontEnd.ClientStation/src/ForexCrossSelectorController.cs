/*
 * Lets the user pick a currency pair in two linked lists, a trade currency and then a price
 * currency, and turns that pair into a selected instrument. The constructor loads the tradable
 * instruments and fills a Trade table and a Price table that are linked by a relation. The price
 * binding source follows that relation, so it lists only the price currencies of the current trade
 * row. When the user changes the trade currency, the price list is moved to a preferred currency.
 * A change of price row builds the symbol, looks it up and passes it to SetSelectedInstrument.
 * SetSelectedInstrument in turn positions both lists and uses two flags to stop that positioning
 * from feeding back into itself.
 */
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ForexCrossSelectorController : IForexCrossSelectorController
    {
        /// <summary>
        /// Raised at the end of a successful SetSelectedInstrument, after the state controller has
        /// been told and before instrument updates are released again.
        /// </summary>
        public event EventHandler InstrumentSelectionChanged;

        private delegate void EventRoute();

        /// <summary>
        /// Key of the placeholder rows added to both tables when the selection is cleared, so that
        /// both lists can be positioned on an entry that names no instrument.
        /// </summary>
        private const string NoInstrument = "";
        /// <summary>
        /// Price currencies tried in this order after the trade currency changes;
        /// GetPreferredPriceSelection uses them.
        /// </summary>
        private const string PrimaryPriceValue = "USD";
        private const string SecondaryPriceValue = "JPY";
        private const string PriceTableName = "Price";
        public const string NameColumnName = "Name";
        private const string TradeColumnName = "Trade";
        private const string TradeTableName = "Trade";
        private const string TradePriceRelationName = "PriceRelation";

        private readonly IInstrumentStateController _instrumentStateController;
        private readonly IInstrumentHandler _instrumentHandler;
        private readonly IInstrumentFilter _instrumentFilter;
        private readonly InstrumentTypes _instrumentTypes;
        private readonly ForexOptionStrategyTypes _forexOptionStrategyType;
        /// <summary>
        /// Instruments behind both tables; filled once in the constructor.
        /// </summary>
        private readonly InstrumentDataList _instruments;
        private readonly DataSet _tradeCurrenciesDataSet;
        private readonly IBindingSourceFacade _tradeBindingSource;
        private readonly IBindingSourceFacade _priceBindingSource;
        /// <summary>
        /// Cleared while SetSelectedInstrument positions the lists itself, so that a change of
        /// trade row it causes does not apply the preferred price currency.
        /// </summary>
        private bool _enableSetPreferred;
        /// <summary>
        /// While true, UpdateSelectedInstrument still resolves the instrument but does not select
        /// it; set during programmatic positioning and while the price list is being refilled after
        /// a trade change.
        /// </summary>
        private bool _suspendInstrumentUpdates;

        public ForexCrossSelectorController(
            IInstrumentStateController instrumentStateController, 
            IInstrumentHandler instrumentHandler,
            IInstrumentFilter instrumentFilter,
            InstrumentTypes instrumentTypes,
            ForexOptionStrategyTypes forexOptionStrategyType)
        {
            if (instrumentStateController == null)
                throw new ArgumentNullException("instrumentStateController");
            if (instrumentHandler == null)
                throw new ArgumentNullException("instrumentHandler");
            if (instrumentFilter == null)
                throw new ArgumentNullException("instrumentFilter");

            _instrumentFilter = instrumentFilter;
            _instrumentTypes = instrumentTypes;
            _forexOptionStrategyType = forexOptionStrategyType;
            _instrumentStateController = instrumentStateController;
            _instrumentHandler = instrumentHandler;
            _enableSetPreferred = true;
            
            _tradeCurrenciesDataSet = new DataSet();

            DataTable tradeTable = _tradeCurrenciesDataSet.Tables.Add(TradeTableName);
            DataColumn tradeColumn = tradeTable.Columns.Add(NameColumnName, typeof (string));
            // Lets Rows.Find locate a trade currency and allows each currency only once.
            tradeTable.PrimaryKey = new[] {tradeColumn};

            DataTable priceTable = _tradeCurrenciesDataSet.Tables.Add(PriceTableName);
            DataColumn tradeCurrenciesCurrencyColumn = priceTable.Columns.Add(TradeColumnName, typeof(string));
            DataColumn currencyColumn = priceTable.Columns.Add(NameColumnName, typeof(string));
            // Composite key, so a price currency can appear under several trade currencies but
            // only once under each one.
            priceTable.PrimaryKey = new[] { tradeCurrenciesCurrencyColumn, currencyColumn };

            // Parent Trade.Name to child Price.Trade; the price binding source is bound through
            // this relation by name.
            DataRelation relation = new DataRelation(TradePriceRelationName, tradeColumn, tradeCurrenciesCurrencyColumn);
            _tradeCurrenciesDataSet.Relations.Add(relation);

            // For combined types, Cash is added to the query and the result is then narrowed to
            // instruments that are tradable as one of the requested types.
            if (!Instrument.IsCombinedInstrumentTypes(_instrumentTypes))
            {
                _instruments = _instrumentHandler.GetInstruments(_instrumentTypes, _instrumentFilter,
                InstrumentOptions.AllTradable, _forexOptionStrategyType);
            }
            else
            {
                var instruments = _instrumentHandler.GetInstruments(InstrumentTypes.Cash | _instrumentTypes,
                    _instrumentFilter, InstrumentOptions.AllTradable, _forexOptionStrategyType);
                _instruments = new InstrumentDataList();

                foreach (InstrumentData instrumentData in instruments)
                {
                    // Drops an instrument whose tradable types share no flag with the requested
                    // types.
                    if ((instrumentData.TradableInstrumentTypes & _instrumentTypes) == 0)
                        continue;
                    _instruments.Add(instrumentData);
                }
            }

            // Distinct trade currencies, sorted ordinally, become the parent rows; they must exist
            // before the Price rows that refer to them are added.
            foreach (var tradeCurrency in GetTradeCurrencies())
            {
                _tradeCurrenciesDataSet.Tables[TradeTableName].Rows.Add(tradeCurrency);
            }

            foreach (InstrumentData instrument in _instruments)
            {
                // One child row per instrument, holding its trade currency and its currency.
                _tradeCurrenciesDataSet.Tables[PriceTableName].Rows.Add(instrument.GetTradeCurrency(), instrument.Currency);
            }

            _tradeBindingSource = new BindingSourceFacade(_tradeCurrenciesDataSet, TradeTableName);
            // Built on the trade source's data source plus the relation name, so its list changes
            // whenever the current trade row changes.
            _priceBindingSource = new BindingSourceFacade(_tradeBindingSource.AsDataSource(), TradePriceRelationName);

            // A trade change only arms the preferred-price handlers; the instrument itself is
            // resolved when the price source's current item changes.
            _tradeBindingSource.CurrentItemChanged += (s, e) => Route(CurrentTradeItemChanged);
            _priceBindingSource.CurrentItemChanged += (s, e) => Route(UpdateSelectedInstrument);
        }

        /// <summary>
        /// Gets the selected instrument wich combines the trade currency and price currency parts.
        /// </summary>
        public InstrumentData SelectedInstrument { get; private set; }

        /// <summary>
        /// Sets the selected instrument.
        /// </summary>
        /// <param name="instrument">The instrument to select; an invalid instrument clears the selection.</param>
        /// <returns>True if the selection changed, otherwise false when the instrument is filtered out
        /// or already selected.</returns>
        public bool SetSelectedInstrument(InstrumentData instrument)
        {
            // An invalid instrument is treated as a request to clear the selection.
            if (instrument != null && instrument.IsValid == false)
            {
                instrument = null;
            }
            
            if (instrument != null && _instrumentFilter.Allow(instrument) == false)
            {
                return false;
            }

            // Compares references, so selecting the object that is already selected changes
            // nothing and returns false.
            if (SelectedInstrument == instrument)
            {
                return false;
            }

            // Placeholder rows are added before positioning, so Find can locate the NoInstrument
            // key in both lists when the selection is cleared.
            if (instrument == null)
            {
                var tradeRow = _tradeCurrenciesDataSet.Tables[TradeTableName].Rows.Find(NoInstrument);
                if (tradeRow == null)
                {
                    _tradeCurrenciesDataSet.Tables[TradeTableName].Rows.Add(NoInstrument);
                }

                var priceRow = _tradeCurrenciesDataSet.Tables[PriceTableName].Rows.Find(new string[] {NoInstrument, NoInstrument });
                if (priceRow == null)
                {
                    _tradeCurrenciesDataSet.Tables[PriceTableName].Rows.Add(NoInstrument, NoInstrument);
                }
            }

            SelectedInstrument = instrument;

            _enableSetPreferred = false;

            // The symbol's first three characters give the trade part and the next three the price
            // part, e.g. "EURUSD" gives "EUR" and "USD"; a symbol shorter than six characters
            // makes Substring throw.
            var tradePart = instrument != null ? instrument.Symbol.Substring(0, 3) : NoInstrument;
            var pricePart = instrument != null ? instrument.Symbol.Substring(3, 3) : NoInstrument;
            // Positioning the lists raises CurrentItemChanged; with updates suspended,
            // UpdateSelectedInstrument returns before it calls back into this method.
            _suspendInstrumentUpdates = true;
            SetTradePart(tradePart);
            SetPricePart(pricePart);
            _enableSetPreferred = true;

            _instrumentStateController.SetSelectedInstrument(SelectedInstrument);

            // Once a real instrument is selected and the lists are positioned on it, the
            // placeholder rows are no longer needed and are removed.
            if (instrument != null)
            {
                var priceRow = _tradeCurrenciesDataSet.Tables[PriceTableName].Rows.Find(new string[] { NoInstrument, NoInstrument });
                if (priceRow != null)
                {
                    _tradeCurrenciesDataSet.Tables[PriceTableName].Rows.Remove(priceRow);
                }

                var tradeRow = _tradeCurrenciesDataSet.Tables[TradeTableName].Rows.Find(NoInstrument);
                if (tradeRow != null)
                {
                    _tradeCurrenciesDataSet.Tables[TradeTableName].Rows.Remove(tradeRow);
                }
            }

            InvokeInstrumentSelectionChanged();
            _suspendInstrumentUpdates = false;
            return true;
        }

        /// <summary>
        /// True only for a Forward instrument that cannot be traded as a forward.
        /// </summary>
        private static bool IsNotTradableAsForexForward(InstrumentData selectedInstrument)
        {
            return selectedInstrument.Type == InstrumentTypes.Forward && 
                !selectedInstrument.IsTradableAs(InstrumentTypes.Forward);
        }

        public object GetTradeBindingSource()
        {
            return _tradeBindingSource.AsDataSource();
        }

        public object GetPriceBindingSource()
        {
            return _priceBindingSource.AsDataSource();
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself, then moves the price list to the preferred
        /// currency once more.
        /// </summary>
        protected internal void PriceBindingSourceCurrentChanged(object sender, EventArgs e)
        {
            _priceBindingSource.CurrentChanged -= PriceBindingSourceCurrentChanged;
            _priceBindingSource.Position = GetPreferredPriceSelection();
        }

        /// <summary>
        /// Runs once, after the price list is refilled for a new trade row. It releases instrument
        /// updates, selects the preferred price currency and unsubscribes itself.
        /// </summary>
        protected internal void PriceBindingSourceListChanged(object sender, ListChangedEventArgs e)
        {
            _suspendInstrumentUpdates = false;

            _priceBindingSource.Position = GetPreferredPriceSelection();
            _priceBindingSource.ListChanged -= PriceBindingSourceListChanged;

            // The extra CurrentChanged correction is armed only when the new list offers a choice,
            // i.e. more than one price currency.
            if (_priceBindingSource.Count > 1)
            {
                _priceBindingSource.CurrentChanged += PriceBindingSourceCurrentChanged;
            }
        }

        /// <summary>
        /// Runs only for user-driven trade changes; it suspends instrument updates until
        /// PriceBindingSourceListChanged sees the refilled price list.
        /// </summary>
        protected internal void CurrentTradeItemChanged()
        {
            if (_enableSetPreferred)
            {
                _suspendInstrumentUpdates = true;
                _priceBindingSource.ListChanged += PriceBindingSourceListChanged;
            }
        }

        /// <summary>
        /// Returns the position of USD, or of JPY if USD is absent, or else 0 as the int default of
        /// FirstOrDefault. For a list of EUR, JPY, USD this gives 2; for CHF, GBP it gives 0.
        /// </summary>
        protected internal int GetPreferredPriceSelection()
        {
            return new[] { PrimaryPriceValue, SecondaryPriceValue }
                .Select(prefferedPrice => _priceBindingSource.Find(NameColumnName, prefferedPrice))
                .FirstOrDefault(pricePartPosition => pricePartPosition != -1);
        }

        /// <summary>
        /// Invokes the target at once, on the thread that raised the binding event.
        /// </summary>
        private static void Route(EventRoute target)
        {
            target();
        }

        /// <summary>
        /// Sorts ordinally and keeps the first item of each group, giving distinct currencies in
        /// order, e.g. USD, EUR, USD becomes EUR, USD.
        /// </summary>
        private IEnumerable<string> GetTradeCurrencies()
        {
            return _instruments
                .Select(x => x.GetTradeCurrency())
                .OrderBy(x => x, StringComparer.Ordinal)
                .GroupBy(x => x)
                .Select(g => g.FirstOrDefault());
        }

        /// <summary>
        /// Moves the trade list to the row whose Name equals tradePart; the resulting change of
        /// current row raises CurrentTradeItemChanged.
        /// </summary>
        private void SetTradePart(string tradePart)
        {
            int position = _tradeBindingSource.Find(NameColumnName, tradePart);
            _tradeBindingSource.Position = position;   
        }

        private void SetPricePart(string pricePart)
        {
            int position = _priceBindingSource.Find(NameColumnName, pricePart);
            _priceBindingSource.Position = position;
        }

        protected internal void UpdateSelectedInstrument()
        {
            // Reads the Name of the current row of each list.
            var tradePart = _tradeBindingSource.GetRowValue<string>(NameColumnName);
            var pricePart = _priceBindingSource.GetRowValue<string>(NameColumnName);
            
            // Stops when either part is missing or empty, so no symbol is ever built from just one
            // part.
            if (string.IsNullOrEmpty(tradePart) || string.IsNullOrEmpty(pricePart))
            {
                return;
            }

            // For example, "EUR" and "USD" form "EURUSD".
            var symbol = tradePart + pricePart;

            // Keeps the type of the current selection if there is one; otherwise it uses the
            // preferred type for the configured types.
            var instrumentTypes = InstrumentData.GetPreferredInstrumentType(_instrumentTypes);
            if (SelectedInstrument != null)
            {
                instrumentTypes = SelectedInstrument.Type;
            }

            var instrument = _instrumentHandler.GetInstrument(symbol, instrumentTypes);
            if (instrument == null || instrument.IsValid == false)
            {
                return;
            }

            // A forward pair that cannot be traded as a forward is looked up again as Cash.
            if (IsNotTradableAsForexForward(instrument))
            {
                instrument = _instrumentHandler.GetInstrument(symbol, InstrumentTypes.Cash);
            }

            // The lookup above still runs while suspended, but its result is dropped.
            if (_suspendInstrumentUpdates)
            {
                return;
            }
            SetSelectedInstrument(instrument);
        }

        private void InvokeInstrumentSelectionChanged()
        {
            InstrumentSelectionChanged.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
