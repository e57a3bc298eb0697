using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The exchange-traded options ticket (ContractOptions) against the server stand-in's AAPL options (root 77).</summary>
    [Collection("WinForms")]
    public class ContractOptionsTests : IClassFixture<TradeModuleHost>
    {
        private readonly TradeModuleHost host;

        public ContractOptionsTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>Opens the ticket and selects the January 190 call (or the given series) in it, as a linked chain or instrument list does.</summary>
        private ContractOptionsAdvancedTrade OpenOnCall(out OptionSelectorViewModel selector, int uic = 770005, string symbol = "AAPL/15F27C190")
        {
            var ticket = host.Open<ContractOptionsAdvancedTrade>("Trade.ContractOptions.AdvancedTrade", new ModuleParameters { Account = "1001/USD", Amount = 2 });
            var vm = (OptionSelectorViewModel)TradeModuleHost.Field(ticket, "_optionSelectorViewModel");
            host.Run(() => vm.SelectInstrument(ClientStation.Shell.Instruments.GetInstrumentOrOptionRoot(77, uic, InstrumentTypes.StockOptions)));
            TradeModuleHost.WaitFor(() => host.Run(() => vm.SpecificOption.Symbol == symbol && !vm.Waiting), "the call");
            selector = vm;
            return ticket;
        }

        [Fact]
        public void ChainOfTheOptionRootListsItsCallsAndPutsByExpiryAndStrike()
        {
            var chain = host.Open<ContractOptionsChain>("Price.ContractOptions.Chain", new ModuleParameters { Account = "1001/USD" });
            host.Run(() => chain.Visible = false);
            var items = (OptionChainExpirySubscriptionList)TradeModuleHost.Field(TradeModuleHost.Field(chain, "_viewModel"), "_expiryModelItems");
            host.Run(() => typeof(ContractOptionsChain).GetMethod("SelectInstrument", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(chain, new object[] { ClientStation.Shell.Instruments.GetInstrumentOrOptionRoot(77, -1, InstrumentTypes.StockOptions) }));
            TradeModuleHost.WaitFor(() => host.Run(() => items.AllItems.Count() == 15), "the chain");
            List<string> symbols = host.Run(() => items.AllItems.Where(i => i.Expiry.ActualDate.Month != 12).Select(i => i.Symbol).ToList());
            Assert.Equal(13, symbols.Count);
            Assert.Contains("AAPL/15F27C190", symbols);
            Assert.Contains("AAPL/19H27P200", symbols);
        }

        /// <summary>The instrument boxes of the ticket and the chain list the AAPL option root, the entry typing AAPL picks.</summary>
        [Fact]
        public void TicketAndChainInstrumentBoxesOfferTheOptionRoot()
        {
            var ticket = host.Open<ContractOptionsAdvancedTrade>("Trade.ContractOptions.AdvancedTrade", new ModuleParameters { Account = "1001/USD" });
            var chain = host.Open<ContractOptionsChain>("Price.ContractOptions.Chain", new ModuleParameters { Account = "1001/USD" });
            host.Run(() => chain.Visible = false);
            foreach (object box in new[] { TradeModuleHost.Field(TradeModuleHost.Field(ticket, "optionSelector"), "instrumentSelector"), TradeModuleHost.Field(chain, "_instrumentSelector") })
            {
                TradeModuleHost.WaitFor(() => host.Run(() => ((InstrumentDataList)TradeModuleHost.Field(box, "_instrumentDataList"))?.Any(i => i.Symbol == "AAPL" && i.IsOptionRoot) == true), "the AAPL option root in " + ((Control)box).Parent.Name);
            }
        }

        [Fact]
        public void TicketPicksExpiryAndStrikeOfTheOptionRoot()
        {
            OpenOnCall(out var selector);
            host.Run(() =>
            {
                Assert.Equal("AAPL", selector.OptionRootInstrument.Symbol);
                Assert.Equal(3, selector.Expiries.Count);
                Assert.Equal(new[] { 140.0, 180.0, 190.0, 200.0 }, selector.Strikes.Select(s => s.RawStrike).ToArray());
                Assert.Equal(PutCallType.Call, selector.SelectedCallPut);

                selector.SelectedExpiry = selector.Expiries.Last();
                selector.SelectedStrike = selector.Strikes.First(k => k.RawStrike == 180);
            });
            TradeModuleHost.WaitFor(() => host.Run(() => selector.SpecificOption.Symbol == "AAPL/19H27C180"), "the March 180 call");
        }

        [Fact]
        public void TicketQuotesTheChosenOptionFromTheServer()
        {
            var ticket = OpenOnCall(out var selector);
            var logic = (ContractOptionsTradeLogic)TradeModuleHost.Field(ticket, "_contractOptionTradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.IsTradeDataValid), "the quote");
            host.Run(() =>
            {
                Assert.Equal("AAPL/15F27C190", logic.Instrument.Symbol);
                Assert.InRange(logic.DealerBidPrice, 1, logic.DealerAskPrice);
            });
        }

        /// <summary>The ticket's ask shows the way the last update moved it (the January 140 call's ask, its intrinsic value, follows the underlying).</summary>
        [Fact]
        public void TicketShowsTheLastMoveOfTheAsk()
        {
            host.AssertTheAskArrowFollowsTheAsk((ContractOptionsTradeLogic)TradeModuleHost.Field(OpenOnCall(out _, 770015, "AAPL/15F27C140"), "_contractOptionTradeLogic"));
        }

        /// <summary>A stock or index option position (its own type, as the open positions list asks) closes and takes orders in the options windows.</summary>
        [Fact]
        public void OptionPositionsCloseAndTakeOrdersInTheOptionsWindows()
        {
            foreach (InstrumentTypes type in new[] { InstrumentTypes.StockOptions, InstrumentTypes.StockIndexOptions })
            {
                Assert.Equal("Trade.ContractOptions.Close", ModuleNames.GetClosePositionModuleName(type));
                Assert.Equal("Trade.ContractOptions.CloseNet", ModuleNames.GetCloseNetPositionModuleName(type));
                Assert.Equal("Trade.ContractOptions.Orders", ModuleNames.GetAddEditRelatedOrdersModuleName(type));
            }
        }

        [Fact]
        public void TicketPlacesALimitOrderForTheCallThatCanBeCancelled()
        {
            var ticket = OpenOnCall(out var selector);
            var logic = (ContractOptionsTradeLogic)TradeModuleHost.Field(ticket, "_contractOptionOrderTradeLogic");
            var area = (OptionOrdersAreaViewModel)TradeModuleHost.Field(ticket, "_optionOrdersAreaViewModel");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.IsTradeDataValid), "the order prices");
            host.Run(() =>
            {
                area.Amount = 2;
                area.SetOrderType(OrderType.Limit, true);
                area.OrderPrice = Math.Round(logic.DealerBidPrice - 1, 2);   // a buy limit below the market
            });
            int[] before = host.Orders("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions).Select(o => o.OrderId).ToArray();
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanPlaceOrder), "a valid order");
            Assert.Equal(host.Run(() => area.OrderPrice) * 2 * 100, host.Run(() => logic.OrderNominalValue), 6);   // the premium of 2 contracts of 100 shares
            host.Run(() => area.RequestPlaceOrder());
            OrderInfo placed = null;
            TradeModuleHost.WaitFor(() => (placed = host.Orders("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions).SingleOrDefault(o => !before.Contains(o.OrderId))) != null, "the order", 6000);
            Assert.Equal(OrderType.Limit, placed.OrderType);

            TradeModuleHost.WaitFor(() => host.Run(() => !logic.IsTradePending), "the ticket to be ready");
            host.Run(() => logic.RequestCancelOrder(placed.OrderId));
            TradeModuleHost.WaitFor(() => host.Orders("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions).All(o => o.OrderId != placed.OrderId), "the order to be cancelled", 6000);
        }

        private double NetCalls()
        {
            return host.NetAmount("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions);
        }

        /// <summary>Buys 2 calls from the ticket's buy button and returns the new position.</summary>
        private PositionInfo BuyCall()
        {
            var ticket = OpenOnCall(out var selector);
            var area = TradeModuleHost.Field(ticket, "optionTradeArea");
            var buy = (Control)TradeModuleHost.Field(area, "buttonBuy");
            host.Run(() => ((OptionTradeAreaViewModel)TradeModuleHost.Field(ticket, "_optionTradeAreaViewModel")).Amount = 2);   // as the amount field does
            // The buy waits for the firm prices and the trade feed's price delay field (not delayed).
            TradeModuleHost.WaitFor(() => host.Run(() => buy.Enabled), "the buy button");
            double before = NetCalls();
            host.Run(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(buy, new object[] { EventArgs.Empty }));
            TradeModuleHost.WaitFor(() => NetCalls() == before + 2, "the bought call");
            Assert.Empty(host.Messages);
            return host.Positions("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions).OrderBy(p => p.PositionId).Last();
        }

        [Fact]
        public void TicketBuysTheCallAtItsAsk()
        {
            Assert.Equal(2, BuyCall().Amount);
        }

        /// <summary>The exercise window validates a long call once it has the underlying's last price and the position's net line.</summary>
        [Fact]
        public void ExerciseWindowValidatesALongCallAgainstItsPositionAndTheUnderlying()
        {
            PositionInfo position = BuyCall();
            double calls = NetCalls();
            var exercise = host.Open("Trade.ContractOptions.Exercise", typeof(ContractOptionsChain).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ContractOptionsExercisePosition"), new ModuleParameters { Account = "1001/USD", PositionId = position.PositionId });
            var logic = (ContractOptionsExerciseLogic)TradeModuleHost.Field(exercise, "_exerciseLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanValidate && logic.NetPosition.Long == calls), "the underlying's price and the net position");
            host.Run(() =>
            {
                Assert.Equal(2, logic.Amount);
                Assert.InRange(logic.UnderlyingLastValue, 150, 250);
                Assert.DoesNotContain(logic.ValidationResult.ValidationEntries, v => v.Source == "Amount");
            });
            // Its amount box shows the amount beside the spinner, not under it.
            var box = (Control)TradeModuleHost.Field(exercise, "amountUpDown");
            host.Run(() =>
            {
                Control text = box.Controls.OfType<TextBoxPlus>().Single();
                Assert.Equal("2", text.Text);
                Assert.All(box.Controls.Cast<Control>().Where(c => c.Visible && c != text), c => Assert.True(text.Right <= c.Left));
            });
        }

        /// <summary>An exercise window opened on a position alone (no account) keeps that position when the positions list updates.</summary>
        [Fact]
        public void ExerciseWindowOnAPositionAloneKeepsItWhenThePositionsUpdate()
        {
            PositionInfo position = BuyCall();
            var exercise = host.Open("Trade.ContractOptions.Exercise", typeof(ContractOptionsChain).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ContractOptionsExercisePosition"), new ModuleParameters { PositionId = position.PositionId });
            var logic = (ContractOptionsExerciseLogic)TradeModuleHost.Field(exercise, "_exerciseLogic");
            Func<bool> valid = () => host.Run(() => ((IExercisePositionData)TradeModuleHost.Field(exercise, "_positionData")).IsValid);
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanValidate), "the position");
            BuyCall();
            double calls = NetCalls();
            TradeModuleHost.WaitFor(() => !valid() || host.Run(() => logic.NetPosition?.Long == calls), "the positions update");
            Assert.True(valid());
        }

        /// <summary>The close window shows and sells the position's amount at the bid; its price control paints (its layout leaves the price button room).</summary>
        [Fact]
        public void CloseWindowSellsABoughtCall()
        {
            PositionInfo position = BuyCall();
            double before = NetCalls();
            var close = host.Open("Trade.ContractOptions.Close", typeof(ContractOptionsChain).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ContractOptionsClosePosition"), new ModuleParameters { Account = "1001/USD", PositionId = position.PositionId });
            var logic = (ContractOptionsTradeLogic)TradeModuleHost.Field(close, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanPlaceOrder), "the close window's price");
            Assert.Equal(2, host.Run(() => ((AmountSelector)TradeModuleHost.Field(close, "amountSelector")).Amount));   // the box shows the amount it closes
            var price = (Control)TradeModuleHost.Field(close, "priceBidAsk");
            host.Run(() => price.DrawToBitmap(new System.Drawing.Bitmap(price.Width, price.Height), price.ClientRectangle));
            host.Run(() => TradeModuleHost.Call(close, "buttonOK_Click"));
            TradeModuleHost.WaitFor(() => NetCalls() == before - 2, "the closed position");
            Assert.Empty(host.Messages);
        }
            /// <summary>Opens the options orders form (on an order, or on a series selected in it as a linked chain does) and waits for its primary order's prices.</summary>
        private IOrderTradeLogic OpenOrdersForm(ModuleParameters parameters, int uic, string symbol, out ContractOptionsOrders form)
        {
            var opened = form = host.Open<ContractOptionsOrders>("Trade.ContractOptions.Orders", parameters);
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opened);
            if (uic != 0)
            {
                var vm = (OptionSelectorViewModel)TradeModuleHost.Field(opened, "_optionSelectorViewModel");
                host.Run(() => vm.SelectInstrument(ClientStation.Shell.Instruments.GetInstrumentOrOptionRoot(77, uic, InstrumentTypes.StockOptions)));
                TradeModuleHost.WaitFor(() => host.Run(() => vm.SpecificOption.Symbol == symbol && !vm.Waiting), symbol);
            }
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            return items;
        }

        /// <summary>Places an order for 2 of the series from the orders form (a limit when a price is given) and returns it once listed.</summary>
        private OrderInfo PlaceFromOrdersForm(int uic, string symbol, Func<IOrderTradeLogic, double> limit, out IOrderTradeLogic items)
        {
            int[] before = host.Orders("1001/USD", symbol, InstrumentTypes.StockOptions).Select(o => o.OrderId).ToArray();
            var logic = items = OpenOrdersForm(new ModuleParameters { Account = "1001/USD" }, uic, symbol, out ContractOptionsOrders form);
            double price = host.Run(() => limit(logic));
            host.Run(() =>
            {
                logic.OrderPrimary.OrderType = double.IsNaN(price) ? OrderType.Market : OrderType.Limit;
                if (double.IsNaN(price))
                    logic.OrderPrimary.OrderDuration = new OrderDuration(DurationType.Day);   // a market order is a day order (the form's duration may be another order's GTC)
                logic.OrderPrimary.SetAmount(2, AmountInputFormat.Plain);
                logic.OrderPrimary.IsPriceSetByUser = !double.IsNaN(price);
                if (!double.IsNaN(price))
                    logic.OrderPrimary.Price = price;
            });
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanExecuteOrders), "the order to send");
            host.Run(() => typeof(OrdersFormBase).GetMethod("ActionButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty }));
            OrderInfo placed = null;
            TradeModuleHost.WaitFor(() => (placed = host.Orders("1001/USD", symbol, InstrumentTypes.StockOptions).FirstOrDefault(o => !before.Contains(o.OrderId))) != null || double.IsNaN(price), "the order");
            return placed;
        }

        /// <summary>The options orders form places a limit order for a call below the market; a form opened on the order cancels it.</summary>
        [Fact]
        public void OrdersFormPlacesALimitOrderForACallThatCanBeCancelled()
        {
            OrderInfo placed = PlaceFromOrdersForm(770005, "AAPL/15F27C190", l => Math.Round(l.TradeLogic.DealerBidPrice - 1, 2), out IOrderTradeLogic items);
            Assert.Equal(OrderType.Limit, placed.OrderType);
            items = OpenOrdersForm(new ModuleParameters { Account = "1001/USD", OrderId = placed.OrderId }, 0, null, out ContractOptionsOrders form);
            host.Run(() => items.TradeLogic.RequestCancelOrder(placed.OrderId));
            TradeModuleHost.WaitFor(() => host.Orders("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions).All(o => o.OrderId != placed.OrderId), "the order to be cancelled");
        }

        /// <summary>
        /// A long call whose ask is priced from the underlying cash (it lies below its intrinsic value) is exercised from
        /// the exercise window: the position goes and the underlying shares are delivered, 100 a contract.
        /// </summary>
        [Fact]
        public void ExerciseWindowExercisesALongCallIntoTheUnderlying()
        {
            Func<double> calls = () => host.NetAmount("1001/USD", "AAPL/15F27C140", InstrumentTypes.StockOptions);
            PlaceFromOrdersForm(770015, "AAPL/15F27C140", l => double.NaN, out _);
            TradeModuleHost.WaitFor(() => calls() == 2, "the bought calls");
            double shares = host.NetAmount("1001/USD", "AAPL:xnas", InstrumentTypes.Shares);
            PositionInfo position = host.Positions("1001/USD", "AAPL/15F27C140", InstrumentTypes.StockOptions).Single();
            Assert.Equal(PutCallType.Call, position.PutCall);   // the open positions list offers exercise for a call position
            var exercise = host.Open("Trade.ContractOptions.Exercise", typeof(ContractOptionsChain).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ContractOptionsExercisePosition"), new ModuleParameters { Account = "1001/USD", PositionId = position.PositionId });
            var logic = (ContractOptionsExerciseLogic)TradeModuleHost.Field(exercise, "_exerciseLogic");
            var ok = (Control)TradeModuleHost.Field(exercise, "buttonOK");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanExercise && ok.Enabled), "the exercise to be allowed");
            Assert.DoesNotContain(host.Run(() => logic.ValidationResult.ValidationEntries.ToList()), e => e.Source == "ProfitLoss");   // the call is in the money
            host.Run(() => TradeModuleHost.Call(exercise, "ButtonOkClick"));
            TradeModuleHost.WaitFor(() => calls() == 0, "the exercised calls");
            Assert.Equal(shares + 200, host.NetAmount("1001/USD", "AAPL:xnas", InstrumentTypes.Shares));
        }
    }
}
