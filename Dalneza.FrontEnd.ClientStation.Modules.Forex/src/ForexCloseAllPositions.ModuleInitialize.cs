/*
 * Sets up the close-all-positions module when the shell starts it. Client information is read
 * first, then a quick-trade ForexTradeLogic is built, following the shell's trading switch and
 * safety settings, and this module's handlers are wired to the logic and to its trade object. Only
 * then are the parameters validated and the accounts, validation, order types and parent-form
 * buttons set up. Position selection and the UI fill run last, against fully configured logic. A
 * non-critical exception is logged and shown to the user with the module name; a critical one is
 * rethrown.
 */
using System;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexCloseAllPositions
    {
        /// <summary>
        /// Creates the trade logic in quick trade mode, checks the parameters, offers the
        /// pre-allocation accounts and selects the positions of the allocation key named in the
        /// parameters.
        /// </summary>
        protected override void ModuleInitialize()
        {
            try
            {
                SetupClientInformation();

                _tradeLogic = new ForexTradeLogic(ServiceProvider, this);
                _tradeLogic.TradeMode = TradeMode.QuickTrade;
                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                // The handlers are attached before the validation, account setup and selection
                // steps below, so any event those steps raise on the logic already reaches this
                // module.
                _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
                _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
                _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
                _tradeLogic.UserMessage += TradeLogic_UserMessage;
                _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
                _tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
                _tradeLogic.TradeObject.OrderPlaced += TradeObject_OrderPlaced;
                _tradeLogic.TradeObject.TradeExecuted += TradeObject_TradeExecuted;

                ValidateParameters();
                SetupAccounts();
                InitializeValidation();
                UpdateSupportedOrderTypes();
                UpdateParentFormButtons();

                SelectPositions();
                UpdateUIData();
            }
            catch (Exception exception)
            {
                if (Util.IsCriticalException(exception))
                    throw;

                ClientStation.Log.Error("ForexCloseAllPositions.ModuleInitialize() - error initializing module.", exception);
                UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorInitializingModule1, ModuleItem.ModuleName), exception);
            }
        }
    }
}
