/*
 * Supplies the chart's currency list and its FX conversion instruments from the shell's instrument
 * store. AvailableCurrencies reads a lazily built cache of distinct currencies and puts the
 * no-conversion entry first. That cache comes from instruments whose type flags have any bit
 * outside the mask 0x3E007, sorted ignoring case. GetFxConversionsAsync searches the instruments
 * for the source currency and falls back to default FX names. It raises the completed event before
 * it returns.
 */
using DravaRia.Common;
using DravaRia.Control;
using DravaRia.Control.Providers;
using Dalneza.Mits2.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Instruments;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
    public class CSCurrencyProvider : ICurrencyProvider
    {
        /// <summary>
        /// The empty default handler lets the event be raised without a null check when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler<GetFxConversionsCompletedEventArgs> GetFxConversionsCompleted = (a, c) => { };

        public CSCurrencyProvider(IShell shell)
        {
            _shell = shell;
        }

        public IEnumerable<Currency> AvailableCurrencies
        {
            get
            {
                var c = Currencies.Select(s => new Currency(s)).ToList();
                // A new list is built on each read, so inserting at index 0 leaves the cached
                // currency list unchanged.
                c.Insert(0, Currency.NoConversion);
                return c;
            }
        }
        public void GetFxConversionsAsync(string source)
        {
            Dalneza.Mits2.Communication.Clients.InstrumentDataList search;
            _shell.Instruments.BuildSearch(source, InstrumentTypes.OneMonth, true, InstrumentDisplayMode.None, new InstrumentFilterPassAll(), ForexOptionStrategyTypes.Undefined, out search);

            var res = search.Select(id => ChartControlHelper.GetChartInstrument(id, _shell)).ToList();

            if (!res.Any())
            {
                // When the search finds nothing, default FX names are matched by substring, so a
                // source of "EUR" keeps every default name containing "EUR".
                res = CurrencyProvider.DefaultAvailableFx.Where(s => s.Contains(source)).Select(instr => new Instrument(instr, InstrumentType.Forex)).ToList();
            }
            GetFxConversionsCompleted(this, new GetFxConversionsCompletedEventArgs(res, source));
        }

        List<string> _currencies;
        IShell _shell;
        List<string> Currencies
        {
            get
            {
                // The cache is filled on the first read only, so instruments added later never
                // show up.
                if (_currencies == null)
                {
                    var l = new HashSet<string>();
                    foreach (var i in _shell.Instruments.InstrumentList.FindAll(i => ((int)i.InstrumentTypes & ~0x3E007) != 0))
                    {
                        if (!string.IsNullOrEmpty(i.Currency))
                        {
                            l.Add(i.Currency);
                        }
                    }
                    // The HashSet compares case-sensitively, so "usd" and "USD" both survive and
                    // only the ordering ignores case.
                    _currencies = l.OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase).ToList();
                }
                return _currencies;
            }
        }
    }
}
