/*
 * Starts the single-position close module. It gets the exchange-rate services and a net-orders
 * alerter, builds a quick-trade ForexTradeLogic wired to this module's handlers, then asks the
 * positions-and-orders cache to refresh the list that holds the requested net position or
 * position. The cache answers through a list callback, so the position is selected later, outside
 * this method; here only the result of the request is checked. The property-change handler keeps
 * both amount selectors in step with the logic's amount and net position.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal partial class ForexClosePosition
    {
        /// <summary>
        /// Creates the trade logic in quick trade mode and asks the cache for the position (or net
        /// position) named in the parameters; the list callback then selects it.
        /// </summary>
        protected override void ModuleInitialize()
        {
            try
            {
                _exchangeRateManager = ServiceProvider.GetService<IExchangeRateManager>();
                _exchangeRateCutPercentageManager = ServiceProvider.GetService<IExchangeRateCutPercentageManager>();
                _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate += ExchangeRateCutPercentageManager_CutPercentageChanged;

                _netOrderAlerter = new NetOrdersAlerter(ServiceProvider, true);
                _netOrderAlerter.SomethingChanged += NetOrderAlerterOnSomethingChanged;
                _netOrderAlerter.UserError += NetOrderAlerterOnUserError;

                _tradeLogic = new ForexTradeLogic(ServiceProvider, this);
                _tradeLogic.TradeMode = TradeMode.QuickTrade;
                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                UpdateParentFormButtons();
                _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
                _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
                _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
                _tradeLogic.UserMessage += TradeLogic_UserMessage;
                _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
                _tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
                _tradeLogic.TradeObject.OrderPlaced += TradeObject_OrderPlaced;
                _tradeLogic.TradeObject.TradeExecuted += TradeObject_TradeExecuted;
                // Marks that no price update has arrived since initialization.
                _isFirstPriceUpdate = true;

                _positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();

                // A missing id is reported but does not end the method. With neither id valid, no
                // refresh is requested, cacheResult stays Failed, and the retrieval error below is
                // shown as well.
                if (!Parameters.IsPositionIdValid && !Parameters.IsNetPositionIdValid)
                {
                    Log.Warn("ForexClosePosition.ModuleInitialize() - No position or net position was specified.");
                    ShellShowMessage(ClientStation.Strings.ErrorNoPositionSpecified, UserMessageType.Error);
                }

                CacheResult cacheResult = CacheResult.Failed;
                // A net position needs both its id and an account. If the net id is valid but the
                // account is not, the plain position id is tried instead when it is valid.
                if (Parameters.IsNetPositionIdValid && Parameters.IsAccountValid)
                {
                    cacheResult = _positionsAndOrdersCache.RefreshNetPositionsList(Parameters.Account, PositionsAndOrdersCache_NetPositionsListUpdated, true);
                }
                else if (Parameters.IsPositionIdValid)
                {
                    var lookAhead = new CacheLookAheadData { PositionId = Parameters.PositionId };
                    // Without an account, the position list is requested by client: the parameter
                    // client id when valid, otherwise the connection's own client id. The
                    // lookahead carries the position id to the cache.
                    cacheResult = Parameters.IsAccountValid
                        ? _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account, PositionsAndOrdersCache_PositionsListUpdated, lookAhead, false)
                        : _positionsAndOrdersCache.RefreshPositionsList(Parameters.IsClientIdValid ? Parameters.ClientId : ServerConnection.ClientId, PositionsAndOrdersCache_PositionsListUpdated, lookAhead, false);
                }

                // Only the three failure results are reported. Any other result passes through
                // with no action here, and the list arrives through the callback passed above.
                switch (cacheResult)
                {
                    case CacheResult.Failed:
                    case CacheResult.NotAuthorized:
                    case CacheResult.NotConnected:
                        ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
                        Log.Warn("ForexClosePosition: Unable to refresh position/net position list. Cache result = " + cacheResult);
                        break;
                }

                _moduleProperties.ImportParameters(Parameters);

                InitializeInformationPanel();
                InitializeValidation();
                UpdateUIData();
                UpdateUIState();

                // The wait cursor stays until the first position list callback resets it.
                Cursor = Cursors.WaitCursor;
            }
            catch (Exception exception)
            {
                if (Util.IsCriticalException(exception))
                    throw;

                Log.Error("ForexClosePosition.ModuleInitialize() - error initializing module.", exception);
                UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorInitializingModule1, ModuleItem.ModuleName), exception);
            }
        }

        /// <summary>
        /// Keeps both amount boxes on the trade logic's amount (selecting a net position sets it to
        /// the net amount) and their net position entry on the logic's net position.
        /// </summary>
        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case TradeLogic.PropertyNameAmount:
                    amountSelectorOrder.Amount = amountSelector.Amount = _tradeLogic.Amount;
                    UpdateActionButtonText();
                    break;
                case TradeLogic.PropertyNameNetPosition:
                    // With no net position the selectors receive NaN rather than zero.
                    // PopulateToCover runs on every net-position change, including a change to
                    // none.
                    amountSelectorOrder.NetPositionAmount = amountSelector.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
                    PopulateToCover();
                    break;
            }
        }
    }
}
