/*
 * Exercises the ClientStation front end through its public helpers: number, price and date texts,
 * module parameters carried by URL queries and XML, validation results, string resources, dialogs,
 * a server trade confirmation, futures sorting, the settings store and the trading warning. Most
 * tests call static helpers with a fixed culture and compare the exact text. The trade, sorting
 * and settings tests use TradeModuleHost, which runs a connection or answers interface calls
 * through proxies. The sorting test swaps the static ClientStation.Shell and restores it
 * afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using Xunit;
using Formatting = Dalneza.FrontEnd.ClientStation.Formatting;

namespace Dalneza.Tests
{
    /// <summary>The ClientStation framework (DalnezaClientStation): price and amount texts, module parameters, validation results, string resources.</summary>
    [Collection("WinForms")]
    public class ClientStationTests
    {
        /// <summary>
        /// A fixed en-US culture makes the group separator a comma and the decimal point a dot, so
        /// the exact strings below hold on any machine.
        /// </summary>
        private static readonly CultureInfo En = CultureInfo.GetCultureInfo("en-US");

        [Fact]
        public void AmountsAreGroupedAndShortenedFromOneHundredThousand()
        {
            // 99999 stays below the threshold and is only grouped. 250999.7 becomes "250 k", not
            // "251 k", so shortening drops the remainder instead of rounding. Negative amounts are
            // not shortened.
            Assert.Equal("99,999", Formatting.FormatAmount(99999d, true, En));
            Assert.Equal("250 k", Formatting.FormatAmount(250999.7, true, En));
            Assert.Equal("250 k", Formatting.FormatAmount(250999L, true, En));
            Assert.Equal("-250,000", Formatting.FormatAmount(-250000d, true, En));
            // The amount is padded to two decimals, giving "1.50".
            Assert.Equal("1.50", Formatting.FormatAmount(1.5, 2, 4, En));
            Assert.Equal("1,234.40 USD", Formatting.FormatCurrency(1234.4, "USD", false, En, PriceValidity.Valid));
            // Leaving out the currency code omits the suffix, and the true flag drops the
            // decimals. A Pending validity replaces any value with "...".
            Assert.Equal("1,234", Formatting.FormatCurrency(1234.4, null, true, En, PriceValidity.Valid));
            Assert.Equal("...", Formatting.FormatCurrency(1234.4, "USD", false, En, PriceValidity.Pending));
        }

        [Fact]
        public void PricesShowTheirDecimalsDeciPipsAndPlaceholders()
        {
            // With five decimals, 1.234567 rounds to 1.23457.
            Assert.Equal("1.23457", Formatting.FormatPrice(1.234567, 5, 5, PriceFormatFlags.None, null, En, PriceValidity.Valid));

            // The deci-pip digit is the one beyond the instrument decimals; the two before it are the pips.
            var parts = new PriceParts();
            // With four instrument decimals, 1.23456 is shown with a fifth digit. PriceParts then
            // holds "1.23" as the first part, "45" as the pips and "6" as the deci-pip.
            Assert.Equal("1.23456", Formatting.FormatPrice(1.23456, 4, 4, PriceFormatFlags.DeciPipsDigit, parts, En, PriceValidity.Valid));
            Assert.Equal("1.23", parts.First);
            Assert.Equal("45", parts.Pips);
            Assert.Equal("6", parts.DeciPips);

            // In the fraction style, the trailing 5 of 1.23455 is shown as ½.
            Assert.Equal("1.2345½", Formatting.FormatPrice(1.23455, 4, 4, PriceFormatFlags.DeciPipsFraction, null, En, PriceValidity.Valid));
            // A percentage is scaled by 100 first: 0.12345 gives 12.345, which is rounded to two
            // decimals. Only the start is checked, so a following sign is allowed.
            Assert.StartsWith("12.35", Formatting.FormatPrice(0.12345, 2, 2, PriceFormatFlags.Percentage, null, En, PriceValidity.Valid));
            // NaN is shown as "-", while a Pending validity is shown as "...".
            Assert.Equal("-", Formatting.FormatPrice(double.NaN, 4, 4, PriceFormatFlags.None, null, En, PriceValidity.Valid));
            Assert.Equal("...", Formatting.FormatPrice(1.2, 4, 4, PriceFormatFlags.None, null, En, PriceValidity.Pending));
        }

        [Fact]
        public void TheShellsLastLoginTimeTooltipShowsTheServerTimeOrTheLocalTime()
        {
            // The Shell's status bar asks for all fields, in GMT unless dates are shown in the local zone.
            var login = new System.DateTime(2026, 12, 14, 9, 44, 12, System.DateTimeKind.Utc);
            // The login time is in UTC, so the regular tooltip keeps 9:44:12 and ends with "GMT".
            string gmt = UIHelper.FormatDateTimeToolTip(En, login, DateTimeFormatType.AllFieldsWithoutThousandths, DateTimeToolTipType.Regular);
            Assert.Contains("9:44:12", gmt);
            Assert.EndsWith("GMT", gmt);
            // The tooltip with the time zone description names the local time, using the LocalTime
            // resource string.
            Assert.Contains(ClientStation.Strings.LocalTime, UIHelper.FormatDateTimeToolTip(En, login, DateTimeFormatType.AllFieldsWithoutThousandths, DateTimeToolTipType.WithTimeZoneDescr));
        }

        [Fact]
        public void ModuleParametersTravelThroughUrlsAndXmlWithinTheCompatibleFilter()
        {
            var parameters = new ModuleParameters();
            // The text before "?" becomes UrlPath. Known keys fill typed properties, so "Price"
            // goes to OrderPrice. An unknown key such as Layout is kept in ExtendedParameters.
            ModuleParameterHelper.PopulateFromUrlOrQuery("trade.htm?Amount=25000&BuySell=Buy&Price=1.2345&Layout=wide", parameters, null);
            Assert.Equal(25000, parameters.Amount);
            Assert.Equal(BuySellType.Buy, parameters.BuySell);
            Assert.Equal("trade.htm", parameters.UrlPath);
            Assert.Equal("wide", parameters.ExtendedParameters["Layout"]);

            // Building a query from the parameters and parsing it again must give parameters that
            // compare equal, extended ones included.
            string url = ModuleParameterHelper.GetUrlPathOrQuery(parameters);
            var again = new ModuleParameters();
            ModuleParameterHelper.PopulateFromUrlOrQuery(url, again, null);
            Assert.True(ModuleParameterHelper.AreSerializableEqual(parameters, again));

            var text = new StringWriter();
            // The XML round trip is checked the same way, after first checking that OrderPrice
            // survives as a double.
            using (var writer = XmlWriter.Create(text))
                ModuleParameterHelper.WriteToXml(writer, parameters);
            var read = new ModuleParameters();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
                ModuleParameterHelper.ReadFromXml(reader, read);
            Assert.Equal(1.2345, read.OrderPrice);
            Assert.True(ModuleParameterHelper.AreSerializableEqual(parameters, read));

            // A module that takes no amount sees none, and none is written for it.
            parameters.CompatibleParametersFilter = CompatibleParameters.All & ~CompatibleParameters.Amount;
            Assert.False(parameters.IsAmountValid);
            Assert.True(parameters.IsOrderPriceValid);
            Assert.DoesNotContain("Amount=", ModuleParameterHelper.GetUrlPathOrQuery(parameters));
        }

        [Fact]
        public void ValidationResultTakesTheMostSevereStatusAndLocks()
        {
            var result = new ValidationResult();
            Assert.Equal(ValidationStatus.None, result.Status);
            // Status is the most severe entry so far. The later Information entry does not lower
            // Warning, and the Error entry raises it.
            result.AddEntry(ValidationStatus.Warning, "Amount", "Small");
            result.AddEntry(ValidationStatus.Information, "Price", "Far from market");
            Assert.Equal(ValidationStatus.Warning, result.Status);
            result.AddEntry(ValidationStatus.Error, "Price", "No price");
            Assert.Equal(ValidationStatus.Error, result.Status);

            // After MakeReadOnly, any further AddEntry throws InvalidOperationException.
            result.MakeReadOnly();
            Assert.Throws<System.InvalidOperationException>(() => result.AddEntry(ValidationStatus.Error, "x", "y"));
        }

        [Fact]
        public void StringResourcesAreFoundByTheirKey()
        {
            // The resources are looked up by key. The server error text is a format string with a
            // {0} slot.
            Assert.Equal("Process 64 bit", ClientStation.Strings.Process64Bit);
            Assert.Contains("{0}", ClientStation.Strings.ErrorServerErrorCode1);
        }

        /// <summary>A market buy's trade confirmation from the server splits into its heading, fill time and body.</summary>
        [Fact]
        public void ATradesConfirmationSplitsIntoHeadingTimeAndBody()
        {
            using (var host = new TradeModuleHost())
            {
                var received = new List<NotificationMessage>();
                // The notification handler is attached before the order is placed, so the
                // confirmation cannot arrive unseen.
                host.Connection.NotificationMessageReceived += (sender, e) => received.Add(e.Message);
                var trade = host.Connection.GetService<IForexTrade>();
                bool priced = false;
                OrderPlacedEventArgs placed = null;
                trade.SpotPriceUpdate += (sender, e) => priced = true;
                trade.OrderPlaced += (sender, e) => placed = e;
                trade.SetInstrument("1001/USD", new Instrument("EURUSD", InstrumentTypes.ForexSpot, false), null, 100000, 0);
                // The test waits for a first spot price before placing the market order.
                TradeModuleHost.WaitFor(() => priced, "a price");
                Assert.True(trade.RequestPlaceOrder(new OrderParameters(BuySellType.Buy, OpenCloseType.ToOpen, OrderType.Market, new OrderDuration(DurationType.GoodTillCancel), 10000, 0, 0, 0, 0, 0), null, false, false));
                // Other notifications may arrive, so the test waits until one carries the order id
                // reported by OrderPlaced.
                TradeModuleHost.WaitFor(() => placed != null && received.Any(m => m.OrderId == placed.OrderId), "the trade confirmation");
                trade.Dispose();

                // The confirmation is split from that message alone: the heading names the side,
                // the amount and the instrument, and the body starts with the position.
                var confirmation = new TradeConfirmation(ClientStation.Log, received.First(m => m.OrderId == placed.OrderId));
                Assert.Contains("Bought 10000 EURUSD@", confirmation.Heading);
                Assert.NotEmpty(confirmation.TimeText);
                Assert.StartsWith("Position #", confirmation.BodyText);
            }
        }

        [Fact]
        public void DialogsBuildFromTheirResources()
        {
            var forms = new System.Windows.Forms.Form[]
            {
                new AboutBox(), new ShellDialogBase(), new TradingDisabledWarning("Trading is disabled"),
                new Dalneza.FrontEnd.ClientStation.Dialogs.OrderApprovalForm(), new Dalneza.FrontEnd.ClientStation.Dialogs.EditCustomEnvironmentsForm(),
            };
            foreach (var form in forms)
            {
                // Each dialog must build from its resources with a nonzero width and at least one
                // control. The type name is the failure message.
                Assert.True(form.ClientSize.Width > 0 && form.Controls.Count > 0, form.GetType().Name);
                form.Dispose();
            }
        }

        /// <summary>
        /// A continuous future, its contracts and an instrument whose name falls between theirs sort the same from any start, the
        /// series together at its continuous future's place: the contracts went by expiry among themselves and by name beside the other.
        /// </summary>
        [Fact]
        public void AFuturesSeriesSortsTogetherFromAnyStartingOrder()
        {
            // Builds a futures tree element whose UIC, continuous UIC and symbol are given
            // directly. Its expiry is the given number of months after January 2025.
            System.Func<int, int, string, int, Dalneza.FrontEnd.ClientStation.Controls.DynamicStoreTreeElement> element = (uic, continuousUic, symbol, expiryMonth) => new Dalneza.FrontEnd.ClientStation.Controls.DynamicStoreInstrumentTreeElement(
                new InstrumentData(symbol, InstrumentTypes.ContractFutures, new Dalneza.Mits2.Communication.Clients.Internal.InstrumentBaseData { Uic = uic, Symbol = symbol, ContinuousUic = continuousUic, InstrumentTypes = InstrumentTypes.ContractFutures,
                    ExpiryDate = new System.DateTime(2025, 1, 1).AddMonths(expiryMonth) }, InstrumentTypes.ContractFutures, InstrumentTypes.ContractFutures, true, null, null, null, null, null));
            // CL is its own continuous future (UIC 10). CLZ5 and CLH6 point to it and expire in
            // months 11 and 14. CLK has continuous UIC -1, so it is outside the series.
            var elements = new[] { element(10, 10, "CL", 0), element(11, 10, "CLZ5", 11), element(12, 10, "CLH6", 14), element(20, -1, "CLK", 0) };
            IShell shell = ClientStation.Shell;
            // The comparer reaches the continuous future through Shell.Instruments.GetInstrument.
            // This proxy answers only for UIC 10, returning CL's instrument, and returns null for
            // every other call.
            var instruments = new TradeModuleHost.Answering(typeof(IInstrumentHandler), call => call.MethodName == "GetInstrument" && (int)call.Args[0] == 10 ? ((Dalneza.FrontEnd.ClientStation.Controls.DynamicStoreInstrumentTreeElement)elements[0]).Instrument : null).GetTransparentProxy();
            ClientStation.Shell = (IShell)new TradeModuleHost.Answering(typeof(IShell), call => call.MethodName == "get_Instruments" ? instruments : null).GetTransparentProxy();
            try
            {
                // Four starting orders check that the result does not depend on the order the
                // comparer sees the elements in.
                foreach (int[] start in new[] { new[] { 0, 1, 2, 3 }, new[] { 3, 2, 1, 0 }, new[] { 1, 3, 0, 2 }, new[] { 2, 0, 3, 1 } })
                {
                    var sorted = start.Select(i => elements[i]).ToList();
                    sorted.Sort(new GeneralInstrumentGroupComparer());
                    // CLH6 follows CLZ5 even though "CLH6" comes first by name, because contracts
                    // go by expiry. CLK follows the whole series because the series sorts at CL's
                    // place.
                    Assert.Equal(new[] { "CL", "CLZ5", "CLH6", "CLK" }, sorted.Select(e => ((Dalneza.FrontEnd.ClientStation.Controls.DynamicStoreInstrumentTreeElement)e).Instrument.Symbol));
                }
            }
            finally
            {
                // The static Shell is restored even when an assertion fails, so later tests see
                // the real one.
                ClientStation.Shell = shell;
            }
        }

        /// <summary>
        /// A consumer that always reports changes, writes only its own Own element and ignores what
        /// it reads.
        /// </summary>
        private sealed class ChangedSettings : Dalneza.FrontEnd.ClientStation.SettingsStore.ISettingsStoreConsumer
        {
            public bool HasChanges { get { return true; } }
            public void ReadXml(XmlReader reader) { }
            public void WriteXml(XmlWriter writer) { writer.WriteElementString("Own", "new"); }
        }

        /// <summary>A node with child nodes whose consumer has changes keeps its children's stored settings: its whole stored element was skipped.</summary>
        [Fact]
        public void ChangesOfANodeWithChildNodesKeepTheirSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Settings.xml");
            // The stored CommonSettings element holds the consumer's old Own value and also a
            // ClientAmounts child node.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings><CommonSettings><Own>old</Own><ClientAmounts><Amount>5</Amount></ClientAmounts></CommonSettings></Settings>");
            // The settings proxy supplies the temporary folder as the application data folder. The
            // shell proxy supplies that settings object.
            var settings = new TradeModuleHost.Answering(typeof(ISettings), call => call.MethodName == "GetApplicationDataFolder" ? folder : null).GetTransparentProxy();
            var store = new Dalneza.FrontEnd.ClientStation.SettingsStore.SettingsStoreService();
            store.Initialize((IShell)new TradeModuleHost.Answering(typeof(IShell), call => call.MethodName == "get_Settings" ? settings : null).GetTransparentProxy());
            // The consumer is registered on the parent of the ClientAmounts node, which is the
            // node that has child nodes.
            store.Register(Dalneza.FrontEnd.ClientStation.SettingsStore.SettingsNode.ClientAmounts.Parent, new ChangedSettings());
            store.WriteAll();

            var written = System.Xml.Linq.XDocument.Load(file).Root.Element("CommonSettings");
            // The folder is deleted as soon as the XML is loaded, before the assertions.
            Directory.Delete(folder, true);
            Assert.Equal("new", (string)written.Element("Own"));
            // The consumer's new Own value is written, and the Amount stored under ClientAmounts
            // is still 5 after the rewrite.
            Assert.Equal("5", (string)written.Element("ClientAmounts")?.Element("Amount"));
        }

        /// <summary>Trading set to enable automatically shows and returns automatic: checking the enable box on load forced the current session.</summary>
        [Fact]
        public void TheTradingWarningKeepsAnAutomaticSetting()
        {
            using (var form = new TradingDisabledWarning("Trading is disabled") { TradingEnabled = TradingEnabledSetting.Automatic })
            {
                // OnLoad is not public, so it is invoked by reflection, the way showing the form
                // would run it.
                form.GetType().GetMethod("OnLoad", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { System.EventArgs.Empty });
                Assert.Equal(TradingEnabledSetting.Automatic, form.TradingEnabled);
                // TradeModuleHost.Field reads the form's private radio button, which must show the
                // automatic choice after loading.
                Assert.True(((System.Windows.Forms.RadioButton)TradeModuleHost.Field(form, "radioButtonAutomatic")).Checked);
            }
        }
    }
}
