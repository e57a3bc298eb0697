/*
 * Runs a ticket that closes one stock position or net position, picked by id from the module
 * parameters. ModuleInitialize builds a StockTradeLogic, subscribes to its events and to
 * exchange-rate and net-order feeds, and asks the positions cache for a refresh. The cache answers
 * through PositionsAndOrdersCache_* callbacks, which validate the position and set up the trade
 * logic for the opposite side, through SelectPosition or SelectNetPosition. From then on, trade
 * logic events drive UpdateUIData (prices, estimated profit/loss, cost) and UpdateUIState (enabled
 * state, visibility, size) on two tabs, one for an immediate trade and one for an order. A placed
 * order closes the module, and can first launch a cancel of the remaining net orders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;
using Dalneza.Mits2.Communication.Clients.Internal;
using TradeHelper = Dalneza.Mits2.Communication.Clients.TradeHelper;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	internal partial class StockClosePosition : ModulePlugIn
	{
		/// <summary>
		/// Holds all trade state and does the trading. It is created in ModuleInitialize and
		/// disposed in Dispose. Most members assume it exists once initialization has run.
		/// </summary>
		private StockTradeLogic _tradeLogic;
		/// <summary>
		/// Details of a single position. FindAndValidatePosition fills them and Reset clears them;
		/// they count only when IsValid.
		/// </summary>
		private OpenPositionData _positionData = new OpenPositionData();
		/// <summary>
		/// Details of a net position, filled by FindAndValidateNetPosition and by the
		/// positions-list callback. Reset(false) leaves them in place.
		/// </summary>
		private OpenNetPositionData _netPositionData = new OpenNetPositionData();
		private IPositionsAndOrdersCache _positionsAndOrdersCache;
		private INetOrdersAlerter _netOrderAlerter;
		/// <summary>
		/// Long and short net-order amounts for the current instrument and account. The field stays
		/// null until the alerter reports a match, and while it is null the summary shows "..." for
		/// both amounts.
		/// </summary>
		private NetOrders _netOrders;
		/// <summary>
		/// True when the last alerter update replaced non-null net orders with non-null ones whose
		/// Long or Short differ. UpdateTradeSummary uses it to pick the information message.
		/// </summary>
		private bool _netOrdersChanged;

		/// <summary>
		/// Mid rate from the instrument currency to the account base currency. It is NaN until a
		/// feed update arrives and 1.0 when both currencies are the same.
		/// </summary>
		private double CurrentExchangeRateInstrumentToAccountRaw { get; set; } = double.NaN;
		/// <summary>
		/// Currency-cut percentage stored as a fraction (25 becomes 0.25). It is NaN until known
		/// and 0 when no conversion is needed.
		/// </summary>
		private double CurrentExchangeRateInstrumentToAccountCutPercent { get; set; } = double.NaN;
		private IExchangeRateManager _exchangeRateManager;
		private IExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;

		/// <summary>
		/// Set when the instrument changes. UpdateTradeMode clears it once the trade side has its
		/// first valid price, so the tab choice and related-order check happen once per instrument.
		/// </summary>
		private bool _isFirstPriceUpdate;
		/// <summary>
		/// Price formatting flags, taken from the instrument for a single position. They stay None
		/// for net positions and after Reset.
		/// </summary>
		private PriceFormatFlags _priceFormat;

		/// <summary>
		/// The properties object returned by ModuleCreateProperties, read once the designer code
		/// has run.
		/// </summary>
		private readonly ClosePositionModuleProperties _moduleProperties;

		private static ResourceHandler Resources => ClientStation.Resources;

		/// <summary>
		/// A position is closed only by Stop or Market orders. The PropertyChanged handler
		/// intersects this list with what the trade logic supports: if the logic offers Limit, Stop
		/// and Market, the selector shows Stop and Market, in the logic's order.
		/// </summary>
		private readonly OrderType[] _supportedOrderTypes = new[] { OrderType.Stop, OrderType.Market };

		/// <summary>
		/// Builds the designer controls first so the properties and the designed Size are in place
		/// before they are read.
		/// </summary>
		public StockClosePosition()
		{
			InitializeComponent();
			_moduleProperties = Properties as ClosePositionModuleProperties;

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;

			// The designed size becomes the starting preferred size. UpdatePreferredSize later
			// changes only its height.
			ModulePreferredSize = SizeMatters.FromSize(Size);
		}

		/// <summary>
		/// Unsubscribes each feed before disposing it, so no callback can reach a disposed module.
		/// Each field is set to null afterwards, so a second call skips those blocks.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeHelper.Dispose(ref components);
				if (_exchangeRateManager != null)
				{
					_exchangeRateManager.UnsubscribeAll(this);
					_exchangeRateManager.Dispose();
					_exchangeRateManager = null;
				}
				if (_exchangeRateCutPercentageManager != null)
				{
					_exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate -= ExchangeRateCutPercentageManager_CutPercentageChanged;
					_exchangeRateCutPercentageManager.Dispose();
					_exchangeRateCutPercentageManager = null;
				}
				DisposeHelper.Dispose(ref _tradeLogic);
				if (_positionsAndOrdersCache != null)
				{
					_positionsAndOrdersCache.UnsubscribeAll(this);
					_positionsAndOrdersCache = null;
				}
				if (_netOrderAlerter != null)
				{
					_netOrderAlerter.UserError -= NetOrderAlerterOnUserError;
					_netOrderAlerter.SomethingChanged -= NetOrderAlerterOnSomethingChanged;
					_netOrderAlerter.Dispose();
					_netOrderAlerter = null;
				}
			}

			base.Dispose(disposing);
		}

		protected override void ModuleInitialize()
		{
			try
			{
				// Both exchange-rate services are needed before any instrument is set, because
				// RefreshExchangeRates runs when the Instrument property changes.
				_exchangeRateManager = ServiceProvider.GetService<IExchangeRateManager>();
				_exchangeRateCutPercentageManager = ServiceProvider.GetService<IExchangeRateCutPercentageManager>();
				_exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate += ExchangeRateCutPercentageManager_CutPercentageChanged;

				_netOrderAlerter = new NetOrdersAlerter(ServiceProvider, true);
				_netOrderAlerter.SomethingChanged += NetOrderAlerterOnSomethingChanged;
				_netOrderAlerter.UserError += NetOrderAlerterOnUserError;

				// The trade logic starts in Trade mode, which matches tab 0 being selected in the
				// designer. The default buttons are set before the event handlers are attached.
				_tradeLogic = new StockTradeLogic(ServiceProvider, this);
				_tradeLogic.TradeMode = TradeMode.Trade;
				_tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
				_tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
				UpdateParentFormButtons();
				_tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
				_tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
				_tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
				_tradeLogic.UserMessage += TradeLogic_UserMessage;
				_tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
				_tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
				_tradeLogic.TradeObject.OrderPlaced += TradeObject_OrderPlaced;

				_positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();

				// Both price controls start with no instrument type or side. UpdateUIData fills
				// them once a position is loaded.
				UIHelper.SetupPriceControl(priceBidAsk, InstrumentTypes.None, MarketSide.None);
				UIHelper.SetupPriceControl(priceBidAskOrder, InstrumentTypes.None, MarketSide.None);

				// The module keeps going without an id. When neither id is valid and no refresh is
				// issued, cacheResult stays Failed, and a retrieval error is shown as well.
				if (!Parameters.IsPositionIdValid && !Parameters.IsNetPositionIdValid)
				{
					Log.Warn("StockClosePosition.ModuleInitialize() - No position or net position was specified.");

					ShellShowMessage(ClientStation.Strings.ErrorNoPositionSpecified, UserMessageType.Error);
				}

				// Picks the refresh by the parameters given: an account with a net position id
				// refreshes net positions; an account without one refreshes positions, looking
				// ahead for the position id; a client id, or else the connection's own client id,
				// refreshes positions only when a position id is valid. The data arrives later
				// through the callbacks passed in.
				CacheResult cacheResult = CacheResult.Failed;
				if (Parameters.IsAccountValid)
				{
					if (Parameters.IsNetPositionIdValid)
					{
						cacheResult = _positionsAndOrdersCache.RefreshNetPositionsList(Parameters.Account, PositionsAndOrdersCache_NetPositionsListUpdated, true);
					}
					else
					{
						cacheResult = _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account,
							PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId }, false);
					}
				}
				else if (Parameters.IsClientIdValid)
				{
					if (Parameters.IsPositionIdValid)
					{
						cacheResult = _positionsAndOrdersCache.RefreshPositionsList(Parameters.ClientId,
							PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId }, false);
					}
				}
				else
				{
					if (Parameters.IsPositionIdValid)
					{
						cacheResult = _positionsAndOrdersCache.RefreshPositionsList(ServerConnection.ClientId,
							PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId }, false);
					}
				}

				// Only the failure results are reported here. Any other result waits for the
				// callback to select the position.
				switch (cacheResult)
				{
					case CacheResult.Failed:
					case CacheResult.NotAuthorized:
					case CacheResult.NotConnected:
						ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
						Log.Warn("StockClosePosition: Unable to refresh position/net position list. Cache result = " + cacheResult);
						break;
				}

				// Copies the parameters into the properties so that DoAreEqual can compare this
				// module with another ticket.
				_moduleProperties.ImportParameters(Parameters);

				// The AAOP panel stays hidden until UpdateUIState finds an instrument that has
				// AAOP info.
				SetDockedPanelVisible(panelAaopInfo, false);

				// The order matters. Validation needs the trade logic as validator, and the UI
				// updates need the mappings and the collapsed information panels already in place.
				InitializeInformationPanel();
				InitializeValidation();
				UpdateUIData();
				UpdateUIState();

				// The wait cursor stays until a cache callback or a placed order sets it back to
				// Default.
				Cursor = Cursors.WaitCursor;
			}
			catch (Exception exception)
			{
				// Critical exceptions are rethrown. Any other failure is logged and shown, and the
				// module stays open partly initialized.
				if (Util.IsCriticalException(exception))
					throw;

				Log.Error("StockClosePosition.ModuleInitialize() - error initializing module.", exception);
				UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorInitializingModule1, ModuleItem.ModuleName), exception);
			}
		}

		/// <summary>
		/// Reacts to shell events: connection state enables or disables the whole module, and
		/// trading switches, safety settings, disclaimers and colour settings are passed on to the
		/// trade logic.
		/// </summary>
		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			switch (e.EventType)
			{
				case ClientStationEvent.ShellConnectedToServer:
					Enabled = true;
					break;
				case ClientStationEvent.ShellDisconnectedFromServer:
					Enabled = false;
					break;
				case ClientStationEvent.TradingEnabledDisabled:
					if (_tradeLogic != null)
						_tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
					UpdateUIData();
					break;
				case ClientStationEvent.TradingSafetySettingsUpdated:
					if (_tradeLogic != null)
						_tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
					break;
				// Disclaimer refreshes are skipped only when the event carries a rule that matches
				// neither the instrument's type nor its subtype. Event data that is not a rule
				// always refreshes.
				case ClientStationEvent.PreTradedeDisclaimersChanged:
					if (_tradeLogic == null || _tradeLogic.Instrument == null)
						break;
					var disclaimer = e.Data as PreTradeDisclaimerRule;
					if (disclaimer != null && !disclaimer.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) && !disclaimer.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
						break;
					_tradeLogic.PreTradedeDisclaimersChanged();
					break;
				case ClientStationEvent.Settings:
					// The setting name arrives as event data and is matched by its text.
					if (e.Data.ToString() == "UseSecondAlternativePriceColors")
						_tradeLogic.PriceColorSettingsChanged();
					break;
			}
		}

		protected override ModulePropertiesBase ModuleCreateProperties()
		{
			return new ClosePositionModuleProperties(this);
		}

		/// <summary>
		/// Focus goes to the trade tab's amount selector first, then to the order tab's. When both
		/// are disabled or hidden, no control gets focus.
		/// </summary>
		protected override Control GetControlToFocusOnCreation()
		{
			if (amountSelector.Enabled && amountSelector.Visible)
				return amountSelector;
			if (amountSelectorOrder.Enabled && amountSelectorOrder.Visible)
				return amountSelectorOrder;
			return null;
		}

		private void InitializeValidation()
		{
			validationProvider.Validator = _tradeLogic;
			UIHelper.InitializeValidationProvider(validationProvider);
			InitializeValidationMappings();
		}

		/// <summary>
		/// Routes validation errors by property name to the controls of the active tab. The empty
		/// key sends general errors to that tab's OK button. The mappings are cleared and rebuilt
		/// whenever TradeMode changes.
		/// </summary>
		private void InitializeValidationMappings()
		{
			if (_tradeLogic.TradeMode == TradeMode.Trade)
			{
				validationProvider.AddMapping("AllocationKey", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("Amount", amountSelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("MarketPrice", priceBidAsk, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
			}
			else
			{
				validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("AllocationKey", buttonOKOrder, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("Amount", amountSelectorOrder, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("MarketPrice", priceBidAskOrder, ErrorIconAlignment.MiddleLeft, 2);
				validationProvider.AddMapping("", buttonOKOrder, ErrorIconAlignment.MiddleLeft, 2);
			}
		}

		/// <summary>
		/// Both information panels start collapsed. The CollapsedChanged handlers then keep them in
		/// the same state.
		/// </summary>
		private void InitializeInformationPanel()
		{
			panelInfo.Collapsed = panelInfoOrder.Collapsed = true;
			infoDetails.SetToolTipProvider(ModuleToolTip);
			infoDetailsOrder.SetToolTipProvider(ModuleToolTip);
		}

		/// <summary>
		/// Shows a single BidAsk item when a position and a valid instrument are known, and an
		/// empty list otherwise. Either way the preferred size is recomputed, because the panel
		/// height can change.
		/// </summary>
		private void InitializeInformationControl(InformationDetailsControl details)
		{
			if ((!_positionData.IsValid && !_netPositionData.IsValid) || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid)
			{
				details.RemoveAllItems();
				UpdatePreferredSize();
				return;
			}

			details.SuspendLayout();
			try
			{
				// BeginChanges is paired with EndChanges in the finally block, so a failing
				// AddItem cannot leave the control stuck in change mode.
				details.BeginChanges();
				details.RemoveAllItems();

				details.AddItem("BidAsk", ClientStation.Strings.InformationItemBidAsk1, _tradeLogic.Instrument, true);
				details.SetVisibility("BidAsk", true);
			}
			finally
			{
				details.EndChanges();
			}

			details.ResumeLayout();
			UpdatePreferredSize();
		}

		/// <summary>
		/// Clears the instrument and position data ahead of a new selection or after a failure.
		/// Passing false keeps the net position data, which SelectNetPosition relies on to keep
		/// showing the summary for a net position with reserved positions.
		/// </summary>
		private void Reset(bool resetNetPositionData)
		{
			_tradeLogic.Instrument = null;
			_positionData.Reset();
			if (resetNetPositionData)
			{
				_netPositionData.Reset();
			}
			_priceFormat = PriceFormatFlags.None;
		}

		/// <summary>
		/// Refreshes displayed values in three stages. With no valid position, it clears the text
		/// boxes and information lists. With valid trade data, it computes estimated profit/loss,
		/// its tooltip and the cost for the active tab only. Price controls, slippage, button
		/// texts, tooltips and cost links are refreshed in every case.
		/// </summary>
		private void UpdateUIData()
		{
			if (!_positionData.IsValid && !_netPositionData.IsValid)
			{
				textBoxPositionSummary.Text = string.Empty;
				textBoxCostOrder.Text = textBoxCost.Text = string.Empty;
				textBoxEstProfitLossOrder.Text = textBoxEstProfitLoss.Text = string.Empty;

				InitializeInformationControl(infoDetails);
				InitializeInformationControl(infoDetailsOrder);
			}
			else if (_tradeLogic.IsTradeDataValid)
			{
				double estProfitLoss;
				double conversionRate;
				if (_tradeLogic.TradeMode == TradeMode.Trade)
				{
					// The cost follows the side of the closing trade: buy cost when buying back a
					// short, sell cost when selling a long.
					double cost = _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell;
					if (Parameters.IsNetPositionIdValid)
					{
						// For a net position the estimate also takes the amount and whether
						// remaining orders stay open (the cancel box unchecked). Changing either
						// changes the estimate.
						estProfitLoss = _netPositionData.CalculateProfitLoss(_tradeLogic.AccountObject,
							_tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice,
							cost,
							_tradeLogic.Instrument,
							_tradeLogic.Amount,
							!checkCancelOrdersAfterTrade.Checked, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out conversionRate);
					}
					else
					{
						// A single position is estimated as a whole, so no amount is passed.
						estProfitLoss = _positionData.CalculateProfitLoss(_tradeLogic.AccountObject,
							_tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice,
							cost,
							_tradeLogic.Instrument, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out conversionRate);
					}
					bool showDecimals = !CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode);
					if (!CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode))
					{
						estProfitLoss = Rounding.RoundToDecimals(estProfitLoss, 0);
					}
					textBoxEstProfitLoss.Text = Formatting.FormatCurrency(estProfitLoss, AccountBaseCurrencyCode, showDecimals);
					// Negative estimates are drawn in the negative text colour. Zero and positive
					// estimates use the normal window text colour.
					textBoxEstProfitLoss.ForeColor = (estProfitLoss < 0.0) ? Resources.GetColor(ColorType.NegativeText) : SystemColors.WindowText;
				}
				else
				{
					// In order mode the estimate uses the order type, both dealer prices, the
					// order price and the order cost instead of the quick-trade price.
					if (Parameters.IsNetPositionIdValid)
					{
						estProfitLoss = _netPositionData.CalculateProfitLoss(_tradeLogic.AccountObject,
							_tradeLogic.OrderType,
							_tradeLogic.DealerBidPrice,
							_tradeLogic.DealerAskPrice,
							_tradeLogic.OrderPrice,
							_tradeLogic.OrderCost,
							_tradeLogic.Instrument,
							_tradeLogic.Amount,
							!checkCancelOrdersAfterTradeOrder.Checked, 
							CurrentExchangeRateInstrumentToAccountRaw,
							CurrentExchangeRateInstrumentToAccountCutPercent,
							out conversionRate);
					}
					else
					{
						estProfitLoss = _positionData.CalculateProfitLoss(_tradeLogic.AccountObject,
							_tradeLogic.OrderType,
							_tradeLogic.DealerBidPrice,
							_tradeLogic.DealerAskPrice,
							_tradeLogic.OrderPrice,
							_tradeLogic.OrderCost,
							_tradeLogic.Instrument,
							CurrentExchangeRateInstrumentToAccountRaw,
							CurrentExchangeRateInstrumentToAccountCutPercent,
							out conversionRate);
					}
					bool showDecimals = !CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode);
					if (showDecimals)
					{
						estProfitLoss = Rounding.RoundToDecimals(estProfitLoss, 0);
					}
					textBoxEstProfitLossOrder.Text = Formatting.FormatCurrency(estProfitLoss, AccountBaseCurrencyCode, showDecimals);
					textBoxEstProfitLossOrder.ForeColor = (estProfitLoss < 0)
						? Resources.GetColor(ColorType.NegativeText)
						: SystemColors.WindowText;
				}

                // The conversion tooltip is built only when a rate is known and differs from 1.0.
                // When the two currencies match, the rate is 1.0 and the tooltip text stays empty,
                // which clears any earlier tooltip.
                var toolTipProfitLoss = new StringBuilder();
				if (!double.IsNaN(conversionRate) && conversionRate != 1.0)
				{
					// Profit wording is used only when the estimate is above zero. A zero estimate
					// gets the loss wording.
					if (estProfitLoss > 0)
					{
						toolTipProfitLoss.AppendFormat(ClientStation.Strings.TooltipProfitBaseCurrency1, Formatting.FormatPrice(conversionRate, 8));
					}
					else
					{
						toolTipProfitLoss.AppendFormat(ClientStation.Strings.TooltipLossBaseCurrency1, Formatting.FormatPrice(conversionRate, 8));
					}
					toolTipProfitLoss.Append("\n");

					// The added disclaimer depends on whether the account locks its conversion
					// rate.
					if (!_tradeLogic.AccountObject.IsLockingOfConversionRateEnabled)
					{
						toolTipProfitLoss.Append(ClientStation.Strings.ToolTipExchangeRateEODDisclaimerOpenPosition);
					}
					else
					{
						toolTipProfitLoss.Append(ClientStation.Strings.ToolTipExchangeRateLockingDisclaimerOpenPosition);
					}	
				}

				// Only the active tab's profit/loss box gets the tooltip. The other box keeps
				// whatever it had before.
				if (_tradeLogic.TradeMode == TradeMode.Trade)
				{
					UIHelper.SetToolTip(ModuleToolTip, textBoxEstProfitLoss, toolTipProfitLoss.ToString());
				}
				else
				{
					UIHelper.SetToolTip(ModuleToolTip, textBoxEstProfitLossOrder, toolTipProfitLoss.ToString());
				}

				// Cost is formatted in the instrument currency, while profit/loss uses the account
				// base currency.
				if (_tradeLogic.TradeMode == TradeMode.Trade)
				{
					double cost = _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell;
					textBoxCost.Text = Formatting.FormatCurrency(cost, InstrumentCurrencyCode);
				}
				else
				{
					textBoxCostOrder.Text = Formatting.FormatCurrency(_tradeLogic.OrderCost, InstrumentCurrencyCode);
				}
			}

			// Without an instrument the price stays NoPrice and the bid/ask information items are
			// left unchanged.
			Price price = Price.NoPrice;
			if (_tradeLogic.Instrument != null)
			{
				price = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
				infoDetails.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
					PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType),
					_tradeLogic.DealerAskPrice,
					PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType),
					false);
				infoDetailsOrder.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
					PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType),
					_tradeLogic.DealerAskPrice,
					PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType),
					false);
			}

			// Buying shows the ask movement and selling shows the bid movement, matching the price
			// the closing trade would use.
			PriceMovement priceMovement = _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.AskPriceMovement : _tradeLogic.BidPriceMovement;
			MarketSide pricesSide = Util.MarketSideFromBuySell(_tradeLogic.BuySell);
			// Both tabs' price controls get the same data, so switching tabs shows the same price
			// without waiting for a new update.
			UIHelper.UpdatePriceControlData(priceBidAsk, pricesSide, price, priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, _priceFormat,
				TradingState.NotAllowed, 0.0, _tradeLogic.Instrument != null);
			UIHelper.UpdatePriceControlData(priceBidAskOrder, pricesSide, price, priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, _priceFormat,
				TradingState.NotAllowed, 0.0, _tradeLogic.Instrument != null);
			// The last argument is true only when the trade logic supports both Market and Stop
			// orders.
			maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice, _tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Stop));

			UpdatePriceButtonText();

			UpdatePriceButtonTooltips();

			UpdateCostLabels();
		}

		/// <summary>
		/// Changes visibility and re-measures the module only when the state actually differs,
		/// which avoids needless layout passes.
		/// </summary>
		private void SetDockedPanelVisible(Panel panel, bool visible)
		{
			if (panel != null && panel.Visible != visible)
			{
				panel.Visible = visible;
				UpdatePreferredSize();
			}
		}

		/// <summary>
		/// Writes the summary line for a net or a single position. For a net position it also
		/// reports changes: a message appears only when an earlier non-empty summary differs from
		/// the new one and no other message is showing. A changed net position takes priority over
		/// changed net orders.
		/// </summary>
		private void UpdateTradeSummary(InstrumentData instrument, OpenNetPositionData prevNetPositionData)
		{
			if (_netPositionData.IsValid)
			{
				string positionText = _netPositionData.BuySell == BuySellType.Buy
					? ObmeTor.PublicStrings.LongPosition2
					: ObmeTor.PublicStrings.ShortPosition2;
				string formattedPositionText = string.Format(CultureInfo.CurrentCulture, positionText,
					Formatting.FormatAmount(_netPositionData.Amount), Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument));

				string formattedOrders;
				if (_netOrders == null)
				{
					// Until the alerter reports matching orders, both order amounts show as "...".
					formattedOrders = string.Format(CultureInfo.CurrentCulture, ObmeTor.PublicStrings.NetOrders2, "...", "...");
				}
				else
				{
					formattedOrders = string.Format(CultureInfo.CurrentCulture, ObmeTor.PublicStrings.NetOrders2, Formatting.FormatAmount(_netOrders.Long),
						Formatting.FormatAmount(_netOrders.Short));
				}

				string summaryText = string.Format(CultureInfo.CurrentCulture, Strings.StockCloseNetPositionSummary5,
						instrument.Symbol, _netPositionData.Account,
						instrument.Description, formattedPositionText, formattedOrders);
				// The first fill, when the box is still empty, never counts as a change, so
				// opening the ticket shows no change message.
				bool posChanged = textBoxPositionSummary.Text.Length > 0 && textBoxPositionSummary.Text != summaryText;
				textBoxPositionSummary.Text = summaryText;

				if (posChanged && !ShellIsShowingMessage())
				{
					if (prevNetPositionData != null && prevNetPositionData.IsValid && !prevNetPositionData.Equals(_netPositionData))
					{
						ShellShowMessage(ClientStation.Strings.PositionDetailsHaveChanged, UserMessageType.Information);
					}
					else if (_netOrdersChanged)
					{
						ShellShowMessage(ClientStation.Strings.NetOrderDetailsHaveChanged, UserMessageType.Information);
					}
				}
			}
			else
			{
				// The single-position summary has no order section. It names the position by its
				// id.
				string positionText = _positionData.BuySell == BuySellType.Buy
					? ObmeTor.PublicStrings.LongPosition3
					: ObmeTor.PublicStrings.ShortPosition3;
				string formattedPositionText = string.Format(CultureInfo.CurrentCulture, positionText,
					Formatting.FormatAmount(_positionData.Amount), _positionData.Instrument.Symbol, Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument));

				string summaryText = string.Format(CultureInfo.CurrentCulture, Strings.StockClosePositionSummary4,
						_positionData.PositionId, _positionData.Account,
						instrument.Description, formattedPositionText);
				textBoxPositionSummary.Text = summaryText;
			}
		}

		/// <summary>
		/// Updates enabled state and visibility between SuspendLayout and ResumeLayout(true), so
		/// the many panel changes cause a single layout pass.
		/// </summary>
		private void UpdateUIState()
		{
			SuspendLayout();

			if (_tradeLogic.IsTradePending)
			{
				Cursor = Cursors.WaitCursor;
			}
			else
			{
				Cursor = Cursors.Default;
			}

			// The slippage panel is shown when the logic supports max slippage, and can be
			// operated only when the logic also enables it.
			SetDockedPanelVisible(panelMaxSlippage, _tradeLogic.SupportsMaxSlippage);
			panelMaxSlippage.Enabled = _tradeLogic.SupportsMaxSlippage && _tradeLogic.EnableMaxSlippage;

			// The cancel-orders option applies only to net positions whose instrument supports
			// orders for the current trade subtype. The checkboxes are enabled only when the
			// alerter currently has orders.
			bool enableCancelOrders = Parameters.IsNetPositionIdValid &&
									  _tradeLogic.Instrument != null &&
									  _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType);
			SetDockedPanelVisible(panelCancelOrders, enableCancelOrders);
			SetDockedPanelVisible(panelCancelOrdersOrder, enableCancelOrders);
			checkCancelOrdersAfterTrade.Enabled = checkCancelOrdersAfterTradeOrder.Enabled = enableCancelOrders && _netOrderAlerter.Orders != null &&
                                                                                                _netOrderAlerter.Orders.Any();
			UIHelper.UpdatePriceControlsQuoteEnable(priceBidAsk, _tradeLogic.CanRequestQuote, _tradeLogic.CanCancelQuoteRequest, _tradeLogic.CanEnableQuickTrade,
				_tradeLogic.CanCancelEnableQuickTrade);
			// The order tab's price control never offers a quote request or quote cancel, only
			// enabling and cancelling order placement.
			UIHelper.UpdatePriceControlsQuoteEnable(priceBidAskOrder, false, false, _tradeLogic.CanEnableOrder,
				_tradeLogic.CanCancelEnableOrder);

			// In order mode for a net position the order inputs follow the net position data. In
			// every other case they follow the single-position data.
			bool orderParamsEnabled = (_tradeLogic.TradeMode == TradeMode.Order ? (Parameters.IsNetPositionIdValid ? _netPositionData.IsValid : _positionData.IsValid) : _positionData.IsValid);
			orderTypeSelector.Enabled = orderParamsEnabled;
			orderDurationSelector.Enabled = orderParamsEnabled;
			// A Market order has no price, so the price input is disabled for that type.
			priceUpDownOrderPrice.Enabled = orderParamsEnabled && (_tradeLogic.OrderType != OrderType.Market);
			// Only a net position has an editable amount. A single position closes its full
			// amount, which SelectPosition sets as both amount and maximum.
			amountSelectorOrder.Enabled = amountSelector.Enabled = Parameters.IsNetPositionIdValid && _netPositionData.IsValid;

			UpdateAaopInfoControl();
			UpdatePriceButtonText();
			UpdatePriceButtonTooltips();

			buttonOK.Enabled = _tradeLogic.CanQuickTrade(_tradeLogic.BuySell);
			buttonOKOrder.Enabled = _tradeLogic.CanPlaceOrder;

			ResumeLayout(true);
		}

		/// <summary>
		/// Labels both OK buttons. For a net position of 100, an amount of 40 reads as reducing the
		/// net position and an amount of 100 as squaring it. A single position always reads as
		/// placing an order.
		/// </summary>
		private void UpdateActionButtonText()
		{
			if (Parameters.IsNetPositionIdValid)
			{
				if (_tradeLogic.Amount < _netPositionData.Amount)
				{
					buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionReduceNetPosition;
				}
				else
				{
					buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionSquareNetPosition;
				}
			}
			else
			{
				buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionPlaceOrder;
			}
		}

		/// <summary>
		/// Updates only the active tab's price control. The inactive one keeps its last text until
		/// the mode changes. With no trade logic, both are reset.
		/// </summary>
		private void UpdatePriceButtonText()
		{
			if (_tradeLogic != null)
			{
				if (_tradeLogic.TradeMode == TradeMode.Trade)
				{
					UIHelper.UpdatePriceControlTexts(priceBidAsk, false, _tradeLogic.BuySell,
						_tradeLogic.CanQuickTrade(_tradeLogic.BuySell), _tradeLogic.SupportsDirectTrade(_tradeLogic.BuySell),
						_tradeLogic.UseMaxSlippage,
						_tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.MaxSlippageAdvancedTradeSellPrice : _tradeLogic.MaxSlippageAdvancedTradeBuyPrice,
						_tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)),
						_tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade,
						_tradeLogic.EnableMaxSlippage);
				}
				else
				{
					// In order mode the control shows the order price, with the Stop flag set when
					// the order type is Stop.
					UIHelper.UpdatePriceControlTexts(priceBidAskOrder, false, _tradeLogic.BuySell, _tradeLogic.CanPlaceOrderInRelatedToPositionMode, false,
						_tradeLogic.OrderType == OrderType.Stop, _tradeLogic.OrderPrice, _tradeLogic.Instrument, true, _tradeLogic.CanEnableOrder || _tradeLogic.CanCancelEnableOrder,
						true);
				}
			}
			else
			{
				UIHelper.ResetPriceControlTexts(priceBidAsk);
				UIHelper.ResetPriceControlTexts(priceBidAskOrder);
			}
		}

		/// <summary>
		/// Sets the OK button tooltip for the active tab and the source tooltip on both BidAsk
		/// items. Without an instrument, all four are cleared.
		/// </summary>
		private void UpdatePriceButtonTooltips()
		{
			if (_tradeLogic != null && _tradeLogic.Instrument != null)
			{
				if (_tradeLogic.TradeMode == TradeMode.Trade)
				{
					UIHelper.SetToolTip(ModuleToolTip, buttonOK, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanQuickTrade(_tradeLogic.BuySell), _tradeLogic.Instrument,
						_tradeLogic.CanDirectTrade(_tradeLogic.BuySell) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)), false, false));
				}
				else
				{
					UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanPlaceOrderInRelatedToPositionMode, _tradeLogic.Instrument,
						_tradeLogic.GetOrderParameters(), false, false));
				}
				// Newlines are removed from the source tooltip so it shows as one line in the
				// information item.
				string tooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty);
				infoDetails.SetToolTip("BidAsk", tooltip);
				infoDetailsOrder.SetToolTip("BidAsk", tooltip);

			}
			else
			{
				UIHelper.SetToolTip(ModuleToolTip, buttonOK, null);
				UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, null);
				infoDetails.SetToolTip("BidAsk", string.Empty);
				infoDetailsOrder.SetToolTip("BidAsk", string.Empty);
			}
		}

		/// <summary>
		/// Runs its body once per instrument, after the first valid price on the trade side (ask
		/// for a buy, bid for a sell). The flag stays set while no such price exists, so later
		/// calls retry.
		/// </summary>
		private void UpdateTradeMode()
		{
			if (_isFirstPriceUpdate)
			{
				if (_tradeLogic.HasValidPrice(_tradeLogic.BuySell == BuySellType.Buy ? MarketSide.Ask : MarketSide.Bid))
				{
					// Switches from the trade tab to the order tab when the side has no tradable
					// price and neither of its two advanced-order prices is available. Behind or
					// over-bid are checked for a buy, around or under-ask for a sell. The switch
					// sets TradeMode through SelectedIndexChanged.
					if (tabControlTradeType.SelectedIndex == 0 && tabControlTradeType.Contains(tabPageOrder))
					{
						if ((_tradeLogic.BuySell == BuySellType.Buy && !_tradeLogic.GetHasTradablePrice(_tradeLogic.BuySell)
															&& !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.Behind)
															&& !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.ImOverBid)) ||
						    (_tradeLogic.BuySell == BuySellType.Sell && !_tradeLogic.GetHasTradablePrice(_tradeLogic.BuySell)
															&& !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.Around)
															&& !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.ImUnderAsk)))
						{
							tabControlTradeType.SelectedIndex = 1;
						}
					}
					CheckRelatedOrdersWhenClosingPositions();
					_isFirstPriceUpdate = false;
				}
			}
		}

		/// <summary>
		/// Sums the heights of the visible panels on the active tab plus the tab header and applies
		/// the result to the tab page, the tab control and the module's preferred height. The width
		/// is left unchanged. It does nothing while the module is hidden or before the trade logic
		/// exists.
		/// </summary>
		private void UpdatePreferredSize()
		{
			if (!Visible || _tradeLogic == null)
				return;

			// tab page trade size
			int tabSize = 0;
			// The header allowance is twice the vertical padding plus item height plus vertical
			// margin, minus 4. For padding Y 3, item height 18 and margin 6 that gives 6 + 18 + 6
			// - 4 = 26.
			tabSize += 2 * (tabControlTradeType.Padding.Y);
			tabSize += tabControlTradeType.ItemSize.Height;
			tabSize += tabControlTradeType.Margin.Vertical;
			tabSize -= 4;

			int tabPageTradeHeight = 0;
			if (_tradeLogic.TradeMode == TradeMode.Trade)
			{
				if (panelCost.Visible)
					tabPageTradeHeight += panelCost.Height;
				if (panelProfitLoss.Visible)
					tabPageTradeHeight += panelProfitLoss.Height;
				if (panelAmount.Visible)
					tabPageTradeHeight += panelAmount.Height;
				
				// The main price panel and the buttons always count. The other panels count only
				// while visible.
				tabPageTradeHeight += panelMain.Height;
				if (panelMaxSlippage.Visible)
					tabPageTradeHeight += panelMaxSlippage.Height;
				if (panelCancelOrders.Visible)
					tabPageTradeHeight += panelCancelOrders.Height;

				tabPageTradeHeight += panelButtons.Height;
				if (panelInfo.Visible)
					tabPageTradeHeight += panelInfo.Height;

				tabPageTrade.Size = new Size(tabPageTrade.Size.Width, tabPageTradeHeight);
			}

			if (_tradeLogic.TradeMode == TradeMode.Order)
			{
				if (panelCostOrder.Visible)
					tabPageTradeHeight += panelCostOrder.Height;
				if (panelProfitLossOrder.Visible)
					tabPageTradeHeight += panelProfitLossOrder.Height;
				if (panelAmountOrder.Visible)
					tabPageTradeHeight += panelAmountOrder.Height;
				
				tabPageTradeHeight += panelOrderInput.Height;
				tabPageTradeHeight += panelMainOrder.Height;
				if (panelCancelOrdersOrder.Visible)
					tabPageTradeHeight += panelCancelOrdersOrder.Height;
				
				tabPageTradeHeight += panelButtonsOrder.Height;
				if (panelInfoOrder.Visible)
					tabPageTradeHeight += panelInfoOrder.Height;

				// The order page takes the trade page's width so both pages stay the same width.
				tabPageOrder.Size = new Size(tabPageTrade.Size.Width, tabPageTradeHeight);
			}

			tabSize += tabPageTradeHeight;

			tabControlTradeType.Size = new Size(tabControlTradeType.Size.Width, tabSize);

			// outer width/height
			int height = panelTop.Height;
			height += tabControlTradeType.Size.Height;

			if (panelAaopInfo.Visible)
				height += panelAaopInfo.Height;

			ModulePreferredSize = new ModuleSize(ModulePreferredSize.Width, height);
		}

		private void UpdateAaopInfoControl()
		{
			// Visibility is set directly here rather than through SetDockedPanelVisible, so this
			// call does not recompute the preferred size.
			bool visible = panelAaopInfo.Visible = _tradeLogic.Instrument != null && _tradeLogic.Instrument.AaopInfo != null;
			if (visible)
			{
				aaopInfoControl.SetAaopInfo(_tradeLogic.Instrument.AaopInfo);
			}
			else
			{
				aaopInfoControl.ResetAaopInfo();
			}
		}

		/// <summary>
		/// Warns about orders tied to the position being closed. Nothing happens while another
		/// message is showing, so the warning never replaces it.
		/// </summary>
		private void CheckRelatedOrdersWhenClosingPositions()
		{
			if (ShellIsShowingMessage())
				return;

			if (Parameters.IsNetPositionIdValid)
			{
				if (_netOrderAlerter.Orders != null && _netOrderAlerter.Orders.Any())
				{
					ShellShowMessage(ClientStation.Strings.ErrorNetPositionHasRelatedOrders, UserMessageType.Warning);
				}
			}
			else if (Parameters.IsPositionIdValid)
			{
				// For a single position the trade logic is asked only when a trade price of known
				// type exists or the ticket is in order mode.
				Price price = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
				if ((_tradeLogic.IsTradeDataValid && (price.Type != PriceType.Unknown)) ||
					(_tradeLogic.TradeMode == TradeMode.Order))
				{
					if (!_tradeLogic.CheckRelatedOrdersWhenClosingPositions(out var message))
					{
						ShellShowMessage(message, UserMessageType.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Loads a position into _positionData and says whether it can be closed. The lookup goes
		/// by account when one is given and by client id otherwise. The message follows this order:
		/// server error text, unknown position, unsupported instrument type, closed position.
		/// </summary>
		private bool FindAndValidatePosition(int positionId, string accountId, int clientId, out string message)
		{
			message = string.Empty;
			int error = 0;
			bool valid;

			_positionData.Reset();
			try
			{
				PositionInfo position;
				if (!string.IsNullOrEmpty(accountId))
				{
					position = _positionsAndOrdersCache.GetPositionInfo(positionId, accountId, out error);
				}
				else
				{
					position = _positionsAndOrdersCache.GetPositionInfo(positionId, clientId, out error);
				}

				// Position data and the trade logic's related position are set only when the
				// server reports no error.
				if (error == 0)
				{
					_positionData.Update(position);
					_tradeLogic.RelatedPosition = position;
				}
			}
			catch (Exception ex)
			{
				// Non-critical exceptions are logged and swallowed. Since the error stays 0 and
				// the data stays reset, the result becomes the unknown-position message.
				if (Util.IsCriticalException(ex))
					throw;

				Log.Error("StockClosePosition.FindAndValidatePosition() - failed to get position data", ex);
			}

			valid = _positionData.IsValid;
			if (error != 0)
			{
				message = UIHelper.GetServerErrorCodeText(error);
			}
			else if (!_positionData.IsValid)
				message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownPosition1, positionId);
			else if (!IsSupportedInstrumentType(_positionData.Instrument.Type))
			{
				message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
				valid = false;
			}
			else if (!_positionData.IsOpen)
			{
				message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosed1, positionId);
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Selects a single position and sets up the trade logic to close it. Each failed check
		/// throws a ClientStationException, which the handler below turns into a reset, a cleared
		/// UI and an error message. UpdateUIState runs on success and on failure.
		/// </summary>
		private void SelectPosition(int openPositionId, string accountId, int clientId)
		{
			Reset(true);
			try
			{
				if (!FindAndValidatePosition(openPositionId, accountId, clientId, out var errorMessage))
				{
					throw new ClientStationException(errorMessage);
				}

				if (!_tradeLogic.IsSupportedInstrumentType(_positionData.Instrument.Type))
				{
					throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
				}

				InstrumentData instrument = Shell.Instruments.GetInstrument(_positionData.Instrument);
				if (!instrument.IsValid)
				{
					throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
				}

				// The instrument type must allow a position-close relation among its order
				// relation flags. Otherwise closing is refused.
				if (((instrument.GetInstrumentTypeOrderRelationTypes() & OrderRelationTypes.PositionClose) == 0)
				)
				{
					throw new ClientStationException(ClientStation.Strings.ErrorClosePositionNotSupported);
				}

				_priceFormat = PriceAid.GetFormatFlagsFromInstrumentData(instrument);

				UpdateTradeSummary(instrument, null);
				// The maximum is set before the trade logic amount, so the full position amount
				// fits the selectors when the amount is echoed back.
				amountSelectorOrder.Maximum = amountSelector.Maximum = _positionData.Amount;

				try
				{
					// Setting the properties between BeginInit and EndInit applies them as one
					// batch. EndInit is in the finally block so a failing setter cannot leave the
					// logic in init mode.
					_tradeLogic.BeginInit();
					_tradeLogic.Account = _positionData.Account;
					_tradeLogic.Instrument = instrument;
					_tradeLogic.Amount = _positionData.Amount;
					// The closing trade takes the opposite side: a long position of 500 gives a
					// sell of 500.
					_tradeLogic.BuySell = TradeHelper.OppositeBuySell(_positionData.BuySell);
					_tradeLogic.SingleSidedTicket = true;

					_tradeLogic.ClosePositionId = _positionData.PositionId;
					_tradeLogic.RelatedPosition = _positionData.PositionInfo;

					// for order-mode only
					if (_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser)
					{
						_tradeLogic.OrderType = OrderType.Market;
						if (_tradeLogic.IsSupportedOrderDuration(DurationType.GoodTillCancel))
						{
							_tradeLogic.OrderDuration = new OrderDuration(DurationType.GoodTillCancel, _tradeLogic.OrderDuration.ExpiryDate);
						}
					}
				}
				finally
				{
					_tradeLogic.EndInit();
				}
			}
			catch (ClientStationException ex)
			{
				Log.Warn("StockClosePosition.SelectPosition - cannot select position: '" + openPositionId.ToString(CultureInfo.InvariantCulture) + "'", ex);

				Reset(true);
				UpdateUIData();

				ShellShowMessage(ex.Message, UserMessageType.Error);
			}
			catch (ArgumentException ex)
			{
				Log.Error("StockClosePosition.SelectPosition() - error looking up position", ex);

				Reset(true);
				UpdateUIData();

				// An ArgumentException with an empty message falls back to a generic message that
				// names the position id.
				if (!string.IsNullOrEmpty(ex.Message))
				{
					ShellShowMessage(ex.Message, UserMessageType.Error);
				}
				else
				{
					ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId), UserMessageType.Error);
				}
			}

			UpdateUIState();
		}

		private static bool IsSupportedInstrumentType(InstrumentTypes instrumentType) => instrumentType == InstrumentTypes.Stock;

		/// <summary>
		/// Loads a net position by id from the account's net position list, filtered to the
		/// instrument types the trade logic supports. Net positions have no closed check, only the
		/// unknown and unsupported-type checks.
		/// </summary>
		private bool FindAndValidateNetPosition(string netPositionId, string accountId, out string message)
		{
			message = string.Empty;
			int error = 0;
			bool valid;

			try
			{
				NetPositionInfoList netPositionInfoList = _positionsAndOrdersCache.GetNetPositionInfoList(accountId, null, _tradeLogic.SupportedInstrumentTypes, out error);
				if (netPositionInfoList != null)
				{
					NetPositionInfo netPosition = netPositionInfoList.Find(o => o.NetPositionId == netPositionId);

					_netPositionData.Update(netPosition);
				}
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
					throw;

				Log.Error("StockClosePosition.FindAndValidateNetPosition() - failed to get net position data", ex);
			}

			valid = _netPositionData.IsValid;
			if (error != 0)
			{
				message = UIHelper.GetServerErrorCodeText(error);
			}
			else if (!_netPositionData.IsValid)
				message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, netPositionId);
			else if (!IsSupportedInstrumentType(_netPositionData.Instrument.Type))
			{
				message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Selects a net position and sets up the trade logic to close it. A copy of the previous
		/// data is taken first so that UpdateTradeSummary can tell when the net position changed.
		/// </summary>
		private void SelectNetPosition(string netPositionId, string accountId)
		{
			OpenNetPositionData prevNetPositionData = new OpenNetPositionData(_netPositionData);
			_netPositionData.Reset();
			try
			{
				if (!FindAndValidateNetPosition(netPositionId, accountId, out var errorMessage))
				{
					throw new ClientStationException(errorMessage);
				}

				if (!_tradeLogic.IsSupportedInstrumentType(_netPositionData.Instrument.Type))
				{
					throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
				}

				InstrumentData instrument = Shell.Instruments.GetInstrument(_netPositionData.Instrument);
				if (!instrument.IsValid)
				{
					throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
				}

				_priceFormat = PriceFormatFlags.None;

				UpdateTradeSummary(instrument, prevNetPositionData);
				amountSelectorOrder.Maximum = amountSelector.Maximum = _netPositionData.Amount;

				// When reserved positions are present, the summary stays visible but the trade
				// logic is not configured. The early return skips the UpdateUIState call at the
				// end of this method.
				if (_netPositionData.ContainsReservedPositions)
				{
					Reset(false);
					ShellShowMessage(ClientStation.Strings.ReservedPositionsError, UserMessageType.Error);
					return;
				}

				try
				{
					_tradeLogic.BeginInit();
					_tradeLogic.Account = _netPositionData.Account;
					_tradeLogic.Instrument = instrument;
					// Only net positions accept decimal amounts.
					_tradeLogic.AllowDecimalAmount = true;
					_tradeLogic.Amount = _netPositionData.Amount;
					// The trade logic gets the net amount signed by the position side, together
					// with its average open price.
					_tradeLogic.NetPosition = new NetPosition(AmountHelper.SignedAmount(_netPositionData.Amount, _netPositionData.BuySell), _netPositionData.AverageOpenPrice);
					_tradeLogic.BuySell = TradeHelper.OppositeBuySell(_netPositionData.BuySell);
					_tradeLogic.SingleSidedTicket = true;

					// for order-mode only
					if (_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser)
					{
						_tradeLogic.OrderType = OrderType.Market;
						if (_tradeLogic.IsSupportedOrderDuration(DurationType.GoodTillCancel))
						{
							_tradeLogic.OrderDuration = new OrderDuration(DurationType.GoodTillCancel, _tradeLogic.OrderDuration.ExpiryDate);
						}
					}
				}
				finally
				{
					_tradeLogic.EndInit();
				}
			}
			catch (ClientStationException ex)
			{
				Log.Warn("StockClosePosition.SelectNetPosition - cannot select net position: '" + netPositionId.ToString(CultureInfo.InvariantCulture) + "'", ex);

				Reset(true);
				UpdateUIData();

				ShellShowMessage(ex.Message, UserMessageType.Error);
			}
			catch (ArgumentException ex)
			{
				Log.Error("StockClosePosition.SelectNetPosition() - error looking up net position", ex);

				Reset(true);
				UpdateUIData();

				ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, netPositionId), UserMessageType.Error);
			}

			UpdateUIState();
		}

		private void ShowUserMessage(MessageEventArgs e)
		{
			// An unknown message type is passed on as None, which shows no icon.
			UserMessageType messageType = UserMessageType.None;
			switch (e.MessageType)
			{
				case MessageType.Information:
					messageType = UserMessageType.Information;
					break;
				case MessageType.Warning:
					messageType = UserMessageType.Warning;
					break;
				case MessageType.Error:
					messageType = UserMessageType.Error;
					break;
			}

			// Shows the trade logic's message text with the mapped icon type.
			ShellShowMessage(e.Text, messageType);
		}

		/// <summary>
		/// Points Enter and Escape at the active tab's OK and Cancel buttons. Nothing is done until
		/// the module sits in a form and the trade logic exists.
		/// </summary>
		private void UpdateParentFormButtons()
		{
			if (ParentForm == null || _tradeLogic == null)
				return;

			if (_tradeLogic.TradeMode == TradeMode.Trade)
			{
				ParentForm.AcceptButton = buttonOK;
				ParentForm.CancelButton = buttonCancel;
			}
			else if (_tradeLogic.TradeMode == TradeMode.Order)
			{
				ParentForm.AcceptButton = buttonOKOrder;
				ParentForm.CancelButton = buttonCancelOrder;
			}
		}

		/// <summary>
		/// Resets the conversion inputs and subscribes to the needed rate feed. With equal
		/// currencies the rate is fixed at 1.0, the cut at 0, and the subscription list is empty.
		/// Otherwise both are NaN until the feeds answer.
		/// </summary>
		private void RefreshExchangeRates()
		{
			HashSet<CurrencyPair> pairList = new HashSet<CurrencyPair>();
			HashSet<ExchangeRateCutRequest> requests = new HashSet<ExchangeRateCutRequest>();

			if (InstrumentCurrencyCode == AccountBaseCurrencyCode)
			{
				CurrentExchangeRateInstrumentToAccountRaw = 1.0;
				CurrentExchangeRateInstrumentToAccountCutPercent = 0.0;
			}
			else
			{
				CurrentExchangeRateInstrumentToAccountRaw = double.NaN;
				CurrentExchangeRateInstrumentToAccountCutPercent = double.NaN;

				CurrencyPair instr2acc = new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode);
				if (!string.IsNullOrEmpty(instr2acc.ToString()))
					pairList.Add(instr2acc);

				// Cut percentages are requested only when the account has a non-zero cut profile
				// and an instrument is known.
				if (_tradeLogic.AccountObject.CurrencyCutProfileId != 0 && _tradeLogic.Instrument != null)
				{
					requests.Add(new ExchangeRateCutRequest
					{
						CurrencyPair = instr2acc,
						CurrencyCutProfileId = _tradeLogic.AccountObject.CurrencyCutProfileId,
                        ContractTypeOfPosition = InstrumentData.GetContractType(_tradeLogic.Instrument.Type)
                    });
					_exchangeRateCutPercentageManager.RequestExchangeRateCutPercentages(requests);
				}
			}
			// Subscribes to the whole list of pairs in one call, which may be an empty list.
			_exchangeRateManager.SubscribeList(ExchangeRateManager_PriceChanged, pairList);
		}

		/// <summary>
		/// Takes the currency from the instrument first, then from the first related position of a
		/// net position, then from the single position. It is null when none of these is available.
		/// </summary>
		private string InstrumentCurrencyCode
		{
			get
			{
				if (_tradeLogic.Instrument != null)
					return _tradeLogic.Instrument.Currency;
				if (Parameters.IsNetPositionIdValid && _netPositionData.IsValid && _netPositionData.RelatedPositions != null)
				{
					return _netPositionData.RelatedPositions[0].CurrencyCode;
				}
				if (Parameters.IsPositionIdValid && _positionData.IsValid)
				{
					return _positionData.PositionInfo.CurrencyCode;
				}
				return null;
			}
		}
		private string AccountBaseCurrencyCode => _tradeLogic.AccountObject.BaseCurrency;

		/// <summary>
		/// The cost links work only with a valid instrument, a non-empty account and a registered
		/// trading-conditions report module, which Cost_LinkClicked launches.
		/// </summary>
		private void UpdateCostLabels()
		{
			labelCostOrder.Enabled = labelCost.Enabled = _tradeLogic != null && _tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid
			                                             && !string.IsNullOrEmpty(_tradeLogic.Account)
			                                             && Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null) != null;
		}

		#region Helper events

		/// <summary>
		/// Keeps _netOrders in step with the alerter. Data that does not match the current
		/// instrument and account, or an instrument without order support, counts as no orders.
		/// </summary>
		private void NetOrderAlerterOnSomethingChanged(object sender,
			InstrumentAlerterEventArgs<Dalneza.FrontEnd.ClientStation.Netting.NetOrdersDetails,
				Dalneza.Mits2.Communication.Clients.InstrumentContract> eventArgs)
		{
			// Without a usable instrument or account, the orders are cleared and only the to-cover
			// amounts are refreshed.
			if (_tradeLogic == null || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid || _tradeLogic.Account == null)
			{
				_netOrders = null;
				PopulateToCover();
				return;
			}

			NetOrders netOrders;
			if (NetOrdersAlerter.NetOrdersMatches(eventArgs.Data, _tradeLogic.Instrument, null, _tradeLogic.Account) && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
			{
				netOrders = eventArgs.Data.NetOrders;
			}
			else
			{
				netOrders = null;
			}

			// The change flag is computed before the field is overwritten. A change from or to
			// null never counts as a change.
			_netOrdersChanged = (_netOrders != null && netOrders != null && (_netOrders.Long != netOrders.Long || _netOrders.Short != netOrders.Short));

			_netOrders = netOrders;

			// The current net data is passed as the previous data, so this path can raise only the
			// net-orders-changed message, never the position-changed one.
			UpdateTradeSummary(_tradeLogic.Instrument, _netPositionData);
			PopulateToCover();
			CheckRelatedOrdersWhenClosingPositions();
		}

		/// <summary>
		/// Sets the to-cover amount on both selectors: the net orders' to-cover value plus the net
		/// position amount. For example, -30 plus 100 gives 70. With no net orders it is NaN.
		/// </summary>
		private void PopulateToCover()
		{
			double toCover;
			if (_netOrders == null || amountSelector.NetPositionAmount == double.NaN)
			{
				toCover = double.NaN;
			}
			else
			{
				toCover = _netOrders.ToCover + amountSelector.NetPositionAmount;
			}

			amountSelectorOrder.ToCoverAmount = amountSelector.ToCoverAmount = toCover;
		}

		private void NetOrderAlerterOnUserError(object sender, ErrorMessageEventArgs e)
		{
			ShellShowMessage(e.Message, UserMessageType.Error);
		}

		/// <summary>
		/// Answers a positions-list refresh. For a net position it rebuilds the constituent
		/// positions and reselects only when something changed. For a single position it retries a
		/// selection that has not happened yet or checks the loaded one again. It ends the wait
		/// cursor in all cases.
		/// </summary>
		private void PositionsAndOrdersCache_PositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (Parameters.IsNetPositionIdValid && _netPositionData.IsValid)
            {
                PositionInfoList list = _positionsAndOrdersCache.GetPositionInfoList(_netPositionData.Account,
                    _netPositionData.Instrument.Symbol, _netPositionData.Instrument.Type, out var extErr);

                bool netPosContainsRelatedOrders = false;
                bool netPosContainsReservedPositions = false;
                // The related-order and reserved flags are combined across every position in the
                // net position. One position with either flag is enough.
                foreach (PositionInfo pos in list)
                {
                    if (pos.NetPositionId == _netPositionData.NetPositionId)
                    {
                        netPosContainsRelatedOrders = netPosContainsRelatedOrders || pos.RelatedOrderId > 0 || pos.SecondRelatedOrderId > 0;
                        netPosContainsReservedPositions = netPosContainsReservedPositions || pos.TradeMakerId > 0;
                    }
                }

                // The constituent positions are kept in execution-time order, so an unchanged set
                // compares as equivalent and causes no reselect.
                PositionInfoList relatedPositions = new PositionInfoList(from p in list
                                                                         where p.NetPositionId == _netPositionData.NetPositionId
                                                                         orderby p.ExecutionTime
                                                                         select p, true);

                bool changed = _netPositionData.ContainsRelatedOrders != netPosContainsRelatedOrders || _netPositionData.ContainsReservedPositions != netPosContainsReservedPositions ||
                    !Algorithms.AreEquivalent(_netPositionData.RelatedPositions, relatedPositions);
                if (changed)
                {
                    _netPositionData.ContainsRelatedOrders = netPosContainsRelatedOrders;
                    _netPositionData.ContainsReservedPositions = netPosContainsReservedPositions;
                    _netPositionData.RelatedPositions = relatedPositions;

                    SelectNetPosition(_netPositionData.NetPositionId, _netPositionData.Account);

                    UpdateUIData();
                }
            }
            else if (Parameters.IsPositionIdValid)
            {
                // A position id of 0 means no position has loaded yet. The selection is retried
                // with the account, or with an empty account so that the lookup goes by client id.
                if (_positionData.PositionId == 0)
                {
                    // retry updating position data
                    if (Parameters.IsPositionIdValid)
                    {
                        SelectPosition(Parameters.PositionId, Parameters.IsAccountValid ? Parameters.Account : "",
                            Parameters.IsClientIdValid ? Parameters.ClientId : ServerConnection.ClientId);
                    }
                }
                else
                {
                    // A position that has since closed or disappeared resets the ticket and shows
                    // the error.
                    if (!FindAndValidatePosition(_positionData.PositionId, _positionData.Account, -1, out string errorMessage))
                    {
                        Reset(true);

                        ShellShowMessage(errorMessage, UserMessageType.Error);

                        UpdateUIData();
                        UpdateUIState();
                    }
                }
                CheckRelatedOrdersWhenClosingPositions();
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Answers a net-positions refresh by reselecting the net position from the new list. When
        /// it is valid, a positions-list refresh follows to load the constituent positions through
        /// the other callback.
        /// </summary>
        private void PositionsAndOrdersCache_NetPositionsListUpdated(object sender, CacheUpdatedEventArgs e)
		{
            if (Parameters.IsNetPositionIdValid)
            {
                // always refresh list
                SelectNetPosition(Parameters.NetPositionId, Parameters.Account);
                
                if (_netPositionData.IsValid)
                {
                    CacheResult cacheResult = _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account, PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { AccountId = Parameters.Account }, false);
                    switch (cacheResult)
                    {
                        case CacheResult.Failed:
                        case CacheResult.NotAuthorized:
                        case CacheResult.NotConnected:
                            ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
                            Log.Warn("StockClosePosition: Unable to refresh position list. Cache result = " + cacheResult);
                            break;
                    }
                }
            }
			else
			{
                // Without a net position id there is nothing to select, so the ticket is cleared
                // with an unknown net position error.
                string errorMessage = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, Parameters.NetPositionId);

                Reset(true);

                ShellShowMessage(errorMessage, UserMessageType.Error);

                UpdateUIData();
                UpdateUIState();
            }

			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Button texts are left alone while a trade is pending. Values and the one-time tab check
		/// are refreshed on every data update.
		/// </summary>
		private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
		{
			if (!_tradeLogic.IsTradePending)
			{
				UpdateActionButtonText();
			}

			UpdateUIData();

			UpdateTradeMode();
		}

		/// <summary>
		/// Refreshes state and texts. Button text and the tab check wait until no trade is pending.
		/// </summary>
		private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
		{
			UpdateUIState();

			UpdatePriceButtonText();
			UpdatePriceButtonTooltips();

			if (!_tradeLogic.IsTradePending)
			{
				UpdateActionButtonText();

				UpdateTradeMode();
			}
		}

		private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// The validation mappings, default buttons, price texts and size all depend on the
				// tab, so they are refreshed together.
				case TradeLogic.PropertyNameTradeMode:
					validationProvider.ClearMapping();
					InitializeValidationMappings();
					UpdateParentFormButtons();
					UpdateUIData();
					UpdatePreferredSize();
					break;

				case TradeLogic.PropertyNameInstrument:
					// A new instrument re-enables the one-time check made on the first usable price.
					_isFirstPriceUpdate = true;
					// The order price input is set up for the new instrument's price format.
					UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogic.Instrument, false);
					InitializeInformationControl(infoDetails);
					InitializeInformationControl(infoDetailsOrder);
					// The net-order subscription follows the instrument contract and account, so
					// both Instrument and Account changes renew it and the exchange rates.
					_netOrderAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);
					RefreshExchangeRates();
					break;

				case TradeLogic.PropertyNameAccount:
					_netOrderAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);
					RefreshExchangeRates();
					break;

				case TradeLogic.PropertyNameAmount:
					// Both selectors show the same amount, so switching tabs keeps the entered
					// value.
					amountSelectorOrder.Amount = amountSelector.Amount = _tradeLogic.Amount;
					UpdateActionButtonText();
					break;

				case TradeLogic.PropertyNameNetPosition:
					// The net position amount is NaN when there is no net position, which also
					// makes the to-cover amount NaN.
					amountSelectorOrder.NetPositionAmount = amountSelector.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
					PopulateToCover();
					break;

				// A position is closed by a stop or a market order only.
				case TradeLogic.PropertyNameSupportedOrderTypes:
					orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes.Intersect(_supportedOrderTypes).ToArray();
					orderTypeSelector.OrderType = _tradeLogic.OrderType;
					break;

				case TradeLogic.PropertyNameOrderType:
					orderTypeSelector.OrderType = _tradeLogic.OrderType;
					break;

				case TradeLogic.PropertyNameSupportedOrderDurations:
				case TradeLogic.PropertyNameSupportedOrderDurationPeriodEndDateTimes:
				case TradeLogic.PropertyNameOrderDuration:
					TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
					break;

				case TradeLogic.PropertyNameOrderPrice:
					priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
					break;

				case TradeLogic.PropertyNameUseMaxSlippage:
					maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
					break;

				case TradeLogic.PropertyNameMaxSlippageFormat:
				case TradeLogic.PropertyNameMaxSlippageValue:
					maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
					break;
			}
		}

		/// <summary>
		/// Finishes after an order is placed. It announces the position selection, launches a
		/// cancel of the remaining net orders when the active tab's box is checked, and closes the
		/// module.
		/// </summary>
		private void TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
		{
			Cursor = Cursors.Default;

			if (Parameters.IsPositionIdsValid)
			{
				Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SelectPosition, Parameters.PositionId));
			}

			if ((_tradeLogic.TradeMode == TradeMode.Trade && checkCancelOrdersAfterTrade.Checked) ||
				(_tradeLogic.TradeMode == TradeMode.Order && checkCancelOrdersAfterTradeOrder.Checked))
			{
				ModuleParameters parameters = new ModuleParameters
				{
					Account = e.Account
				};

				// The just-placed order is left out: with orders 11, 12 and 13 and placed order
				// 12, only 11 and 13 are passed on.
				foreach (OrderInfo orderInfo in _netOrderAlerter.Orders)
				{
					// exclude filled order
					if (orderInfo.OrderId != e.OrderId)
						parameters.OrderIds.Add(orderInfo.OrderId);
				}

				Shell.LaunchModule("Trade.All.CancelOrders", parameters, LaunchState.Normal, ModuleStatistics);
			}

			ShellKillMe();
		}

		private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
		{
			ShowUserMessage(e);
		}

		private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			TradeUIHelper.ShowOrderApprovalDialog(this, e);
		}


		private void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
		}

		/// <summary>
		/// Only the instrument-to-account pair counts. The UI is refreshed only when the mid rate
		/// actually changes and the account currency is known.
		/// </summary>
		private void ExchangeRateManager_PriceChanged(object sender, ExchangeRateUpdateEventArgs args)
		{
			Log.TraceFormat("Exchange rate feed update for {0}/{1}: {2}", args.CurrencyPair.FromCurrency, args.CurrencyPair.ToCurrency, args.Mid);

			if (args.CurrencyPair.FromCurrency == InstrumentCurrencyCode && args.CurrencyPair.ToCurrency == AccountBaseCurrencyCode)
			{
				if (!string.IsNullOrEmpty(AccountBaseCurrencyCode) && CurrentExchangeRateInstrumentToAccountRaw != args.Mid)
				{
					CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
					UpdateUIData();
				}
			}
		}

		/// <summary>
		/// Accepts a cut update only when pair, non-zero cut profile and contract type all match
		/// the current ticket. The percentage is stored as a fraction (25 becomes 0.25), and the UI
		/// refreshes only on change.
		/// </summary>
		private void ExchangeRateCutPercentageManager_CutPercentageChanged(object sender, ExchangeRateCutPercentageUpdateEventArgs args)
		{
			if (args.CutRequest.CurrencyPair == new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode))
			{
				if ((_tradeLogic.AccountObject.CurrencyCutProfileId != 0) 
                    && (args.CutRequest.CurrencyCutProfileId == _tradeLogic.AccountObject.CurrencyCutProfileId)
                    && (_tradeLogic.Instrument != null)
                    && (string.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(_tradeLogic.Instrument.Type)) == 0)
                    && (CurrentExchangeRateInstrumentToAccountCutPercent != args.CutPercentage / 100.0))
                {
					CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100.0;
					UpdateUIData();
				}
			}
		}
		#endregion

		#region Command/Event handlers

		/// <summary>
		/// Clears any shown message before asking for the trade. The result comes back through
		/// trade logic events.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			ShellHideMessage();

			_tradeLogic.RequestQuickTrade(_tradeLogic.BuySell);
		}

		private void buttonOKOrder_Click(object sender, EventArgs e)
		{
			ShellHideMessage();

			_tradeLogic.RequestPlaceOrder();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			ShellKillMe();
		}

		/// <summary>
		/// The link does the first available action in order: cancel a quote request, request a
		/// quote, cancel quick-trade enabling, enable quick trade.
		/// </summary>
		private void priceBidAsk_LinkLabelClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic.CanCancelQuoteRequest)
			{
				_tradeLogic.CancelQuoteRequest();
			}
			else if (_tradeLogic.CanRequestQuote)
			{
				_tradeLogic.RequestQuote();
			}
			else if (_tradeLogic.CanCancelEnableQuickTrade)
			{
				_tradeLogic.CancelEnableQuickTrade();
			}
			else if (_tradeLogic.CanEnableQuickTrade)
			{
				_tradeLogic.EnableQuickTrade();
			}
		}

		/// <summary>
		/// The cancel button only cancels: a pending quote request first, otherwise a pending
		/// quick-trade enabling.
		/// </summary>
		private void priceBidAsk_CancelButtonClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic.CanCancelQuoteRequest)
			{
				_tradeLogic.CancelQuoteRequest();
			}
			else if (_tradeLogic.CanCancelEnableQuickTrade)
			{
				_tradeLogic.CancelEnableQuickTrade();
			}
		}

		private void priceBidAskOrder_LinkLabelClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic.CanCancelEnableOrder)
			{
				_tradeLogic.CancelEnableOrder();
			}
			else if (_tradeLogic.CanEnableOrder)
			{
				_tradeLogic.EnableOrder();
			}
		}

		private void priceBidAskOrder_CancelButtonClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic.CanCancelEnableOrder)
			{
				_tradeLogic.CancelEnableOrder();
			}
		}

		/// <summary>
		/// Clicking a price with a valid instrument calls the helper that makes sure trading is
		/// enabled in the shell.
		/// </summary>
		private void Price_PriceControlClicked(object sender, EventArgs e)
		{
			if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
			{
				UIHelper.EnsureTradingEnabled(Shell);
			}
		}

		private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic != null)
			{
				try
				{
					// The user-interaction flag is passed on, so a programmatic selection is not
					// recorded as the user's choice.
					_tradeLogic.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
				}
				catch (ArgumentException ex)
				{
					ShellShowMessage(ex.Message, UserMessageType.Error);

					// On rejection the selector is refilled from the trade logic between
					// BeginUpdate and EndUpdate, so it shows the logic's current type again.
					orderTypeSelector.BeginUpdate();
					orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes;
					orderTypeSelector.OrderType = _tradeLogic.OrderType;
					orderTypeSelector.EndUpdate();
				}
			}
		}

		private void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic != null)
			{
				try
				{
					_tradeLogic.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
				}
				catch (ArgumentException ex)
				{
					// An invalid duration is only a warning. The selector is repopulated from the
					// trade logic.
					ShellShowMessage(ex.Message, UserMessageType.Warning);

					TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
				}
			}
		}

		private void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic != null)
			{
				try
				{
					_tradeLogic.OrderPrice = priceUpDownOrderPrice.Price;
				}
				catch (ArgumentException ex)
				{
					// A rejected price puts the trade logic's current price back in the input
					// before the error is shown.
					priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
					ShellShowMessage(ex.Message, UserMessageType.Error);
				}
			}
		}

		/// <summary>
		/// Mirrors the collapsed state to the order tab's panel, so switching tabs keeps the same
		/// height. The details become tab-reachable only while expanded.
		/// </summary>
		private void panelInfo_CollapsedChanged(object sender, EventArgs e)
		{
			infoDetails.TabStop = !panelInfo.Collapsed;
			panelInfoOrder.Collapsed = panelInfo.Collapsed;
			UpdatePreferredSize();
		}

		private void panelInfoOrder_CollapsedChanged(object sender, EventArgs e)
		{
			infoDetailsOrder.TabStop = !panelInfoOrder.Collapsed;
			panelInfo.Collapsed = panelInfoOrder.Collapsed;
			UpdatePreferredSize();
		}

		/// <summary>
		/// The panel height is its header minimum, plus the details height and vertical margin when
		/// expanded. The preferred size follows.
		/// </summary>
		private void infoDetails_SizeChanged(object sender, EventArgs e)
		{
			var height = panelInfo.MinimumHeight;
			if (!panelInfo.Collapsed)
			{
				height += infoDetails.GetHeight();
				height += infoDetails.Margin.Vertical;
			}
			panelInfo.Height = height;

			UpdatePreferredSize();
		}

		private void infoDetailsOrder_SizeChanged(object sender, EventArgs e)
		{
			var height = panelInfoOrder.MinimumHeight;
			if (!panelInfoOrder.Collapsed)
			{
				height += infoDetailsOrder.GetHeight();
				height += infoDetailsOrder.Margin.Vertical;
			}
			panelInfoOrder.Height = height;

			UpdatePreferredSize();
		}

		private void amountSelector_AmountSelected(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic != null)
			{
				try
				{
					// The trade logic validates the amount. On success the Amount property change
					// copies it to both selectors; on rejection this selector returns to the
					// logic's value.
					_tradeLogic.Amount = amountSelector.Amount;
				}
				catch (ArgumentException ex)
				{
					ShellShowMessage(ex.Message, UserMessageType.Error);
					amountSelector.Amount = _tradeLogic.Amount;
				}
			}
		}

		private void amountSelectorOrder_AmountSelected(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogic != null)
			{
				try
				{
					_tradeLogic.Amount = amountSelectorOrder.Amount;
				}
				catch (ArgumentException ex)
				{
					ShellShowMessage(ex.Message, UserMessageType.Error);
					amountSelectorOrder.Amount = _tradeLogic.Amount;
				}
			}
		}

		/// <summary>
		/// Tab 0 selects Trade mode and tab 1 Order mode. Any other index leaves the mode
		/// unchanged.
		/// </summary>
		private void tabControlTradeType_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (tabControlTradeType.SelectedIndex)
			{
				case 0:
					_tradeLogic.TradeMode = TradeMode.Trade;
					break;
				case 1:
					_tradeLogic.TradeMode = TradeMode.Order;
					break;
			}
		}

		/// <summary>
		/// The two cancel-orders boxes mirror each other, so the choice survives a tab switch.
		/// TradeObject_OrderPlaced reads the box of the active tab.
		/// </summary>
		private void checkCancelOrdersAfterTrade_Click(object sender, EventArgs e)
		{
			checkCancelOrdersAfterTradeOrder.Checked = checkCancelOrdersAfterTrade.Checked;
		}

		private void checkCancelOrdersAfterTradeOrder_Click(object sender, EventArgs e)
		{
			checkCancelOrdersAfterTrade.Checked = checkCancelOrdersAfterTradeOrder.Checked;
		}

		/// <summary>
		/// Passes each selector property, matched by name, to the trade logic. The logic's own
		/// PropertyChanged events then send the stored values back.
		/// </summary>
		private void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "UseMaxSlippage":
					_tradeLogic.UseMaxSlippage = maxSlippage.UseMaxSlippage;
					break;
				case "MaxSlippageFormat":
					_tradeLogic.MaxSlippageFormat = maxSlippage.MaxSlippageFormat;
					break;
				case "MaxSlippageValue":
					_tradeLogic.MaxSlippageValue = maxSlippage.MaxSlippageValue;
					break;
			}
		}

		/// <summary>
		/// Opens the trading-conditions report for the ticket's account, or an empty account, plus
		/// its instrument when known, placed relative to this module.
		/// </summary>
		private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ModuleParameters moduleArguments = new ModuleParameters
			{
				Account = _tradeLogic.Account ?? string.Empty
			};
			if (_tradeLogic.Instrument != null)
			{
				moduleArguments.Instruments.Add(_tradeLogic.Instrument);
			}

			Shell.LaunchModule("MyAccount.Reports.TradingConditions", moduleArguments, LaunchState.Reference, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
		}

		#endregion

		/// <summary>
		/// Identifies a close ticket by account, client id, position id and net position id. No
		/// module state is persisted.
		/// </summary>
		private class ClosePositionModuleProperties : ModulePropertiesBase
		{

			public ClosePositionModuleProperties(ModulePlugIn module)
				: base(module)
			{
			}

			private string AccountId { get; set; }

			private int ClientId { get; set; }

			private int PositionId { get; set; }

			private string NetPositionId { get; set; }

			/// <summary>
			/// Two tickets are equal only when all four identifiers match.
			/// </summary>
			protected override bool DoAreEqual(ModulePropertiesBase properties)
			{
				var other = properties as ClosePositionModuleProperties;
				return other != null
					&& StringHelper.AreEqual(other.AccountId, AccountId)
					&& other.ClientId == ClientId
					&& other.PositionId == PositionId
					&& StringHelper.AreEqual(other.NetPositionId, NetPositionId);
			}

			protected override void DoExportModuleState(IPersistedDataSetter data)
			{
			}

			protected override void DoImportModuleState(IPersistedDataGetter data)
			{
			}

			/// <summary>
			/// Copies only the parameters marked valid. Any other field keeps its previous value,
			/// which after DoResetParameters is empty text or 0.
			/// </summary>
			protected override void DoImportParameters(ModuleParameters parameters)
			{
				if (parameters.IsAccountValid)
					AccountId = parameters.Account;
				if (parameters.IsClientIdValid)
					ClientId = parameters.ClientId;
				if (parameters.IsPositionIdValid)
					PositionId = parameters.PositionId;
				if (parameters.IsNetPositionIdValid)
					NetPositionId = parameters.NetPositionId;
			}

			protected override void DoResetParameters()
			{
				AccountId = "";
				ClientId = 0;
				PositionId = 0;
				NetPositionId = "";
			}
		}
	}
}
