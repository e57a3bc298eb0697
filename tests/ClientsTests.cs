/*
 * These tests check the client communication library in two ways. Offline tests build wire data by
 * hand with MsgStream and feed it to readers or to a trade object's TreatMessage. Integration
 * tests connect over TLS to the server shared through StandIn.Started, log in and drive the
 * services through a UiThread. Each integration test gets its connection from LogIn and disposes
 * it on the UI thread in finally. Server data is shared across tests, so their assertions use
 * values computed from that data, signs or ranges instead of fixed amounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Authentication;
using Dalneza.Mits2.Communication.Clients.Instruments;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Trade;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The client services (Dalneza.Mits2.Communication.Clients): ADO tables, the trade sub-objects on TradeBase, allocation rules, tick size schemes.</summary>
    [Collection(StandIn.Collection)]
    public class ClientsTests
    {
        /// <summary>Columns: name (astr2), type, size, attributes; rows: count, then the values in column order.</summary>
        private static void WriteTable(MsgStream stream, bool withColumns, params object[][] rows)
        {
            // Only the first chunk of a table carries the column header. A continuation chunk,
            // written with withColumns false, starts straight with the row count; the chunked test
            // builds its second chunk this way.
            if (withColumns)
            {
                stream.WriteShort(4);
                // The four columns have different ADO types, so the reader must decode an ANSI
                // string, a Unicode string, a double and an ADO boolean. The row values written
                // below must keep this order and these types.
                foreach (var column in new[] { Tuple.Create("AccountID", AdoDataTypes.String), Tuple.Create("Name", AdoDataTypes.BigVarChar),
                             Tuple.Create("Balance", AdoDataTypes.Double), Tuple.Create("Active", AdoDataTypes.Boolean) })
                {
                    stream.WriteANSIString(column.Item1);
                    stream.WriteShort((short)column.Item2);
                    // Every column gets size 20 and attributes 0; no assertion in these tests
                    // depends on either value.
                    stream.WriteShort(20);
                    stream.WriteInt(0);
                }
            }
            // The row count goes out as a 16-bit value ahead of the rows.
            stream.WriteShort((short)rows.Length);
            foreach (var row in rows)
            {
                // Each value is cast to its column's type. A row array in the wrong order
                // therefore throws InvalidCastException here, before any reader sees it.
                stream.WriteANSIString((string)row[0]);
                stream.WriteUnicodeString((string)row[1]);
                stream.WriteDouble((double)row[2]);
                stream.WriteAdoBoolean((bool)row[3]);
                // One zero byte closes each row after its four values, and the readers in the
                // tests below accept rows written this way.
                stream.WriteByte(0);
            }
        }

        /// <summary>
        /// The written bytes go into a new MsgStream so that reading starts at offset zero instead
        /// of where the writer stopped.
        /// </summary>
        private static MsgStream Readable(MsgStream stream)
        {
            return new MsgStream(stream.ToBytes());
        }

        [Fact]
        public void AdoRowsAreReadByColumnNameWhateverTheirEncoding()
        {
            var stream = new MsgStream();
            // The first row's Name has non-ASCII characters. Because it is written as Unicode, the
            // test shows the text survives the encoding its column type selects.
            WriteTable(stream, true, new object[] { "A1", "Ünïcode", 12.5, true }, new object[] { "A2", "Second", -1.0, false });
            var rows = new List<string>();

            // "accountid" in lower case still finds column "AccountID", so name lookup ignores
            // case. "Missing" is no column, so SafeGetValue returns its default "none". Each
            // string the callback returns becomes one entry in rows, in table order.
            Assert.True(AdoReader.ReadStreamFromAdoFormat(Readable(stream), rows, row =>
                row.SafeGetValue("accountid", "") + "|" + row.SafeGetValue("Name", "") + "|" + row.SafeGetValue("Balance", 0.0) + "|" + row.SafeGetValue("Active", false) + "|" + row.SafeGetValue("Missing", "none")));

            // The double -1.0 turns into "-1" when concatenated, and the booleans into "True" and
            // "False".
            Assert.Equal(new[] { "A1|Ünïcode|12.5|True|none", "A2|Second|-1|False|none" }, rows);
        }

        [Fact]
        public void ChunkedAdoTableCollectsRowsUntilTheLastChunk()
        {
            var first = new MsgStream();
            WriteTable(first, true, new object[] { "A1", "One", 1.0, true });
            var next = new MsgStream();
            WriteTable(next, false, new object[] { "A2", "Two", 2.0, false });

            // The first chunk, which has headers, goes in with no table and true. The headerless
            // second chunk goes in with the returned table and false, and its row is appended to
            // it.
            DataTable table = AdoHelper.ReadDataTableFromAdoFormat(null, Readable(first), "Accounts", true);
            table = AdoHelper.ReadDataTableFromAdoFormat(table, Readable(next), "Accounts", false);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Two", table.Rows[1]["Name"]);
            Assert.Equal(false, table.Rows[1]["Active"]);
            // A headerless chunk with no table to append to returns null instead of a table with
            // no columns.
            Assert.Null(AdoHelper.ReadDataTableFromAdoFormat(null, Readable(next), "Accounts", false));
            // One byte is too short even for the column count, and this two-argument overload
            // returns null instead of throwing.
            Assert.Null(AdoHelper.ReadDataTableFromAdoFormat(new MsgStream(new byte[] { 1 }), "Broken"));
        }

        [Fact]
        public void NegatedPackedFieldsKeepTheirSignWithoutAScale()
        {
            var stream = new MsgStream();
            // Both values are written as plain positive numbers; the NInt pack types negate them
            // when read.
            stream.WriteShort(1234);
            stream.WriteInt(56);
            MsgStream readable = Readable(stream);

            // Scale 0 means no decimal shift, so 1234 comes back as exactly -1234. The read
            // advances the stream, so the next call reads the int written after the short.
            Assert.Equal(-1234, PackHelper.ReadPackedField(readable, PackSizeType.NInt16, 0));
            Assert.Equal(-56, PackHelper.ReadPackedField(readable, PackSizeType.NInt32, 0));
            // The negated types take the same widths as plain 16-bit and 32-bit integers: 2 and 4
            // bytes.
            Assert.Equal(2, PackHelper.GetDataSize(PackSizeType.NInt16));
            Assert.Equal(4, PackHelper.GetDataSize(PackSizeType.NInt32));
        }

        /// <summary>
        /// Creates a connection on a bare SynchronizationContext that is never connected. That is
        /// enough for trade objects that only get constructed and fed messages. The cast is there
        /// because the trade constructors take IConnectionInternal.
        /// </summary>
        private static IConnectionInternal NewConnection()
        {
            return (IConnectionInternal)ConnectionFactory.GetConnection(new SynchronizationContext());
        }

        /// <summary>
        /// Serialises the TradeData into a full msgTrade frame and parses it back. TreatMessage
        /// therefore gets a message built by the same parsing path as received data.
        /// </summary>
        private static MitsMessage TradeMessage(TradeData tradeData)
        {
            var body = new MsgStream();
            tradeData.ToStream(body);
            byte[] frame = MitsMessage.CreateMessage(1, MessageTypes.msgTrade, body.ToBytes());
            MitsMessage message;
            // The message is taken from the out parameter, and the frame is parsed whole from
            // offset 0.
            MitsMessage.ParseBuffer(frame, frame.Length, 0, out message);
            return message;
        }

        /// <summary>
        /// DealerAsk is negative on purpose: the spot price event reports 1.2 while the raw feed
        /// field keeps -1.2. OrderId 77 and the Limit order type are the values the order event
        /// test expects back.
        /// </summary>
        private static TradeData Reply(TradeMsgStates state, string symbol)
        {
            return new TradeData
            {
                Account = "ACC1", Instrument = symbol, InstrumentType = InstrumentTypes.Forex, Amount = 100000,
                TradeState = state, DealerBid = 1.1, DealerAsk = -1.2, OrderId = 77, BuySell = BuySellType.Buy, Price = 1.15,
                PlaceOrderType = OrderType.Limit, PriceCurrency = "USD"
            };
        }

        [Fact]
        public void ForexTradeReportsPricesOfItsInstrumentOnly()
        {
            var trade = new ForexTrade(NewConnection());
            var spotPrices = new List<ForexSpotPriceUpdateEventArgs>();
            var feedUpdates = new List<TradeFeedUpdateEventArgs>();
            trade.SpotPriceUpdate += (sender, e) => spotPrices.Add(e);
            trade.TradeFeedUpdate += (sender, e) => feedUpdates.Add(e);
            // Not logged in: nothing is sent, but the subscription is set up.
            Assert.False(trade.SetInstrument("ACC1", new Instrument("EURUSD", InstrumentTypes.Forex, false), null, 100000, 0));

            // TreatMessage returns true for a price update on another symbol, but it raises no
            // SpotPriceUpdate, because the subscription above is for EURUSD.
            Assert.True(trade.TreatMessage(TradeMessage(Reply(TradeMsgStates.PriceUpdate, "GBPUSD"))));
            Assert.Empty(spotPrices);

            Assert.True(trade.TreatMessage(TradeMessage(Reply(TradeMsgStates.PriceUpdate, "EURUSD"))));
            Assert.Equal(1.1, spotPrices[0].DealerBid);
            // The spot event reports DealerAsk without its sign: -1.2 in the reply becomes 1.2.
            Assert.Equal(1.2, spotPrices[0].DealerAsk);
            FeedData dealerAsk;
            // The feed update from the same message keeps the field as received, sign included.
            Assert.True(feedUpdates[0].GetFieldData(TradeFeedField.DealerAsk, out dealerAsk));
            Assert.Equal(-1.2, dealerAsk.Value);
        }

        [Fact]
        public void OrderRepliesBecomeOrderEventsAndRejectionsKeepTheirReason()
        {
            var trade = new CfdTrade(NewConnection());
            var placed = new List<OrderPlacedEventArgs>();
            var rejected = new List<RequestPlaceOrderRejectedEventArgs>();
            trade.OrderPlaced += (sender, e) => placed.Add(e);
            trade.RequestPlaceOrderRejected += (sender, e) => rejected.Add(e);

            // The reply must be marked as a CFD so that the CfdTrade takes it as its own.
            TradeData reply = Reply(TradeMsgStates.OrderPlaced, "EURUSD");
            reply.InstrumentType = InstrumentTypes.CFD;
            trade.TreatMessage(TradeMessage(reply));
            // Changing the reused TradeData does not touch the first message, which TradeMessage
            // already serialised into its own frame.
            reply.TradeState = TradeMsgStates.RequestPlaceRejected;
            reply.ErrorCode = RejectReason.IllegalAmount;
            trade.TreatMessage(TradeMessage(reply));

            // The placed event carries the order id and order type from the reply, and the
            // rejection event carries ErrorCode as its Reason.
            Assert.Equal(77, placed[0].OrderId);
            Assert.Equal(OrderType.Limit, placed[0].OrderType);
            Assert.Equal(RejectReason.IllegalAmount, rejected[0].Reason);
        }

        [Fact]
        public void CfdOrderPriceUpdateCarriesTheRoundingPipSize()
        {
            var trade = new CfdTrade(NewConnection());
            var updates = new List<CfdOrderPriceUpdateEventArgs>();
            trade.OrderPriceUpdate += (sender, e) => updates.Add(e);
            // Not logged in: nothing is sent, but the order subscription is set up.
            trade.SetOrderInstrument("ACC1", new Instrument("ABC", InstrumentTypes.CFD, false), BuySellType.Buy, OrderType.Limit, 10, 1.5, 0);

            TradeData reply = Reply(TradeMsgStates.OrderPriceUpdate, "ABC");
            reply.InstrumentType = InstrumentTypes.CFD;
            // The rounding pip size travels in the spot date field as an OLE date.
            reply.SpotDate = DateTime.FromOADate(0.01);
            trade.TreatMessage(TradeMessage(reply));

            // The pip size goes from double to OLE date and back, so it is compared to 10 decimal
            // places.
            Assert.Equal(0.01, updates.Single().RoundingPipSize, 10);
        }

        [Fact]
        public void SamlAuthenticationRequestWritesItsElementsInSchemaOrder()
        {
            // Only Issuer and Extensions are set here. NameIDPolicy still appears in the output,
            // so the serialiser writes it even when the caller leaves it unset.
            var request = new SamlAuthenticationRequest { Issuer = { Name = "https://sso.example/0" }, Extensions = new SamlExtensions() };
            var document = new XmlDocument();
            // LoadXml throws unless ToStringXml produces well-formed XML, so this line also checks
            // that.
            document.LoadXml(request.ToStringXml());

            // The schema's sequence: Issuer and Extensions (of every request), then NameIDPolicy.
            Assert.Equal(new[] { "Issuer", "Extensions", "NameIDPolicy" }, document.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName));
        }

        [Fact]
        public void AllocationKeyComesFromTheFirstMatchingRule()
        {
            // KeysSettingsID is the rule id times 10, so the returned key shows which rule
            // matched: rule 1 gives 10 and rule 2 gives 20.
            Func<int, string, int, int, IDataRow> rule = (id, account, condition, amount) => new DictionaryRow(new Dictionary<string, object>
            {
                { "RuleID", id }, { "KeysSettingsID", id * 10 }, { "BrokerAccountID", account }, { "AmountCondition", condition }, { "Amount", amount }
            });
            // The catch-all rule 2, with no account and no amount condition, is listed before rule
            // 1. Yet ACC1 at 1000 gets rule 1's key, so list position alone does not decide which
            // rule wins.
            var search = new TradeAllocationRuleSearch(new List<TradeAllocationRule>
            {
                new TradeAllocationRule(rule(2, "", (int)TradeAllocationAmountCondition.None, 0)),
                new TradeAllocationRule(rule(1, "ACC1", (int)TradeAllocationAmountCondition.GreaterOrEqual, 1000)),
            });

            // 1000 meets GreaterOrEqual 1000 and gives 10. 999 fails that condition and falls to
            // the catch-all, 20. ACC2 fails the account match and also gets 20.
            Assert.Equal(10, search.FindAllocationKey("ACC1", 1000, InstrumentTypes.Forex, 21));
            Assert.Equal(20, search.FindAllocationKey("ACC1", 999, InstrumentTypes.Forex, 21));
            Assert.Equal(20, search.FindAllocationKey("ACC2", 5000, InstrumentTypes.Forex, 21));
        }

        /// <summary>
        /// A minimal IDataRow backed by a dictionary. A column that was not supplied reads as null.
        /// </summary>
        private class DictionaryRow : IDataRow
        {
            private readonly Dictionary<string, object> _values;
            public DictionaryRow(Dictionary<string, object> values) { _values = values; }
            /// <summary>
            /// TryGetValue keeps unknown columns from throwing; they come back as null.
            /// </summary>
            public object GetValue(string columnName) { object value; return _values.TryGetValue(columnName, out value) ? value : null; }
        }

        [Fact]
        public void TickSizeFollowsThePriceBandAndDirection()
        {
            // Only entries with SchemeId 7 belong to this scheme: tick 0.01 up to 10 and 0.05 up
            // to 100. The scheme 8 entry must not affect any result.
            var scheme = new TickSizeScheme(7, new[]
            {
                new TickSizeSchemeBaseData { SchemeId = 7, HighPrice = 10, TickSize = 0.01 },
                new TickSizeSchemeBaseData { SchemeId = 7, HighPrice = 100, TickSize = 0.05 },
                new TickSizeSchemeBaseData { SchemeId = 8, HighPrice = 5, TickSize = 1 },
            });
            double low, high;

            // Price 10 equals the first band's HighPrice, so a price on the boundary falls in the
            // lower band: 0.01.
            Assert.Equal(0.01, scheme.GetTickSize(10));
            // Moving up from 10 uses the next band, so the tick is 0.05 and the out range is 10 to
            // 100.
            Assert.Equal(0.05, scheme.GetTickSizeRange(10, PriceDirection.Up, out low, out high));
            Assert.Equal(10, low);
            Assert.Equal(100, high);
            // 500 is above every HighPrice, and the result is the last band's 0.05, not an error
            // and not scheme 8's tick of 1.
            Assert.Equal(0.05, scheme.GetTickSize(500));
        }

        /// <summary>Creates the connection on the UI thread, logs in as the demo user and reads the clients and accounts.</summary>
        private static IConnectionControl LogIn(UiThread ui, Server server, Action<IConnectionControl> beforeConnect = null)
        {
            IConnectionControl connection = null;
            var loggedIn = new ManualResetEventSlim();
            string failure = null;
            ui.Run(() =>
            {
                connection = ConnectionFactory.GetConnection(ui);
                // Login starts only from the Connected event, so InitiateConnect must come after
                // every handler is attached.
                connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
                connection.LoginCompleted += (s, e) => loggedIn.Set();
                // A failure and a disconnect both set loggedIn, so the wait ends on any outcome,
                // and failure holds the reason for the Assert.Null below.
                connection.LoginFailed += (s, e) => { failure = "login failed " + e.ErrorCode + " " + e.Text + " " + e.Exception; loggedIn.Set(); };
                // The ?? keeps a login failure message when a disconnect follows it.
                connection.Disconnected += (s, e) => { failure = failure ?? "disconnected " + e.ErrorCode + " " + e.Text + " " + e.Exception; loggedIn.Set(); };
                // beforeConnect runs after the handlers are attached but before connecting, so a
                // test can use the connection while it is not yet connected.
                if (beforeConnect != null)
                    beforeConnect(connection);
                connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = server.Port, IgnoreTlsCertificateErrors = true });
            });
            // Waits at most 30 seconds; a timeout fails the test instead of hanging it.
            Assert.True(loggedIn.Wait(30000));
            Assert.Null(failure);

            var clientsRead = new ManualResetEventSlim();
            var accountsRead = new ManualResetEventSlim();
            // Both refreshes are started in one UI call and awaited separately. Callers rely on
            // clients and accounts being filled when LogIn returns.
            ui.Run(() =>
            {
                Assert.True(connection.IsLoggedIn);
                var clientInformation = connection.GetService<IClientInformation>();
                clientInformation.RefreshClients((s, e) => clientsRead.Set(), true);
                clientInformation.RefreshAccounts((s, e) => accountsRead.Set());
            });
            Assert.True(clientsRead.Wait(30000));
            Assert.True(accountsRead.Wait(30000));
            return connection;
        }

        [Fact]
        public void ConnectionLogsInAndReadsClientsAndAccounts()
        {
            Server server = StandIn.Started.Value;
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                try
                {
                    // The expected client and accounts are the demo user's data on the shared
                    // server.
                    connection = LogIn(ui, server);
                    IClientInformation clientInformation = null;
                    ui.Run(() =>
                    {
                        clientInformation = connection.GetService<IClientInformation>();
                        Assert.Equal("Demo Client", clientInformation.GetClient(1001).Name);
                        Assert.Equal("1001/EUR", clientInformation.GetClient(1001).DefaultAccountId);
                        // Accounts are sorted before comparing, because the cache's order is not
                        // part of the check.
                        Assert.Equal(new[] { "1001/BLK", "1001/EUR", "1001/USD" }, clientInformation.Accounts.Select(a => a.AccountId).OrderBy(a => a).ToArray());
                        Assert.Equal("USD", clientInformation.GetAccount("1001/USD").BaseCurrency);
                    });

                    // Every service the connection registers is created on request; shared ones once.
                    ui.Run(() =>
                    {
                        // Services in this first list are created once per connection: asking
                        // twice returns the same instance.
                        foreach (Type type in new[]
                        {
                            typeof(IChat), typeof(ITradeInfoSupport), typeof(IInstrumentCache), typeof(IPositionsAndOrdersCache), typeof(IMarginInfo),
                            typeof(ITradeMakerSupport), typeof(IClientInformation), typeof(Dalneza.Mits2.Communication.Clients.ExchangeRates.IExchangeRateManager),
                            typeof(Dalneza.Mits2.Communication.Clients.ExchangeRates.IExchangeRateCutPercentageManager), typeof(IOptionCache),
                            typeof(IAlgorithmicOrderStrategiesCache), typeof(IDisclaimerSystem),
                        })
                        {
                            object service = connection.GetService(type);
                            Assert.True(type.IsInstanceOfType(service), type.Name);
                            Assert.Same(service, connection.GetService(type));
                        }
                        // Services in this list are created anew on each request, so two calls
                        // return different instances.
                        foreach (Type type in new[]
                        {
                            typeof(Dalneza.Mits2.Communication.Clients.PriceFeed.IPriceFeed), typeof(IForexTrade),
                            typeof(Dalneza.Mits2.Communication.Clients.ForexOptionsBoard.IForexOptionsBoardFeed), typeof(IContractFuturesTrade),
                            typeof(IOptionTrade), typeof(IMutualFundsTrade), typeof(IStockTrade), typeof(ICfdTrade),
                            typeof(Dalneza.Mits2.Communication.Clients.CashManagement.ICashManagement), typeof(Dalneza.Mits2.Communication.Clients.ExchangeRates.IExchangeRateFeed),
                            typeof(IFuturesStrategiesTrade), typeof(IMultiLegOrderTrade), typeof(ICloudSettings),
                        })
                        {
                            object service = connection.GetService(type);
                            Assert.True(type.IsInstanceOfType(service), type.Name);
                            Assert.NotSame(service, connection.GetService(type));
                        }
                    });

                    // The balance goes through the account's calculation entity (144), then AccountData2 (146).
                    BalanceReceivedEventArgs balance = null;
                    var balanceRead = new ManualResetEventSlim();
                    // RequestBalance returns true once the request is sent. The answer arrives
                    // through the callback on the UI thread, and the test thread waits for it with
                    // balanceRead.
                    ui.Run(() => Assert.True(clientInformation.RequestBalance(clientInformation.GetAccount("1001/EUR"), (s, e) => { balance = e; balanceRead.Set(); })));
                    Assert.True(balanceRead.Wait(30000));
                    Assert.Equal("1001/EUR", balance.CalculationEntityId);
                    Assert.Equal(StandIn.Started.Value.Data.ComputeBalance(new[] { "1001/EUR" }, "EUR").Cash, balance.Balance.CashBalance);   // 100000 less what other tests realised

                    // A position bought counts in the account value with its profit/loss, as on a margin account, not with its value.
                    ServerData data = StandIn.Started.Value.Data;
                    // The buy is executed directly on the server's data rather than through the
                    // client, so the client only learns of it through the balance.
                    data.Execute(new OrderData { Id = data.NextId(), Account = "1001/BLK", Instrument = data.FindInstrument("EURUSD"), Type = InstrumentTypes.ForexSpot, BuySell = BuySellType.Buy, Amount = 100000, Price = 1.05 });
                    // Reset before the second request, so the wait below can only end on the new
                    // answer.
                    balanceRead.Reset();
                    ui.Run(() => Assert.True(clientInformation.RequestBalance(clientInformation.GetAccount("1001/BLK"), (s, e) => { balance = e; balanceRead.Set(); })));
                    Assert.True(balanceRead.Wait(30000));
                    // AccountValue must equal CashBalance plus UnrealizedMarginProfitLoss to 6
                    // decimals; for example, cash 100000 with an unrealised -250 gives 99750.
                    Assert.Equal(balance.Balance.CashBalance + balance.Balance.UnrealizedMarginProfitLoss, balance.Balance.AccountValue, 6);
                }
                finally
                {
                    // The connection was created on the UI thread, so it is disposed there as
                    // well.
                    if (connection != null)
                        ui.Run(connection.Dispose);
                }
            }
        }

        [Fact]
        public void ForexTradePlacesAnOrderThatTheOrdersCacheThenLists()
        {
            Server server = StandIn.Started.Value;
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                try
                {
                    connection = LogIn(ui, server);
                    IForexTrade trade = null;
                    ForexSpotPriceUpdateEventArgs price = null;
                    OrderPlacedEventArgs placed = null;
                    RequestPlaceOrderRejectedEventArgs rejected = null;
                    var priced = new ManualResetEventSlim();
                    var answered = new ManualResetEventSlim();
                    ui.Run(() =>
                    {
                        trade = connection.GetService<IForexTrade>();
                        // price ?? e keeps the first update, so later comparisons use one fixed
                        // quote, while priced is set on every update.
                        trade.SpotPriceUpdate += (s, e) => { price = price ?? e; priced.Set(); };
                        trade.OrderPlaced += (s, e) => { placed = e; answered.Set(); };
                        trade.RequestPlaceOrderRejected += (s, e) => { rejected = e; answered.Set(); };
                        // Now that the connection is logged in, SetInstrument returns true, unlike
                        // the offline test, where nothing could be sent.
                        Assert.True(trade.SetInstrument("1001/EUR", new Instrument("EURUSD", InstrumentTypes.ForexSpot, false), null, 100000, 0));
                    });
                    Assert.True(priced.Wait(30000));
                    Assert.True(price.DealerBid > 1 && price.DealerBid < price.DealerAsk);

                    // A limit buy at 1.05 that the order list check below expects to find still
                    // open.
                    ui.Run(() => Assert.True(trade.RequestPlaceOrder(
                        new OrderParameters(BuySellType.Buy, OpenCloseType.ToOpen, OrderType.Limit, new OrderDuration(DurationType.GoodTillCancel), 100000, 0, 1.05, 0, 0, 0),
                        null, false, false)));
                    // answered is set by either a placement or a rejection, so rejected must be
                    // checked as well.
                    Assert.True(answered.Wait(30000));
                    Assert.Null(rejected);
                    Assert.True(placed.OrderId > 0);

                    // The open orders of the account (OpenOrdersList) hold the new order.
                    var ordersRead = new ManualResetEventSlim();
                    IPositionsAndOrdersCache cache = null;
                    ui.Run(() =>
                    {
                        cache = connection.GetService<IPositionsAndOrdersCache>();
                        // The orders cache is filled only by this refresh; GetOrderInfo is called
                        // after its callback has fired.
                        cache.RefreshOrdersList("1001/EUR", (s, e) => ordersRead.Set());
                    });
                    Assert.True(ordersRead.Wait(30000));
                    ui.Run(() =>
                    {
                        OrderInfo order = cache.GetOrderInfo(placed.OrderId, "1001/EUR");
                        Assert.NotNull(order);
                        Assert.Equal("EURUSD", order.Instrument.Symbol);
                        Assert.Equal(BuySellType.Buy, order.BuySell);
                        Assert.Equal(OrderType.Limit, order.OrderType);
                        Assert.Equal(100000, order.Amount);
                        Assert.Equal(1.05, order.Price);
                    });

                    // A market order fills at once; the net positions of the account (PositionList, list 1) hold the fill.
                    placed = null;
                    answered.Reset();
                    ui.Run(() => Assert.True(trade.RequestPlaceOrder(
                        new OrderParameters(BuySellType.Sell, OpenCloseType.ToOpen, OrderType.Market, new OrderDuration(DurationType.DayOrder), 50000, 0, 0, 0, 0, 0),
                        null, false, false)));
                    Assert.True(answered.Wait(30000));
                    Assert.Null(rejected);
                    var positionsRead = new ManualResetEventSlim();
                    ui.Run(() => cache.RefreshNetPositionsList("1001/EUR", (s, e) => positionsRead.Set()));
                    Assert.True(positionsRead.Wait(30000));
                    ui.Run(() =>
                    {
                        int errorCode;
                        // Single() needs exactly one net EURUSD position on the account. The 50000
                        // sell shows up with a negative sign, as -50000.
                        NetPositionInfo position = cache.GetNetPositionInfoList("1001/EUR", "EURUSD", InstrumentTypes.ForexSpot, out errorCode).Single();
                        Assert.Equal(-50000, position.Amount);
                        // A market sell fills at the bid, so the average open price is compared
                        // with the first quote's DealerBid.
                        Assert.InRange(position.AverageOpenPrice, price.DealerBid - 0.01, price.DealerBid + 0.01);   // the stand-in's prices walk
                        // The trade instance is not shared, so disposing it here ends only this
                        // service; the cache stays in use below.
                        trade.Dispose();
                    });

                    // The open positions (list 2, fetched with the netting details, list 4) hold it too.
                    var openRead = new ManualResetEventSlim();
                    // RefreshPositionsList fills the open positions list, which is separate from
                    // the net positions read above.
                    ui.Run(() => cache.RefreshPositionsList("1001/EUR", (s, e) => openRead.Set()));
                    Assert.True(openRead.Wait(30000));
                    ui.Run(() =>
                    {
                        int errorCode;
                        var open = cache.GetPositionInfoList("1001/EUR", "EURUSD", InstrumentTypes.ForexSpot, out errorCode).Single();
                        Assert.Equal(50000, open.Amount);   // unsigned, the side in BuySell
                        Assert.Equal(BuySellType.Sell, open.BuySell);
                    });
                }
                finally
                {
                    if (connection != null)
                        ui.Run(connection.Dispose);
                }
            }
        }

        [Fact]
        public void PriceFeedDeliversSubscribedFieldsAndRejectsUnknownInstruments()
        {
            Server server = StandIn.Started.Value;
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                try
                {
                    connection = LogIn(ui, server);
                    var updates = new List<Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedUpdateEventArgs>();
                    Dalneza.Mits2.Communication.Clients.PriceFeed.SubscriptionRejectedEventArgs rejected = null;
                    var updated = new ManualResetEventSlim();
                    var wasRejected = new ManualResetEventSlim();
                    // Subscribe returns an id, and the update event must carry that same id.
                    int eurusd = 0;
                    ui.Run(() =>
                    {
                        var feed = connection.GetService<Dalneza.Mits2.Communication.Clients.PriceFeed.IPriceFeed>();
                        // Handlers run on the UI thread while the test thread reads updates, so
                        // every access to the list takes the lock.
                        feed.PriceFeedUpdate += (s, e) => { lock (updates) updates.Add(e); updated.Set(); };
                        feed.SubscriptionRejected += (s, e) => { rejected = e; wasRejected.Set(); };
                        var fields = new[] { Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedField.Bid, Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedField.Ask };
                        eurusd = feed.Subscribe(new Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedSubscriptionParameters(new Instrument("EURUSD", InstrumentTypes.ForexSpot, false), "1001/EUR"), fields);
                        // The id for the unknown symbol is not kept, because its only result is
                        // the SubscriptionRejected event.
                        feed.Subscribe(new Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedSubscriptionParameters(new Instrument("NOSUCH", InstrumentTypes.ForexSpot, false), "1001/EUR"), fields);
                    });
                    Assert.True(updated.Wait(30000));
                    Assert.True(wasRejected.Wait(30000));

                    Assert.Equal("NOSUCH", rejected.Instrument.Symbol);
                    Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedUpdateEventArgs update;
                    lock (updates)
                        update = updates.First();
                    Assert.Equal(eurusd, update.SubscriptionId);
                    Assert.Equal("EURUSD", update.Instrument.Symbol);
                    Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedData bid, ask;
                    Assert.True(update.GetFieldData(Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedField.Bid, out bid));
                    Assert.True(update.GetFieldData(Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedField.Ask, out ask));
                    // The range only checks that the bid is a plausible EURUSD price, since the
                    // server's prices move.
                    Assert.InRange(bid.Value, 0.8, 1.4);
                    Assert.True(bid.Value < ask.Value);
                }
                finally
                {
                    if (connection != null)
                        ui.Run(connection.Dispose);
                }
            }
        }

        [Fact]
        public void OptionRootAskedForBeforeLoginIsFetchedOnceLoggedIn()
        {
            Server server = StandIn.Started.Value;
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                IOptionCache options = null;
                try
                {
                    // Not connected yet: the request cannot be sent, so the caller is told not to wait for it.
                    connection = LogIn(ui, server, c =>
                    {
                        options = c.GetService<IOptionCache>();
                        // Before the connection exists, GetExpiryDates returns false, so the
                        // caller knows no answer is coming.
                        Assert.False(options.GetExpiryDates(77, true, e => { }));
                    });
                    IEnumerable<OptionExpiryDate> expiries = null;
                    var answered = new ManualResetEventSlim();
                    // After login, the same request goes out and its callback gives a non-empty
                    // list of expiries.
                    ui.Run(() => options.GetExpiryDates(77, true, e => { expiries = e; answered.Set(); }));
                    Assert.True(answered.Wait(30000));
                    Assert.NotEmpty(expiries);
                }
                finally
                {
                    if (connection != null)
                        ui.Run(connection.Dispose);
                }
            }
        }

        [Fact]
        public void TradeInfoSubscribersOfOtherTypesKeepTheTradesTheyAskedFor()
        {
            Server server = StandIn.Started.Value;
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                try
                {
                    connection = LogIn(ui, server);
                    ITradeInfoSupport tradeInfo = null;
                    var snapshot = new ManualResetEventSlim();
                    var updates = new List<TradeInfo>();
                    var updated = new ManualResetEventSlim();
                    EventHandler<TradeInfoUpdatedEventArgs> trades = (s, e) =>
                    {
                        // ClearCachedData marks the full snapshot and IsUpdate marks a later
                        // change; one event can carry both.
                        if (e.ClearCachedData)
                            snapshot.Set();
                        if (e.IsUpdate)
                        {
                            // The lock is needed because the UI thread adds to updates while the
                            // test thread reads it.
                            lock (updates)
                                updates.AddRange(e.Data);
                            updated.Set();
                        }
                    };
                    // The clients' information follows the balances already; a trades subscriber comes next.
                    ui.Run(() =>
                    {
                        tradeInfo = connection.GetService<ITradeInfoSupport>();
                        tradeInfo.RefreshTradeInfoList(TradeInfoTypes.Trades, 1, 0, trades);
                    });
                    Assert.True(snapshot.Wait(30000));

                    // Another subscriber of balances does not take the trades away from the first one.
                    ui.Run(() => tradeInfo.RefreshTradeInfoList(TradeInfoTypes.Balance, 0, 0, (s, e) => { }));
                    ServerData data = server.Data;
                    // Execute returns the fill, and its Id must appear among the trade updates
                    // pushed to the first subscriber.
                    PositionData fill = data.Execute(new OrderData { Id = data.NextId(), Account = "1001/BLK", Instrument = data.FindInstrument("EURUSD"), Type = InstrumentTypes.ForexSpot, BuySell = BuySellType.Buy, Amount = 1000 });
                    Assert.True(updated.Wait(30000));
                    lock (updates)
                        Assert.Contains(updates, t => t.Id == fill.Id);

                    // A subscriber of several types gets the trades among them.
                    TradeInfoList both = null;
                    // The assertion follows ui.Run without any wait, so it relies on the callback
                    // running within RefreshTradeInfoList itself, from data the service already
                    // holds.
                    ui.Run(() => tradeInfo.RefreshTradeInfoList(TradeInfoTypes.Trades | TradeInfoTypes.Balance, 1, 0, (s, e) => both = e.Data));
                    Assert.Contains(both, t => t.Id == fill.Id);
                }
                finally
                {
                    if (connection != null)
                        ui.Run(connection.Dispose);
                }
            }
        }

        /// <summary>A thread that runs queued delegates one after the other, standing in for a UI thread.</summary>
        private sealed class UiThread : ISynchronizeInvoke, IDisposable
        {
            /// <summary>
            /// Actions are queued from any thread and run in order by the single thread below.
            /// </summary>
            private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            private readonly Thread _thread;

            public UiThread()
            {
                // A background thread does not keep the process alive. The loop ends once
                // CompleteAdding is called and the queue is empty.
                _thread = new Thread(() => { foreach (Action action in _queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                _thread.Start();
            }

            public bool InvokeRequired { get { return Thread.CurrentThread != _thread; } }

            /// <summary>
            /// BeginInvoke queues the call and returns null, and EndInvoke does nothing, so callers
            /// get no IAsyncResult to wait on.
            /// </summary>
            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                _queue.Add(() => method.DynamicInvoke(args));
                return null;
            }

            public object EndInvoke(IAsyncResult result) { return null; }

            /// <summary>
            /// Invoke blocks through Run until the delegate has run, then returns its result.
            /// </summary>
            public object Invoke(Delegate method, object[] args)
            {
                object result = null;
                Run(() => result = method.DynamicInvoke(args));
                return result;
            }

            /// <summary>Runs the action on the thread and waits for it; its exception is thrown here.</summary>
            public void Run(Action action)
            {
                // On the queue thread itself, the action runs at once. Queuing it and waiting
                // there would deadlock, because the thread would wait for work only it can run.
                if (!InvokeRequired)
                {
                    action();
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    // The exception is caught so the queue thread keeps running later actions, and
                    // done is set in finally so the caller never waits forever.
                    _queue.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                }
                if (error != null)
                    throw new System.Reflection.TargetInvocationException(error);
            }

            public void Dispose()
            {
                // CompleteAdding lets the loop finish the actions already queued and then end. The
                // Join waits at most 5 seconds for that.
                _queue.CompleteAdding();
                _thread.Join(5000);
            }
        }
    }
}
