// Stand-in for the trading server: trades and orders (12), trade confirmations (13), open orders
// (27, 148), positions (150) and margin (109), answered from the state ServerData keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte NetPositions = 1, OpenPositions = 2;   // PositionsAndOrdersCache.PositionsListType

		/// <summary>Trade sub-objects (by handle) that get a PriceUpdate whenever prices move.</summary>
		private readonly Dictionary<int, TradeData> _trades = new Dictionary<int, TradeData>();
		private bool _listening;

		private List<string> OwnAccounts
		{
			get { return Data.AccountsOf(User.ClientId).Select(a => (string)a.Attribute("AccountID")).ToList(); }
		}

		private void HandleTrading(MessageTypes type, int handle, MsgStream body)
		{
			ListenOnce();
			switch (type)
			{
				case MessageTypes.msgTrade:
					var trade = new TradeData();
					var ext = new TradeDataExt();
					trade.FromStream(body, ref ext);
					if (!SubscribeTradeFeed(handle, trade, ext))
						HandleTrade(handle, trade);
					break;
				case MessageTypes.msgOpenOrdersList:
					SendOpenOrders(handle, body);
					break;
				case MessageTypes.msgMultiLegOpenOrders:
					SendMultiLegOrders(handle, body);
					break;
				case MessageTypes.msgTrade2:
					HandleMultiLegTrade(handle, body);
					break;
				case MessageTypes.msgPositionList:
					byte list = body.ReadByte();
					if (list == NettingDetails)
						SendNettingDetails(handle, body.ReadUnicodeString());
					else
						SendPositions(handle, list, body.ReadUnicodeString());
					break;
				case MessageTypes.msgCheckMarginRequirement:
					SendMargin(handle, body);
					break;
				case MessageTypes.msgCheckMarginReqMultiLegOrder:
					SendMultiLegMargin(handle, body);
					break;
				case MessageTypes.msgPriceSubscribeEx:
					HandlePriceFeed(handle, body);
					break;
				case MessageTypes.msgTradeBlotterSubscr:
					HandleBlotter(body);
					break;
				case MessageTypes.msgChat:
					HandleChat(body);
					break;
				case MessageTypes.msgContractOptionExercise:
					HandleExercise(handle, body);
					break;
				case MessageTypes.msgOptionBoard:
					HandleOptionBoard(handle, body);
					break;
				case MessageTypes.msgTradeAllocation:
					HandleTradeAllocation(handle, body);
					break;
				case MessageTypes.msgNewsAccessRights:
					SendNewsAccessRights(handle);
					break;
				case MessageTypes.msgRecommendation:
				case MessageTypes.msgRecommendationList:
					HandleTradeIdeas(type, handle, body);
					break;
				case MessageTypes.TradeSupport:
					HandleTradeSupport(handle, body);
					break;
				case MessageTypes.msgAlgorithmicOrderEnabledInstrumentTypes:
					SendAlgorithmicOrderEnabledTypes(handle, body.ReadInt());
					break;
			}
		}

		/// <summary>Hooks this session to price moves and fills once, after login.</summary>
		private void ListenOnce()
		{
			if (_listening)
				return;
			_listening = true;
			Data.OnPricesMoved(this, OnPricesMoved);
			Action<OrderData, PositionData> filled = OnFilled;
			Data.Filled += filled;
			_onClose += () => Data.Filled -= filled;
			ListenOrders();
		}

		private Action _onClose = () => { };

		private void OnPricesMoved()
		{
			lock (_trades)
			{
				foreach (var trade in _trades)
				{
					SendTrade(trade.Key, new TradeData(trade.Value), PriceState(trade.Value), RejectReason.Accepted);
					PushTradeFeed(trade.Key, trade.Value);
				}
			}
			PushExchangeRates();
			PushPrices();
		}

		/// <summary>
		/// TradeConfirmation (13, handle 0): ustr account, i32 order id, ustr text in the lines the ClientStation framework's TradeConfirmation
		/// splits: "Order #id Confirmation: Bought amount symbol@price", the fill time, then the body.
		/// </summary>
		private void OnFilled(OrderData order, PositionData position)
		{
			if (!OwnAccounts.Contains(order.Account))
				return;
			var confirmation = new MsgStream();
			confirmation.WriteUnicodeString(order.Account);
			confirmation.WriteInt(order.Id);
			confirmation.WriteUnicodeString(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Order #{0} Confirmation: {1} {2} {3}@{4}\r\n{5:MMM dd HH:mm:ss}\r\nPosition #{6} on account {7}.",
				order.Id, order.BuySell == BuySellType.Sell ? "Sold" : "Bought", ServerData.Text(order.Amount), order.Instrument.Symbol, ServerData.Text(position.OpenPrice), position.Opened, position.Id, order.Account));
			Send(MessageTypes.msgTradeConfirmation, 0, confirmation);
		}

		private void HandleTrade(int handle, TradeData trade)
		{
			InstrumentData instrument = Data.FindInstrument(trade.Instrument);
			switch (trade.TradeState)
			{
				case TradeMsgStates.InstanceClosed:
					lock (_trades)
						_trades.Remove(handle);
					return;

				case TradeMsgStates.NewInstrument:
				case TradeMsgStates.NewOrderInstrument:
					if (instrument == null)
					{
						SendTrade(handle, trade, TradeMsgStates.InvalidInstrument, RejectReason.IllegalInstrumentId);
						return;
					}
					lock (_trades)
						_trades[handle] = new TradeData(trade);
					SendFuturesMargins(handle, instrument);
					SendTrade(handle, trade, PriceState(trade), RejectReason.Accepted);
					return;

				case TradeMsgStates.RequestQuote:
					SendTrade(handle, trade, instrument == null ? TradeMsgStates.RequestQuoteRejected : TradeMsgStates.DealerQuote,
						instrument == null ? RejectReason.IllegalInstrumentId : RejectReason.Accepted);
					return;

				case TradeMsgStates.RequestExecute:
				case TradeMsgStates.ReqExecuteOnAutoQuote:
				case TradeMsgStates.RequestExecuteAmount:
					if (ExecuteAllocated(handle, trade, instrument, TradeMsgStates.OrderExecuted, TradeMsgStates.RequestExecuteRejected))
						return;
					RejectReason executeError = Check(trade, instrument, false);
					if (executeError != RejectReason.Accepted)
					{
						SendTrade(handle, trade, TradeMsgStates.RequestExecuteRejected, executeError);
						return;
					}
					OrderData deal = NewOrder(trade, instrument);
					trade.OrderId = deal.Id;
					trade.Price = Data.Execute(deal).OpenPrice;
					SendTrade(handle, trade, TradeMsgStates.OrderExecuted, RejectReason.Accepted);
					return;

				case TradeMsgStates.RequestPlaceOrder:
					if (ExecuteAllocated(handle, trade, instrument, TradeMsgStates.OrderPlaced, TradeMsgStates.RequestPlaceRejected))
						return;
					RejectReason placeError = Check(trade, instrument, trade.PlaceOrderType != OrderType.Market);
					if (placeError != RejectReason.Accepted)
					{
						SendTrade(handle, trade, TradeMsgStates.RequestPlaceRejected, placeError);
						return;
					}
					OrderData order = NewOrder(trade, instrument);
					trade.OrderId = order.Id;
					SendTrade(handle, trade, TradeMsgStates.OrderPlaced, RejectReason.Accepted);
					Data.Place(order);
					return;

				case TradeMsgStates.RequestChangeOrder:
					OrderData changed = Data.FindOrder(trade.OrderId);
					bool change = changed != null && OwnAccounts.Contains(changed.Account) && trade.Amount > 0 && Data.Change(trade.OrderId, trade.Amount, OrderPrice(trade), trade.PlaceOrderType);
					SendTrade(handle, trade, change ? TradeMsgStates.OrderChanged : TradeMsgStates.RequestChangeRejected,
						change ? RejectReason.Accepted : RejectReason.OrderNotFound);
					return;

				case TradeMsgStates.RequestCancelOrder:
					OrderData cancelled = Data.FindOrder(trade.OrderId);
					bool cancel = cancelled != null && OwnAccounts.Contains(cancelled.Account) && Data.Cancel(trade.OrderId);
					SendTrade(handle, trade, cancel ? TradeMsgStates.OrderCanceled : TradeMsgStates.RequestCancelRejected,
						cancel ? RejectReason.Accepted : RejectReason.OrderNotFound);
					return;
			}
		}

		private RejectReason Check(TradeData trade, InstrumentData instrument, bool needsPrice)
		{
			if (instrument == null)
				return RejectReason.IllegalInstrumentId;
			if (!OwnAccounts.Contains(trade.Account))
				return RejectReason.IllegalAccount;
			if (trade.Amount <= 0 || (trade.BuySell != BuySellType.Buy && trade.BuySell != BuySellType.Sell))
				return RejectReason.IllegalAmount;
			if (needsPrice && OrderPrice(trade) <= 0)
				return RejectReason.IllegalRequest;
			return RejectReason.Accepted;
		}

		/// <summary>The order price of a request: a CFD order carries it in PlaceMarketPrice (the client services' CfdTrade).</summary>
		private static double OrderPrice(TradeData trade)
		{
			return trade.PlaceCFDatMarketPrice ? trade.PlaceMarketPrice : trade.Price;
		}

		private OrderData NewOrder(TradeData trade, InstrumentData instrument)
		{
			return new OrderData
			{
				Id = Data.NextId(),
				Account = trade.Account,
				Instrument = instrument,
				Type = trade.InstrumentType,
				BuySell = trade.BuySell,
				Amount = trade.Amount,
				Price = OrderPrice(trade),
				OrderType = trade.PlaceOrderType,
				Duration = trade.PlaceOrderDuration,
				Relation = trade.PlaceOrderRelation,
				RelatedOrderId = trade.OtherOrderId,
				ClosePositionId = trade.OtherPositionId,
				Placed = DateTime.Now,
				Premium = FxOptionPremium(trade, instrument, trade.BuySell),
				Option = Communication.Clients.Instrument.IsForexOption(trade.InstrumentType) ? new TradeData(trade) : null,
			};
		}

		/// <summary>Trade (12) back to the sub-object: the request's TradeData with the new state, the dealer prices and the error.</summary>
		private void SendTrade(int handle, TradeData trade, TradeMsgStates state, RejectReason error)
		{
			InstrumentData instrument = Data.FindInstrument(trade.Instrument);
			trade.TradeState = state;
			trade.ErrorCode = error;
			trade.ServerTime = DateTime.UtcNow;
			if (instrument != null)
			{
				trade.DealerBid = ServerData.Bid(instrument);
				trade.DealerAsk = ServerData.Ask(instrument);
				if (trade.InstrumentType == InstrumentTypes.Cfd)
				{
					trade.SpotBid = trade.DealerBid;   // a CFD's underlying market prices: the client services' CfdTrade reports them as the market bid and ask
					trade.SpotAsk = trade.DealerAsk;
				}
				trade.PriceCurrency = instrument.Currency;
				trade.MarketPriceToContractPrice = ServerData.FigureSize(instrument);   // the client services' ContractFuturesTrade reads it as the price-to-contract factor
				trade.PriceTypeBid = trade.PriceTypeAsk = state == TradeMsgStates.AutoQuote ? Communication.Clients.PriceType.Tradable : Communication.Clients.PriceType.Indicative;   // streamed dealer quotes are tradable
				PriceAndCosts(trade, instrument);
				QuoteOption(trade, instrument);
				QuoteFxOption(trade, instrument);
			}
			var stream = new MsgStream();
			trade.ToStream(stream);
			Send(MessageTypes.msgTrade, handle, stream);
		}

		/// <summary>
		/// The price and costs in place of the client's -1 placeholders: the order price, or the market price of
		/// the side (the client services' CfdTrade reads it as the estimated CFD price); the commission of the amount as the cost
		/// if filled, and of a buy and a sell where the share and CFD trades read their side costs (SwapAsk, SwapBid).
		/// </summary>
		private void PriceAndCosts(TradeData trade, InstrumentData instrument)
		{
			double orderPrice = OrderPrice(trade);
			if (!(trade.Price > 0))
				trade.Price = orderPrice > 0 ? orderPrice : trade.BuySell == BuySellType.Sell ? ServerData.Bid(instrument) : ServerData.Ask(instrument);
			trade.UpFrontCost = trade.CommissionIfFilled = Data.Commission(trade.InstrumentType, trade.Amount, trade.Price);
			if (trade.InstrumentType == InstrumentTypes.Shares || trade.InstrumentType == InstrumentTypes.Cfd)
			{
				trade.SwapAsk = Data.Commission(trade.InstrumentType, trade.Amount, ServerData.Ask(instrument));
				trade.SwapBid = Data.Commission(trade.InstrumentType, trade.Amount, ServerData.Bid(instrument));
			}
		}

		/// <summary>
		/// OpenOrdersList: request i32 clientId, bool hierarchy, bool all accounts, [ustr entity];
		/// reply i32 clientId, u8, bool cancel update (false), ustr account, table OpenOrdersList.
		/// </summary>
		private void SendOpenOrders(int handle, MsgStream body)
		{
			int clientId = body.ReadInt();
			body.ReadBoolean();
			string account = body.ReadBoolean() ? "" : body.ReadUnicodeString();
			var table = new AdoTable("OrderID", 0, "AccountID", "", "ClientID", 0, "Instrument", "", "ContractType", "", "BuySell", "",
				"Amount", 0.0, "FilledAmount", 0.0, "Price", 0.0, "OrderTypeID", 0, "DurationID", 0, "OpenOrderRelation", 0,
				"RelatedOrderID", 0, "RelatedSecondOrderID", 0, "RegistrationTime", DateTime.MinValue, "UnderlyingPrice", 0.0, "LinkID", 0, "LinkType", 0);
			List<OrderData> orders = Data.OrdersOf(EntityAccounts(account));
			foreach (OrderData o in orders)
			{
				Tuple<OpenOrderRelation, int, int> related = Related(o, orders);
				table.Add("OrderID", o.Id, "AccountID", o.Account, "ClientID", User.ClientId, "Instrument", o.Instrument.Symbol,
					"ContractType", (string)o.Instrument.Record.Attribute("ContractType"), "BuySell", o.BuySell == BuySellType.Buy ? "Buy" : "Sell", "Amount", o.Amount, "FilledAmount", 0.0,
					"Price", o.Price, "OrderTypeID", (int)o.OrderType, "DurationID", (int)o.Duration, "OpenOrderRelation", (int)related.Item1,
					"RelatedOrderID", related.Item2, "RelatedSecondOrderID", related.Item3, "RegistrationTime", o.Placed, "UnderlyingPrice", o.Price,
					"LinkID", o.LinkId, "LinkType", (int)(o.LinkId != 0 ? LinkType.MultiLegOrder : LinkType.None));
			}
			var reply = new MsgStream();
			reply.WriteInt(clientId);
			reply.WriteByte(0);
			reply.WriteBoolean(false);
			reply.WriteUnicodeString(account);
			table.WriteTo(reply);
			Send(MessageTypes.msgOpenOrdersList, handle, reply);
		}

		/// <summary>MultiLegOpenOrders: i32 clientId, bool cancel update (false), ustr account, bool columns, bool more, table (one row per multi-leg order).</summary>
		private void SendMultiLegOrders(int handle, MsgStream body)
		{
			int clientId = body.ReadInt();
			string account = body.ReadBoolean() ? "" : body.ReadUnicodeString();
			var reply = new MsgStream();
			reply.WriteInt(clientId);
			reply.WriteBoolean(false);
			reply.WriteUnicodeString(account);
			reply.WriteBoolean(true);
			reply.WriteBoolean(false);
			var table = new AdoTable("LinkID", 0, "AccountID", "", "Amount", 0.0, "MultiLegBuySell", "", "Price", 0.0);
			foreach (OrderData m in Data.MultiLegOrdersOf(EntityAccounts(account)))
				table.Add("LinkID", m.LinkId, "AccountID", m.Account, "Amount", m.Amount, "MultiLegBuySell", m.BuySell == BuySellType.Buy ? "Buy" : "Sell", "Price", m.Price);
			table.WriteTo(reply);
			Send(MessageTypes.msgMultiLegOpenOrders, handle, reply);
		}

		/// <summary>The accounts a calculation entity id names: one account, or all of the client's ("C" + id, or empty).</summary>
		private List<string> EntityAccounts(string entityId)
		{
			List<string> own = OwnAccounts;
			return own.Contains(entityId) ? new List<string> { entityId } : own;
		}

		/// <summary>
		/// PositionList: request u8 list, ustr entity, i32 clientId; reply u8 list, ustr entity,
		/// i32 error, bool columns, bool more, then OpenPositionsList (one row per fill; its OrderID
		/// is the position id, as the client services' PositionInfo reads it and as closing trades and netting details name it;
		/// an option's BuySell ends with its C or P, where PositionInfo reads the put/call side; Amount is unsigned,
		/// the side is BuySell, as PositionInfo's remaining amount and the cache's netting take it: ServerData.ListedAmount) or
		/// NetPositionsList (one row per account and instrument, amounts summed, prices averaged).
		/// </summary>
		private void SendPositions(int handle, byte list, string entityId)
		{
			List<PositionData> positions = Data.PositionsOf(EntityAccounts(entityId));
			AdoTable table;
			if (list == OpenPositions)
			{
				table = new AdoTable("NetPositionID", "", "OrderID", 0, "AccountID", "", "ClientId", 0, "Instrument", "", "InstrumentType", 0,
					"ContractType", "", "BuySell", "", "Amount", 0.0, "OpenPrice", 0.0, "MarketValue", 0.0, "CurrencyCode", "", "ExecutionTime", DateTime.MinValue, "ValueDate", DateTime.MinValue, "ToOpenClose", "",
					"Strike", 0.0, "ExpiryDate", DateTime.MinValue);
				foreach (PositionData p in positions)
				{
					table.Add("NetPositionID", NetPositionId(p), "OrderID", p.Id, "AccountID", p.Account, "ClientId", User.ClientId,
						"Instrument", p.Instrument.Symbol, "InstrumentType", (int)p.Type, "ContractType", ((int)p.Type).ToString(),
						"BuySell", (p.BuySell == BuySellType.Buy ? "Buy" : "Sell") + (p.Option != null ? (p.Option.PutCall == PutCallType.Call ? "C" : "P") : (string)p.Instrument.Record.Element("PutCall")),
						"Strike", p.Option?.Strike ?? (double?)p.Instrument.Record.Element("Strike") ?? 0.0,   // an FX option's contract, a listed option's series
						"ExpiryDate", p.Option?.ExpiryDate ?? (DateTime?)p.Instrument.Record.Element("ExpiryDate") ?? DateTime.MinValue,
						"Amount", Data.ListedAmount(p), "OpenPrice", p.OpenPrice, "MarketValue", p.SignedAmount * ServerData.FigureSize(p.Instrument) * p.Instrument.Price,
						"CurrencyCode", p.Instrument.Currency, "ExecutionTime", p.Opened, "ValueDate", p.Opened.Date, "ToOpenClose", "ToOpen");   // a kept position is an opening one: closes reduce it
				}
			}
			else
			{
				// Close cost columns as the client services' NetPositionInfo reads them (one left out counts -1): 0 in each row, as the stand-in charges none.
				table = new AdoTable("NetPositionID", "", "Instrument", "", "InstrumentType", 0, "Amount", 0.0, "OpenPriceAvg", 0.0, "ValueDate", DateTime.MinValue,
					"CloseCostCommission", 0.0, "CloseCostExchangeFee", 0.0, "CloseCostStampDuty", 0.0);
				foreach (var net in positions.GroupBy(NetPositionId))
				{
					double amount = net.Sum(p => p.SignedAmount);
					PositionData first = net.First();
					table.Add("NetPositionID", net.Key, "Instrument", first.Instrument.Symbol, "InstrumentType", (int)first.Type, "Amount", amount,
						"OpenPriceAvg", amount == 0 ? 0.0 : net.Sum(p => p.SignedAmount * p.OpenPrice) / amount, "ValueDate", first.Opened.Date);
				}
			}
			var reply = new MsgStream();
			reply.WriteByte(list);
			reply.WriteUnicodeString(entityId);
			reply.WriteInt(0);
			reply.WriteBoolean(true);
			reply.WriteBoolean(false);
			table.WriteTo(reply);
			Send(MessageTypes.msgPositionList, handle, reply);
		}

		/// <summary>Ends in the contract id (0: none), which the client services' NetPositionInfo reads to keep a CFD net position a CFD.</summary>
		private static string NetPositionId(PositionData p)
		{
			return p.Account + "/" + p.Instrument.Symbol + "/" + (int)p.Type + " 0";
		}

		/// <summary>
		/// CheckMarginRequirement: request i32 session id, i32 clientId, ustr account, i32 type,
		/// ustr symbol, f64 amount, bid, ask, u8 n + n bytes of contract data, u8 count, i32 keys
		/// (the client services' MarginInfoType); reply i32 session id, i32 error, u8 count, i32 keys, f64 values,
		/// i32 ask error, i32 bid error, ustr currency. Values come from the account's positions
		/// with the margin rate of each instrument.
		/// </summary>
		private void SendMargin(int handle, MsgStream body)
		{
			int requestId = body.ReadInt();
			body.ReadInt();
			string account = body.ReadUnicodeString();
			body.ReadInt();
			InstrumentData instrument = Data.FindInstrument(body.ReadUnicodeString());
			double amount = body.ReadDouble();
			body.ReadDouble();
			body.ReadDouble();
			body.SkipBytes(body.ReadByte());
			var keys = new int[body.ReadByte()];
			body.ReadIntArray(keys, keys.Length);
			keys = MarginFields(keys);

			var reply = new MsgStream();
			reply.WriteInt(requestId);
			if (instrument == null || !OwnAccounts.Contains(account))
			{
				reply.WriteInt((int)(instrument == null ? RejectReason.IllegalInstrumentId : RejectReason.IllegalAccount));
				Send(MessageTypes.msgCheckMarginRequirement, handle, reply);
				return;
			}
			string currency = Data.AccountCurrency(account);
			ServerData.Balance b = Data.ComputeBalance(new[] { account }, currency);
			double impact = Data.Margin(instrument, amount, currency);
			double free = b.Cash + b.ProfitLoss - b.Margin;
			reply.WriteInt(0);
			reply.WriteByte((byte)keys.Length);
			foreach (int key in keys)
				reply.WriteInt(key);
			foreach (int key in keys)
			{
				switch ((MarginInfoType)key)
				{
					case MarginInfoType.InitialNetFreeBalance: reply.WriteDouble(free); break;
					case MarginInfoType.InitialNetFreeBalanceAfterBuy: case MarginInfoType.InitialNetFreeBalanceAfterSell: reply.WriteDouble(free - impact); break;
					case MarginInfoType.InitialCurrentMarginRequired: case MarginInfoType.MaintenanceCurrentMarginRequired: reply.WriteDouble(b.Margin); break;
					case MarginInfoType.InitialBuyImpactMarginRequired: reply.WriteDouble(MarginAfter(account, instrument, Math.Abs(amount), currency, b.Margin)); break;
					case MarginInfoType.InitialSellmpactMarginRequired: reply.WriteDouble(MarginAfter(account, instrument, -Math.Abs(amount), currency, b.Margin)); break;
					default: reply.WriteDouble(impact); break;                          // buy and sell impact
				}
			}
			reply.WriteInt(0);
			reply.WriteInt(0);
			reply.WriteUnicodeString(currency);
			Send(MessageTypes.msgCheckMarginRequirement, handle, reply);
		}
	}
}
