using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public static class ModuleNames
	{
		public const string Web = "CS.Support.Web";
		public const string WebServerLogin = "CS.Support.WebServerLogin";
		public const string WebSSOHeartBeat = "CS.Support.SSOHeartBeat";

		/// <summary>
		/// Holds the same string as HelpContentList, so both constants open the same module.
		/// </summary>
		public const string Help = "Help.ContentList.Display";
		public const string AccountOverview = "Account.Overview.Display";

		public const string HelpContents = "Help.Content.Display";
		public const string HelpContentList = "Help.ContentList.Display";
		public const string HelpIndex = "Help.Index.Display";
		public const string HelpSearch = "Help.Search.Display";
		public const string HelpGlossary = "Help.Glossary.Display";

		public const string ForexBasicAddOrders = "Trade.Forex.BasicOrders";
		public const string ForexAddEditOrders = "Trade.Forex.Orders";
		public const string CfdAddEditOrders = "Trade.CFDs.Orders";
		public const string FuturesAddEditOrders = "Trade.Futures.Orders";
		/// <summary>
		/// Holds the same string as UnifiedTradeTicket.
		/// </summary>
		public const string FuturesStrategiesAddEditOrders = "Trade.All.Unified";
		public const string SharesAddEditOrders = "Trade.Shares.Orders";
		public const string ContractOptionsAddEditOrders = "Trade.ContractOptions.Orders";
		public const string MultiLegAddEditOrders = "Trade.All.CombinationOrder";
		public const string ContractOptionTradeDialog = "Trade.ContractOptions.AdvancedTradeDialog";

		public const string ForexClosePosition = "Trade.Forex.Close";
		public const string ForexCloseNetPosition = "Trade.Forex.CloseNet2";
		public const string CfdClosePosition = "Trade.CFDs.Close";
		public const string CfdCloseNetPosition = "Trade.CFDs.CloseNet2";
		public const string FuturesClosePosition = "Trade.Futures.Close";
		public const string FuturesCloseNetPosition = "Trade.Futures.CloseNet";
		public const string SharesClosePosition = "Trade.Shares.Close";
		public const string SharesCloseNetPosition = "Trade.Shares.CloseNet";
		public const string ContractOptionsClosePosition = "Trade.ContractOptions.Close";
		public const string ContractOptionsCloseNetPosition = "Trade.ContractOptions.CloseNet";

		public const string TradeMakerDialog = "Trade.All.TradeMakerDialog";

		public const string AppropriatenessTestDisplay = "Client.AppropriatenessTest.Display";
		public const string ClassificationsClientProfile = "Client.ClassificationTest.Display";
		public const string ClientProfileStatus = "Client.ClientProfile.Status";

		public const string TradeAllCancelOrders = "Trade.All.CancelOrders";
		public const string TradeAllChangeToMarketOrders = "Trade.All.ChangeToMarketOrders";

		public const string TradeAllocationPreview = "TradeAllocation.Preview.Display";
		public const string TradeAllocationKeyEditor = "TradeAllocation.AllocationKeyEditor.Display";

		public const string Chat = "Other.Modules.Chat";

		public const string ForexOptionsDialog = "Trade.Forex.OptionsDialog";
		public const string ForexOptions = "Trade.Forex.Options";
		public const string ForexOptionsBoard = "Price.Forex.OptionsBoard";
		/// <summary>
		/// Despite the Exercise in the name, this maps to a ChangePosition module.
		/// </summary>
		public const string ForexOptionsChangeExerciseMethod = "Trade.Forex.ChangePosition";

		public const string PriceAlerterDetails = "Alert.Price.Details";

		public const string ManageSubscriptions = "Account.ServiceBilling.ManageSubscriptions";

		public const string StreamingNews = "News.Streaming.Display";

		public const string ContractOptionsExercisePosition = "Trade.ContractOptions.Exercise";

		public const string EquityResearch = "Analysis.EquityResearch.Display";
        public const string EquityResearchView = "Analysis.EquityResearch.View";

		public const string InstrumentOrders = "Account.OpenOrders.RelatedList";
		public const string InstrumentTradingConditions = "MyAccount.Reports.TradingConditions";

		/// <summary> 
		/// The Trade Forex Preferred Spot module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Spot/Forex ticket </remarks>
		/// <seealso cref="TradeForexPreferredSpotDefault"/>
		/// <seealso cref="TradeForexPreferredSpotBasic"/>
		public const string TradeForexPreferredSpot = "Trade.Forex.PreferredSpot";
		/// <summary> 
		/// The default preferred Trade Forex Spot module. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a Spot/Forex ticket
		/// </remarks>
		/// <seealso cref="TradeForexPreferredSpot"/>
		/// <seealso cref="TradeForexPreferredSpotBasic"/>
		public const string TradeForexPreferredSpotDefault = "Trade.Forex.AdvancedTrade";
		/// <summary> 
		/// The default basic preferred Trade Forex Spot module. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a Spot/Forex ticket of basic type
		/// </remarks>
		/// <seealso cref="TradeForexPreferredSpot"/>
		/// <seealso cref="TradeForexPreferredSpotDefault"/>
		public const string TradeForexPreferredSpotBasic = "Trade.Forex.BasicTrade";
		/// <summary> 
		/// The Trade Forex Preferred Forwards module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Forwards ticket.
		/// </remarks>
		/// <seealso cref="TradeForexPreferredForwardsDefault"/>
		public const string TradeForexPreferredForwards = "Trade.Forex.PreferredForwards";
		/// <summary> 
		/// The default preferred forwards module name. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a Forwards ticket.
		/// </remarks>
		/// <seealso cref="TradeForexPreferredForwards"/>
		public const string TradeForexPreferredForwardsDefault = "Trade.Forex.AdvancedTrade";
		/// <summary> 
		/// The Price Board module name. 
		/// </summary>
		public const string PriceList = "Price.All.List";
		/// <summary> 
		/// The Trade Board module name. 
		/// </summary>
		public const string TradeBoard = "Price.All.Board";
		/// <summary> 
		/// The Trade Forex Preferred Option module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading an Option ticket
		/// </remarks>
		/// <seealso cref="TradeForexPreferredOptionsDefault"/>
		public const string TradeForexPreferredOptions = "Trade.Forex.PreferredOptions";
		/// <summary> 
		/// The default Trade Forex Preferred Option module name. 
		/// </summary>
		/// <seealso cref="TradeForexPreferredOptions"/>
		public const string TradeForexPreferredOptionsDefault = "Trade.Forex.Options";
		/// <summary> 
		/// The Trade Forex Preferred Delta Hedge module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when opening a Delta Hedge.
		/// </remarks>
		public const string TradeForexPreferredOptionDeltaHedge = "Trade.Forex.DeltaHedgePosition";
		/// <summary> 
		/// The Trade Cfds Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a CFD ticket.
		/// </remarks>
		public const string TradeCfdsPreferred = "Trade.CFDs.Preferred";
		/// <summary> 
		/// The Trade Cfds Preferred module default name. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a CFD ticket.
		/// </remarks>
		public const string TradeCfdsPreferredDefault = "Trade.CFDs.AdvancedTrade";
		/// <summary> 
		/// The Trade Futures Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Futures ticket.
		/// </remarks>
		public const string TradeFuturesPreferred = "Trade.Futures.Preferred";
		/// <summary> 
		/// The Trade Futures Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a Futures ticket.
		/// </remarks>
		public const string TradeFuturesPreferredDefault = "Trade.Futures.AdvancedTrade";
		/// <summary> 
		/// The Trade Futures Strategies Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred/default module to use when trading a Futures Strategies ticket.
		/// </remarks>
		public const string TradeFuturesStrategiesPreferred = "Trade.FuturesStrategies.Preferred";
		/// <summary> 
		/// The Trade Contract Options Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Contract Options ticket.
		/// </remarks>
		/// <seealso cref="TradeContractOptionsPreferredDefault"/>	
		public const string TradeContractOptionsPreferred = "Trade.ContractOptions.Preferred";
		/// <summary> 
		/// The default Trade Contract Options Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Contract Options ticket
		///  if the advanced setting for using preferred module for dialog tickets was set.
		/// </remarks>
		/// <seealso cref="TradeContractOptionsPreferred"/>
		public const string TradeContractOptionsPreferredDefault = "Trade.ContractOptions.AdvancedTrade";
		/// <summary> 
		/// The Trade Shares Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The preferred module to use when trading a Shares ticket.
		/// </remarks>
		public const string TradeSharesPreferred = "Trade.Shares.Preferred";
		/// <summary> 
		/// The default Trade Shares Preferred module name. 
		/// </summary>
		/// <remarks>
		/// The default preferred module to use when trading a Shares ticket.
		/// </remarks>
		/// <seealso cref="TradeSharesPreferred"/>
		public const string TradeSharesPreferredDefault = "Trade.Shares.AdvancedTrade";

		/// <summary>
		/// Also used as the edit-order screen for StrategyFutures.
		/// </summary>
		public const string UnifiedTradeTicket = "Trade.All.Unified";
		public const string TradeForexUnified = "Trade.Forex.Unified";
		public const string TradeForexOptionsUnified = "Trade.Forex.OptionsUnified";
		public const string TradeSharesUnified = "Trade.Shares.Unified";
		public const string TradeCfdUnified = "Trade.CFDs.Unified";
		public const string TradeFuturesUnified = "Trade.Futures.Unified";
		public const string TradeFuturesStrategiesUnified = "Trade.FuturesStrategies.Unified";
		public const string TradeContractOptionsUnified = "Trade.ContractOptions.Unified";

		public const string PreTradeDisclaimers = "Features.PreTradeDisclaimer";
		public const string DisclaimerModule = "Features.Display.Disclaimer";

		/// <summary>
		/// Key naming which view a trade screen shows first; the *ViewName constants below are its
		/// values.
		/// </summary>
		public const string SelectedViewKey = "SelectedView";
		public const string SpotTradeViewName = "SpotTradeView";
		public const string OrderViewName = "OrderView";
		public const string OptionViewName = "OptionView";
		public const string AlgorithmicOrderViewName = "AlgorithmicOrderView";

		/// <summary>
		/// Prior version of Chart module
		/// </summary>
		public const string ChartOld = "Chart.All.Chart";
		public const string ChartNew = "Chart.All.Chart2";

		public const string OpenPositionsDisplay = "Account.OpenPositions.Display";
		public const string OpenPositionsList = "Account.OpenPositions.List";

		public const string ShellDefaultAmount = "CS.Shell.DefaultAmounts";

		private static ITradeTicketModuleSelector s_tradeTicketModuleSelector;
		private static ITradeTicketModuleSelector TradeTicketModuleSelector
		{
			// Created on first use from the shell. This happens lazily, so ClientStation.Shell has
			// to exist before any method that adjusts a ticket name is called. No lock is taken.
			get { return s_tradeTicketModuleSelector ?? (s_tradeTicketModuleSelector = new TradeTicketModuleSelector(ClientStation.Shell)); }
		}

		/// <summary>
		/// Returns the screen that opens a new position for the instrument type. When useDialogue
		/// is true, only the spot/forward and FX option groups switch to their dialog screens; the
		/// other groups ignore it.
		/// </summary>
		public static string GetAddPositionModuleName(InstrumentTypes instrumentTypes, bool useDialogue)
		{
			// An instrument type not listed below leaves the name empty, and that empty name is
			// still passed to the selector.
			string name = string.Empty;

			switch (instrumentTypes)
			{
				case InstrumentTypes.FxSpot:
				case InstrumentTypes.FxAggregatedSpot:
				case InstrumentTypes.FxForward:
					if (useDialogue)
						name = ForexBasicAddOrders;
					else
						name = TradeForexPreferredSpot;
					break;
				case InstrumentTypes.FxOption:
				case InstrumentTypes.FxNonDeliverableOption:
				case InstrumentTypes.FxSynthetic:
				case InstrumentTypes.FxBarrierOption:
				case InstrumentTypes.FxDigitalOption:
				case InstrumentTypes.FxTouchOption:
					if (useDialogue)
						name = ForexOptionsDialog;
					else
						name = TradeForexPreferredOptions;
					break;
				case InstrumentTypes.CFD:
				case InstrumentTypes.CFDEquity:
				case InstrumentTypes.CFDIndex:
					name = TradeCfdsPreferred;
					break;
				case InstrumentTypes.Futures:
					name = TradeFuturesPreferred;
					break;
				case InstrumentTypes.Shares:
					name = TradeSharesPreferred;
					break;
				case InstrumentTypes.ContractOption:
				case InstrumentTypes.StockOptions:
				case InstrumentTypes.StockIndexOptions:
				case InstrumentTypes.ContractSynthetic:
				case InstrumentTypes.ContractFuturesOption:
					name = TradeContractOptionsPreferred;
					break;
				case InstrumentTypes.StrategyFutures:
					name = TradeFuturesStrategiesPreferred;
					break;
			}

			// Every result, including the dialog names, goes through the selector, so the name
			// returned can differ from the constant chosen above.
			return TradeTicketModuleSelector.AdjustTradeTicketForNewTradeTicket(name);
		}

		/// <summary>
		/// Unlike the add and edit lookups, this one has no case for StrategyFutures, so that type
		/// returns an empty string. The result is not passed through the selector.
		/// </summary>
		public static string GetAddEditRelatedOrdersModuleName(InstrumentTypes instrumentTypes)
		{
			string name = string.Empty;

			switch (instrumentTypes)
			{
				case InstrumentTypes.FxSpot:
				case InstrumentTypes.FxAggregatedSpot:
				case InstrumentTypes.FxForward:
				case InstrumentTypes.FxOption:
				case InstrumentTypes.FxNonDeliverableOption:
				case InstrumentTypes.FxSynthetic:
				case InstrumentTypes.FxBarrierOption:
				case InstrumentTypes.FxDigitalOption:
				case InstrumentTypes.FxTouchOption:
					name = ForexAddEditOrders;
					break;
				case InstrumentTypes.CFD:
				case InstrumentTypes.CFDEquity:
				case InstrumentTypes.CFDIndex:
					name = CfdAddEditOrders;
					break;
				case InstrumentTypes.Futures:
					name = FuturesAddEditOrders;
					break;
				case InstrumentTypes.Shares:
					name = SharesAddEditOrders;
					break;
				case InstrumentTypes.ContractOption:
				case InstrumentTypes.StockOptions:
				case InstrumentTypes.StockIndexOptions:
				case InstrumentTypes.ContractSynthetic:
				case InstrumentTypes.ContractFuturesOption:
					name = ContractOptionsAddEditOrders;
					break;
			}

			return name;
		}

		public static string GetAddEditRelatedOrdersModuleName(PositionInfo position)
		{
			if (position == null)
				throw new ArgumentNullException("position");

			// The check covers only position. Instrument is dereferenced without a check.
			return GetAddEditRelatedOrdersModuleName(position.Instrument.Type);
		}

		/// <summary>
		/// Any type not listed returns an empty string, and StrategyFutures is not listed. The name
		/// is returned as is.
		/// </summary>
		public static string GetClosePositionModuleName(InstrumentTypes instrumentTypes)
		{
			string name = string.Empty;

			switch (instrumentTypes)
			{
				case InstrumentTypes.FxSpot:
				case InstrumentTypes.FxAggregatedSpot:
				case InstrumentTypes.FxForward:
				case InstrumentTypes.FxOption:
				case InstrumentTypes.FxNonDeliverableOption:
				case InstrumentTypes.FxSynthetic:
				case InstrumentTypes.FxBarrierOption:
				case InstrumentTypes.FxDigitalOption:
				case InstrumentTypes.FxTouchOption:
					name = ForexClosePosition;
					break;
				case InstrumentTypes.CFD:
				case InstrumentTypes.CFDEquity:
				case InstrumentTypes.CFDIndex:
					name = CfdClosePosition;
					break;
				case InstrumentTypes.Futures:
					name = FuturesClosePosition;
					break;
				case InstrumentTypes.Shares:
					name = SharesClosePosition;
					break;
				case InstrumentTypes.ContractOption:
				case InstrumentTypes.StockOptions:
				case InstrumentTypes.StockIndexOptions:
				case InstrumentTypes.ContractSynthetic:
				case InstrumentTypes.ContractFuturesOption:
					name = ContractOptionsClosePosition;
					break;
			}

			return name;
		}

		/// <summary>
		/// Same grouping as GetClosePositionModuleName, but the net-close screens are used.
		/// Unlisted types return an empty string.
		/// </summary>
		public static string GetCloseNetPositionModuleName(InstrumentTypes instrumentTypes)
		{
			string name = string.Empty;

			switch (instrumentTypes)
			{
				case InstrumentTypes.FxSpot:
				case InstrumentTypes.FxAggregatedSpot:
				case InstrumentTypes.FxForward:
				case	InstrumentTypes.FxOption:
				case InstrumentTypes.FxNonDeliverableOption:
				case InstrumentTypes.FxSynthetic:
				case InstrumentTypes.FxBarrierOption:
				case InstrumentTypes.FxDigitalOption:
				case InstrumentTypes.FxTouchOption:
					name = ForexCloseNetPosition;
					break;
				case InstrumentTypes.CFD:
				case InstrumentTypes.CFDEquity:
				case InstrumentTypes.CFDIndex:
					name = CfdCloseNetPosition;
					break;
				case InstrumentTypes.Futures:
					name = FuturesCloseNetPosition;
					break;
				case InstrumentTypes.Shares:
					name = SharesCloseNetPosition;
					break;
				case InstrumentTypes.ContractOption:
				case InstrumentTypes.StockOptions:
				case InstrumentTypes.StockIndexOptions:
				case InstrumentTypes.ContractSynthetic:
				case InstrumentTypes.ContractFuturesOption:
					name = ContractOptionsCloseNetPosition;
					break;
			}

			return name;
		}

		/// <summary>
		/// Tests run in order and some use bit masks, so an earlier branch wins when a value
		/// matches more than one test. Reordering the branches can change the result.
		/// </summary>
		public static string GetAddEditOrderModuleName(InstrumentTypes instrumentType)
		{
			string name = string.Empty;

			if (instrumentType == InstrumentTypes.Futures)
			{
				name = FuturesAddEditOrders;
			}
			else if (instrumentType == InstrumentTypes.StrategyFutures)
			{
				name = UnifiedTradeTicket;
			}
			else if (instrumentType == InstrumentTypes.CFD || instrumentType == InstrumentTypes.CFDEquity
			         || instrumentType == InstrumentTypes.CFDIndex)
			{
				name = CfdAddEditOrders;
			}
			else if ((instrumentType & InstrumentTypes.FxSpot) != 0)
			{
				name = ForexAddEditOrders;
			}
			else if (instrumentType == InstrumentTypes.Shares)
			{
				name = SharesAddEditOrders;
			}
			else if ((instrumentType & (InstrumentTypes.ContractOption | InstrumentTypes.ContractSynthetic | InstrumentTypes.ContractFuturesOption)) != 0) // option and synthetic option
			{
				name = ContractOptionsAddEditOrders;
			}

			return name;
		}

		/// <summary>
		/// Picks the screen for editing an existing order. Checked in order: an order-linked pair
		/// goes to the combination screen, then a position-related or OCO order keeps the plain
		/// per-type screen, then a related limit/stop pair keeps the plain screen only when the two
		/// legs differ.
		/// </summary>
		public static string GetEditOrderModuleName(OrderInfo order)
		{
			if (order == null)
				throw new ArgumentNullException("order");

			// A nonzero LinkId alone is not enough; only the OrderLink link type sends the order
			// to the multi-leg screen, ahead of every other rule.
			if (order.LinkId != 0 && order.LinkType == LinkType.OrderLink)
				return MultiLegAddEditOrders;

			string moduleName = GetAddEditOrderModuleName(order.Instrument.Type);

			// you get to edit an OCO with a single ticket in case of OneCancelsOther.
			if (order.RelatedPositionId != 0 || TradeHelper.IsOcoOrder(order.OrderRelation))
			{
				return moduleName;
			}

			// From here the order is tied to one or two other orders by id. The pair is looked up
			// in the cache for the same account, symbol and instrument type, so a related order on
			// another instrument is never found here.
			if (order.RelatedOrderId != 0)
			{
				IPositionsAndOrdersCache cache = ((IServiceProviderExt)ClientStation.Services).GetService<IPositionsAndOrdersCache>();
				// With no cache, no list or no matching order, nothing is compared and the method
				// falls through to the adjusted ticket below.
				if (cache != null)
				{
					OrderInfoList orderList = cache.GetOrderInfoList(order.Account, order.Instrument.Symbol, order.Instrument.Type);

					if (orderList != null)
					{
						foreach (OrderInfo relatedOrder in orderList)
						{
							// Either of the two related ids may match, so with two related orders
							// each is compared in turn, and the first mismatch returns.
							if (order.RelatedOrderId == relatedOrder.OrderId || order.RelatedSecondOrderId == relatedOrder.OrderId)
							{
								OrderInfo limitOrder;
								OrderInfo stopOrder;

								// Only an order whose relation is LimitOrder is treated as the
								// limit leg; any other relation makes the found order the limit
								// leg and this order the stop leg.
								if (order.OrderRelation == OpenOrderRelation.LimitOrder)
								{
									limitOrder = order;
									stopOrder = relatedOrder;
								}
								else
								{
									limitOrder = relatedOrder;
									stopOrder = order;
								}

								// The legs can share one ticket only if their amounts are equal
								// and the stop leg is GoodTillCancel. For example, a limit of
								// 100000 with a stop of 50000, or a stop with any other duration,
								// keeps the plain per-type screen. The limit leg's duration is not
								// checked.
								if (limitOrder.Amount != stopOrder.Amount || stopOrder.DurationType != DurationType.GoodTillCancel)
								{
									return moduleName;
								}
							}
						}
					}
				}
			}

			// Reached when the legs match, when there are no related orders, or when none are
			// found. The module name is then passed through the ticket selector, which may swap it
			// for the newer trade ticket.
			return TradeTicketModuleSelector.AdjustTradeTicketForNewTradeTicket(moduleName);
		}

		/// <summary>
		/// Same per-type name as editing, but always passed through the selector, so the preferred
		/// ticket can replace it.
		/// </summary>
		public static string GetAddOrderModuleName(InstrumentTypes instrumentType)
		{
			string moduleName = GetAddEditOrderModuleName(instrumentType);

			return TradeTicketModuleSelector.AdjustTradeTicketForNewTradeTicket(moduleName);
		}
	}
}
