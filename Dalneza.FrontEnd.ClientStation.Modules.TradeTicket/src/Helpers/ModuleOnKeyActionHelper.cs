/*
 * Dispatches trading keyboard actions to handlers that drive a trade ticket through an
 * IModuleOnKeyActionInfoProvider. Each handler reports through a bool result plus an error string
 * passed by ref. The constructor fills a map from TradingAction to a private callback.
 * ModuleOnKeyAction looks the action up and either runs its callback or shows a generic warning.
 * ShouldIgnoreAction is a separate check that a caller can run first, to skip actions while an
 * order is being edited or when the requested instrument is already selected. Handlers read and
 * change ticket state only through the provider; the Buy/Sell path also uses the shell for
 * statistics and reject texts.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Linq;
using System.Collections;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    //This helper centralizes most of the business decisions regarding ModuleOnKeyAction and can be shared between modules
    internal class ModuleOnKeyActionHelper : IModuleOnKeyActionHelper
    {
        /// <summary>
        /// Shared signature of the handlers: true means the action succeeded, and a handler may set
        /// error to a user-facing message. A false result does not always come with a message, for
        /// example when TrySetRawAmount or SetSelectedAccountId returns false in some branches.
        /// </summary>
        private delegate bool ModuleOnKeyActionCallback(ModuleParameters mParams, ref String error);
        private IModuleOnKeyActionInfoProvider _moduleOnKeyActionInfoProvider;
        /// <summary>
        /// Keyed by TradingAction; an action without an entry is never run here and falls through
        /// to the default warning in ModuleOnKeyAction.
        /// </summary>
        private Dictionary<TradingAction, ModuleOnKeyActionCallback> _moduleOnKeyActions;
        private IShell _shell;

        public ModuleOnKeyActionHelper(IModuleOnKeyActionInfoProvider moduleOnKeyActionInfoProvider, IShell shell)
        {
            _shell = shell;
            _moduleOnKeyActionInfoProvider = moduleOnKeyActionInfoProvider;
            // Nine actions are mapped. Buy and Sell go through thin wrappers onto ActionBuySell,
            // so both sides share one rule set.
            _moduleOnKeyActions = new Dictionary<TradingAction, ModuleOnKeyActionCallback>();
            _moduleOnKeyActions[TradingAction.SelectInstrument] = ActionSetInstrument;
            _moduleOnKeyActions[TradingAction.SetQuantity] = ActionSetAmount;
            _moduleOnKeyActions[TradingAction.QuantityUp] = ActionSpeedAmountUp;
            _moduleOnKeyActions[TradingAction.QuantityDown] = ActionSpeedAmountDown;
            _moduleOnKeyActions[TradingAction.ToggleTradingArm] = ActionArmDisarmTrading;
            _moduleOnKeyActions[TradingAction.GetPrices] = ActionRequestLivePrice;
            _moduleOnKeyActions[TradingAction.Buy] = ActionBuy;
            _moduleOnKeyActions[TradingAction.Sell] = ActionSell;
            _moduleOnKeyActions[TradingAction.SelectAccount] = ActionSetAccount;
        }

        /// <summary>
        /// Returns the handler's result, with any error text passed back to the caller through the
        /// ref parameter rather than shown here. For an unmapped action this method shows the
        /// default failure warning itself, leaves error unchanged and returns false.
        /// </summary>
        public bool ModuleOnKeyAction(TradingAction tradingAction, ModuleParameters mParams, ref string error)
        {
            bool result = false;

            if (_moduleOnKeyActions.ContainsKey(tradingAction))
            {
                result = _moduleOnKeyActions[tradingAction](mParams, ref error);
            }
            else
            {
                _moduleOnKeyActionInfoProvider.ModuleShowWarning(GetDefaultActionFailedMessage(tradingAction));
            }

            return result;
        }

        /// <summary>
        /// Returns true when the caller should skip the action. While an order is being edited, the
        /// actions that would change instrument, arming, prices, trades or account are blocked,
        /// while SetQuantity and QuantityUp/Down still pass. A SelectInstrument aimed at the
        /// instrument already shown is treated as handled after redisplaying the last instrument
        /// error.
        /// </summary>
        public bool ShouldIgnoreAction(TradingAction tradingAction, ModuleParameters mParams)
        {
            //If we are editing an order, we should ignore these actions
            if (_moduleOnKeyActionInfoProvider.IsEditingOrder() && (tradingAction == TradingAction.SelectInstrument || tradingAction == TradingAction.ToggleTradingArm
                    || tradingAction == TradingAction.GetPrices || tradingAction == TradingAction.Buy || tradingAction == TradingAction.Sell
                    || tradingAction == TradingAction.SelectAccount))
            {
                return true;
            }

            // mParams may be null here. Only the first entry of InstrumentPersistDataList is read,
            // and the lookup uses onlyValidIfExists: false, unlike the first lookup in
            // ActionSetInstrument.
            if (mParams != null && mParams.IsInstrumentPersistDataValid)
            {
                InstrumentData paramInstr = _moduleOnKeyActionInfoProvider.GetInstrumentFromPersistData(mParams.InstrumentPersistDataList[0], onlyValidIfExists: false);
                InstrumentData currentInstrument = _moduleOnKeyActionInfoProvider.GetInstrument();
                //If we want to select the instrument we are already on, we should return gracefully 
                if (tradingAction == TradingAction.SelectInstrument && paramInstr == currentInstrument)
                {
                    _moduleOnKeyActionInfoProvider.DisplayLastInstrumentError(); 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Public and static so other code can build the same text. It formats the action's display
        /// name from StringHelper into the failed-to-process resource string.
        /// </summary>
        public static String GetDefaultActionFailedMessage(TradingAction tradingAction)
        {
            return string.Format(Strings.KeybindingFailedToProcessAction1, StringHelper.GetString(tradingAction));
        }

        #region Specific ActionMethods
        /// <summary>
        /// Selects the instrument from the first persisted entry. The first lookup asks for an
        /// instrument that is only valid if it exists. If that is not valid, a second lookup
        /// without the restriction only decides the message: valid but not tradable gives the
        /// not-tradable error, and anything else gives the not-valid error. mParams must be
        /// non-null here, because it is read without a check.
        /// </summary>
        private bool ActionSetInstrument(ModuleParameters mParams, ref String error)
        {
            bool result = false;
            if (mParams.IsInstrumentPersistDataValid)
            {
                InstrumentData instrument = _moduleOnKeyActionInfoProvider.GetInstrumentFromPersistData(mParams.InstrumentPersistDataList[0], onlyValidIfExists: true);
                if (instrument.IsValid)
                {
                    _moduleOnKeyActionInfoProvider.SelectInstrument(instrument, true);
                    // Focus moves to the amount field only after a successful selection, so the
                    // next key can enter a quantity.
                    _moduleOnKeyActionInfoProvider.FocusAmountField();
                    result = true;
                }
                else
                {
                    instrument = _moduleOnKeyActionInfoProvider.GetInstrumentFromPersistData(mParams.InstrumentPersistDataList[0], onlyValidIfExists: false);
                    if (instrument.IsValid && !instrument.IsTradable)
                    {
                        error = Strings.KeybindingInstrumentNotTradable;
                    }
                    else
                    {
                        error =  Strings.KeybindingInstrumentNotValid;
                    }
                }
            }
            else
            {
                error = Strings.KeybindingInstrumentNotValid;
            }
            return result;
        }

        /// <summary>
        /// Requires a valid instrument, otherwise the instrument-first error is set. A given amount
        /// is accepted only up to GetMaxAmount, since the test is &lt;=. With max 1,000,000, a
        /// request of 1,000,000 goes to TrySetRawAmount, while 2,000,000 sets an error that shows
        /// both formatted values.
        /// </summary>
        private bool ActionSetAmount(ModuleParameters mParams, ref String error)
        {
            bool result = false;

            if (_moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                // An ArgumentException thrown anywhere in this block is caught and leaves result
                // false with error unchanged. If it is thrown before the focus call, the amount
                // field does not get focus.
                try
                {
                    if (mParams.IsAmountValid)
                    {
                        double desiredAmount = mParams.Amount;
                        double maxAmount = _moduleOnKeyActionInfoProvider.GetMaxAmount();
                        if (desiredAmount <= maxAmount)
                        {
                            // The result comes from the provider, so a rejected raw value gives
                            // false with no error text.
                            result = _moduleOnKeyActionInfoProvider.TrySetRawAmount(desiredAmount);
                        }
                        else
                        {
                            error = string.Format(Strings.KeybindingFailedToSetAmount2, Formatting.FormatAmount(maxAmount, false), Formatting.FormatAmount(desiredAmount, false));
                        }
                    }
                    else
                    {
                        //If !mParams.IsAmountValid, then the amount was not specified and we only want to get focus, return success
                        result = true; 
                    }
                    // Focus moves to the amount field whether the amount was set, rejected for
                    // exceeding the maximum, or not given at all.
                    _moduleOnKeyActionInfoProvider.FocusAmountField();
                }
                catch (ArgumentException)
                {
                }
            }
            else
            {
                error = Strings.KeybindingAmountMustSetInstrumentFirst;
            }
            return result;
        }

        /// <summary>
        /// Steps the amount up to the next increment. Example with increment 1000 and max 10000: a
        /// current value of 2500 gives ticks 2.5, which rounds up to 3 and an amount of 3000. A
        /// current value of 3000 rounds to 3000 again, so the exact-match case moves it to 4000. A
        /// current value of 0 gives ticks 0, so the amount becomes one increment. The result is
        /// then capped at max.
        /// </summary>
        private bool ActionSpeedAmountUp(ModuleParameters mParams, ref String error)
        {
            bool result = false;
            AmountData amountData = _moduleOnKeyActionInfoProvider.GetAmountData();
            // Needs amount data, a numeric current amount and a valid instrument. If any of these
            // is missing, the same instrument-first error is reported.
            if (amountData != null && !Double.IsNaN(_moduleOnKeyActionInfoProvider.GetAmountValue()) && _moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                AmountInputFormat amountInputFormat = _moduleOnKeyActionInfoProvider.GetAmountValueFormat();
                double amount = 0;
                var increment = amountData.GetIncrement(amountInputFormat);

                // Lots always step by increment. Other formats step by increment only when
                // GetUseIncrement is true and the increment rounds to a non-zero whole number; for
                // example, 0.4 rounds to 0 and goes to GetNextAmount instead.
                if (amountInputFormat == AmountInputFormat.Lots || (amountData.GetUseIncrement(amountInputFormat) && Math.Round(increment, 0) != 0))
                {
                    double ticks = _moduleOnKeyActionInfoProvider.GetAmountValue() / amountData.GetIncrement(amountInputFormat);
                    //Round up to the next increment
                    ticks = Math.Ceiling(ticks);
                    amount = ticks == 0 ? increment : ticks * increment;
                    //Special corner case, if we are already on an increment and it is < MaxAmount we want to increment by 1
                    double maxAmount = _moduleOnKeyActionInfoProvider.GetMaxAmount();
                    // The double.Epsilon test only matches when the amount equals the current
                    // value exactly. When the current value already sits on max, the amount <
                    // maxAmount test fails, so the value stays at max instead of going past it.
                    if (amount < maxAmount && Math.Abs(amount - _moduleOnKeyActionInfoProvider.GetAmountValue()) <= double.Epsilon)
                    {
                        amount = (ticks + 1) * increment;
                    }

                    if (amount > maxAmount)
                    {
                        amount = maxAmount;
                    }
                }
                else
                {
                    //Certain custom amounts will not be a multiple of the increment. For those cases we should just jump to the next possible amount
                    amount = amountData.GetNextAmount(_moduleOnKeyActionInfoProvider.GetAmountValue(), true, amountInputFormat);
               }

                // TrySetFormattedAmount decides success. Focus follows either way, so repeated
                // presses keep the amount field active.
                result = _moduleOnKeyActionInfoProvider.TrySetFormattedAmount(amount);
                _moduleOnKeyActionInfoProvider.FocusAmountField();
            }
            else
            {
                error = Strings.KeybindingAmountMustSetInstrumentFirst;
            }
            return result;
        }

        /// <summary>
        /// Mirror of the up step, rounding down and clamping at zero. With increment 1000, a
        /// current value of 2500 floors to 2 ticks and gives 2000. A current value of 2000 is
        /// exactly on a step, so it drops to 1000. A current value of 400 floors to 0 ticks and
        /// gives 0.
        /// </summary>
        private bool ActionSpeedAmountDown(ModuleParameters mParams, ref String error)
        {
            bool result = false;
            AmountData amountData = _moduleOnKeyActionInfoProvider.GetAmountData();
            if (amountData != null && !Double.IsNaN(_moduleOnKeyActionInfoProvider.GetAmountValue()) && _moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                AmountInputFormat amountInputFormat = _moduleOnKeyActionInfoProvider.GetAmountValueFormat();
                double amount = 0;
                var increment = amountData.GetIncrement(amountInputFormat);

                // Same format rule as the up step: Lots, or an opted-in increment that rounds to a
                // non-zero whole number, use tick arithmetic. All other cases ask AmountData for
                // the previous amount.
                if (amountInputFormat == AmountInputFormat.Lots || (amountData.GetUseIncrement(amountInputFormat) && Math.Round(increment, 0) != 0))
                {
                    double ticks = _moduleOnKeyActionInfoProvider.GetAmountValue() / increment;
                    //Round down to the previous increment
                    ticks = Math.Floor(ticks);
                    amount = ticks == 0 ? 0 : ticks * increment;
                    //Special corner case, if we are already on an increment and it is > 0 we want to decrement by 1
                    if (amount > 0 && Math.Abs(_moduleOnKeyActionInfoProvider.GetAmountValue() - amount) <= double.Epsilon)
                    {
                        amount = (ticks - 1) * increment;
                    }

                    if (amount < 0)
                    {
                        amount = 0;
                    }
                }
                else
                {
                    //Certain custom amounts will not be a multiple of the increment. For those cases we should just jump to the next possible amount
                    amount = amountData.GetNextAmount(_moduleOnKeyActionInfoProvider.GetAmountValue(), false, amountInputFormat);
                }

                result = _moduleOnKeyActionInfoProvider.TrySetFormattedAmount(amount);
                _moduleOnKeyActionInfoProvider.FocusAmountField();
            }
            else
            {
                error = Strings.KeybindingAmountMustSetInstrumentFirst;
            }
            return result;
        }

        /// <summary>
        /// Toggles keyboard trading arming through the provider and reports success without
        /// checking instrument or account state.
        /// </summary>
        private bool ActionArmDisarmTrading(ModuleParameters mParams, ref String error)
        {
            bool result = true;
            _moduleOnKeyActionInfoProvider.SwapTradingKeyboardArming();
            return result;
        }

        /// <summary>
        /// If mParams carries an account, that account is selected directly, and a refusal gives an
        /// invalid-account error naming it. Otherwise the selection cycles to the next account
        /// whose legal instrument types share a flag with the current instrument's type. Without a
        /// valid instrument, a setup with one account succeeds quietly, while more accounts give an
        /// instrument-not-set error.
        /// </summary>
        private bool ActionSetAccount(ModuleParameters mParams, ref string error)
        {
            bool result = false;

            if (_moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                if (mParams.IsAccountValid)
                {
                    result = _moduleOnKeyActionInfoProvider.SetSelectedAccountId(mParams.Account);
                    if (result == false)
                    {
                        error = string.Format(Strings.ErrorInvalidAccount1, mParams.Account);
                    }
                    _moduleOnKeyActionInfoProvider.FocusAmountField();
                }
                else
                {
                    IList<string> accounts = _moduleOnKeyActionInfoProvider.GetAccountIds();
                    IDictionary<string, InstrumentTypes> accountLegalInstrumentTypes = _moduleOnKeyActionInfoProvider.GetAccountLegalInstrumentTypes();
                    string selectedAccountId = _moduleOnKeyActionInfoProvider.GetSelectedAccountId();
                    // A null account list or a null selected id both lead to the no-accounts
                    // error, as does an empty list or an account missing from the legal-type map.
                    if (accounts != null && selectedAccountId!=null)
                    {
                        // The cycle requires every account to have an entry in the legal
                        // type map, because the loop indexes the map by account id.
                        if(accounts.Count>0 && accounts.All(accountLegalInstrumentTypes.ContainsKey))
                        {
                            // If the selected id is not in the list, IndexOf returns -1 and the
                            // pre-increment starts the search at index 0. The loop ends at the
                            // latest once every account has been checked, and then falls back
                            // to the selected id.
                            int selectedAccountIndex = accounts.IndexOf(selectedAccountId);
                            // Example: with accounts [A, B, C] and B selected, IndexOf gives 1, so
                            // C is tried first. If C's legal-type mask has no flag in common with
                            // the instrument type, A is tried next, and so on. Reaching B again
                            // stops the loop, which means no other account fits.
                            string nextAccount = accounts[++selectedAccountIndex % accounts.Count];
                            int checkedAccounts = 0;
                            while (nextAccount != selectedAccountId &&
                                   (accountLegalInstrumentTypes[nextAccount] & _moduleOnKeyActionInfoProvider.GetInstrument().Type) == InstrumentTypes.None)
                            {
                                // checkedAccounts bounds the loop by the list size. This matters
                                // when the selected id is not in the list, because the loop could
                                // then never meet it.
                                if (++checkedAccounts >= accounts.Count)
                                {
                                    nextAccount = selectedAccountId;
                                    break;
                                }
                                nextAccount = accounts[++selectedAccountIndex % accounts.Count];
                            }
                            
                            //If select account is the same as current, there are no other compatible accounts
                            if (nextAccount == selectedAccountId)
                            {
                                //If we have more than one account, this is an error
                                if (_moduleOnKeyActionInfoProvider.GetAccountIds().Count > 1)
                                {
                                    result = false;
                                    error = Strings.ErrorNoMoreCompatibleAccounts;
                                }
                                else
                                {
                                    result = true; //If there is only one account, then we should fail gracefully
                                }
                            }
                            //Select the next possible account
                            else
                            {
                                result = _moduleOnKeyActionInfoProvider.SetSelectedAccountId(nextAccount);
                            }
                            // Focus returns to the amount field after a cycle, whether it
                            // succeeded, failed, or stayed on the same account.
                            _moduleOnKeyActionInfoProvider.FocusAmountField();
                        }
                        else
                        {
                            error = Strings.ErrorInvalidAccountNoAccounts;
                        }
                    }
                    else
                    {
                        error = Strings.ErrorInvalidAccountNoAccounts;
                    }
                }
            }
            else
            {
                if (_moduleOnKeyActionInfoProvider.GetAccountIds().Count > 1)
                {
                    result = false;
                    error = string.Format(Strings.KeybindingInstrumentNotSet1, StringHelper.GetString(TradingAction.SelectAccount));
                }
                else
                {
                    result = true; //If there is only one account, then we should fail gracefully
                }
            }
            return result;
        }

        /// <summary>
        /// GetPrices checks, in order, that an instrument is set and that the trade buttons are
        /// enabled. If trading is not enabled, the call only enables it and counts as success. Only
        /// when GetIsTradingEnabled is true does it go on to the direct-trade link. When direct
        /// trade is unavailable, it fails with the cannot-direct-trade message.
        /// </summary>
        private bool ActionRequestLivePrice(ModuleParameters mParams, ref String error)
        {
            bool result = false;

            if (_moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                if (_moduleOnKeyActionInfoProvider.AreTradeButtonsEnabled())
                {
                    if (_moduleOnKeyActionInfoProvider.GetIsTradingEnabled())
                    {
                        if (_moduleOnKeyActionInfoProvider.IsDirectTradeAvailable())
                        {
                            result = _moduleOnKeyActionInfoProvider.DirectTradeProcessLink();
                            if (!result)
                            {
                                error = string.Format(Strings.KeybindingActionIsUnavailable1, StringHelper.GetString(TradingAction.GetPrices));
                            }
                        }
                        else
                        {
                            error = Strings.KeybindingCannotDirectTradeHere;
                        }
                    }
                    else
                    {
                        _moduleOnKeyActionInfoProvider.EnsureTradingEnabled();
                        result = true;
                    }
                }
                else
                {
                    error = Strings.KeybindingTradeButtonsDisabled;
                }
            }
            else
            {
                error = string.Format(Strings.KeybindingInstrumentNotSet1, StringHelper.GetString(TradingAction.GetPrices));
            }
            return result;
        }

        /// <summary>
        /// Buy and Sell pass their side so that messages and statistics name the right action.
        /// </summary>
        private bool ActionBuy(ModuleParameters mParams, ref String error)
        {
            return ActionBuySell(mParams, ref error, BuySellType.Buy);
        }

        private bool ActionSell(ModuleParameters mParams, ref String error)
        {
            return ActionBuySell(mParams, ref error, BuySellType.Sell);
        }

        /// <summary>
        /// Checks in order: instrument, trade buttons, direct-trade availability, then whether the
        /// ask price is visible. With the price visible, the trade is sent. Without it, a disabled
        /// trading state is switched on and counts as success. If trading is already on, the error
        /// tells apart an account that can trade the instrument from one whose state the connection
        /// rejects.
        /// </summary>
        private bool ActionBuySell(ModuleParameters mParams, ref String error, BuySellType buySellType)
        {
            bool result = false;

            if (_moduleOnKeyActionInfoProvider.IsValidInstrument())
            {
                if (_moduleOnKeyActionInfoProvider.AreTradeButtonsEnabled())
                {
                    if (_moduleOnKeyActionInfoProvider.IsDirectTradeAvailable())
                    {
                        if (_moduleOnKeyActionInfoProvider.GetPriceAskVisible())
                        {
                            result = _moduleOnKeyActionInfoProvider.DirectTradeProcessTrade(buySellType);
                            // The usage event always carries Action and BuySell; Error is added
                            // only when the trade call returned false.
                            var actionVariables = new Dictionary<string, string>()
                            {
                                {"Action", "ProcessTrade"}, 
                                {"BuySell", buySellType.ToString()}
                            };
                            if (!result)
                            {
                                error = string.Format(Strings.KeybindingActionIsUnavailable1, StringHelper.GetString(buySellType == BuySellType.Buy ? TradingAction.Buy : TradingAction.Sell));
                                actionVariables.Add("Error", error);
                            }
                            // Only the path that calls DirectTradeProcessTrade records a
                            // TradingKeyboardUsage event; every other branch of this method
                            // returns without tracking.
                            _shell.Statistics.Track("TradingKeyboardUsage", actionVariables);
                        }
                        else
                        {
                            if(!_moduleOnKeyActionInfoProvider.GetIsTradingEnabled())
                            {
                                _moduleOnKeyActionInfoProvider.EnsureTradingEnabled();
                                result = true;
                            }
                            else
                            {
                                //Account is tradable on the current instrument, but direct trading is not possible
                                if (_moduleOnKeyActionInfoProvider.IsInstrumentTradableAgainstSelectedAccount())
                                {
                                    error = Strings.KeybindingDirectTradeNotPossible;
                                }
                                //Account is currently in something that conflicts with trading operations, e.g. Reconciliation and Fresh Point State
                                else
                                {
                                    // The message comes from the connection's account reject
                                    // reason, so its wording is outside this helper.
                                    error = _shell.Connection.GetRejectReasonText(RejectReason.Account);
                                }
                            }
                        }
                    }
                    else
                    {
                        error = Strings.KeybindingCannotDirectTradeHere;
                    }
                }
                else
                {
                    error = Strings.KeybindingTradeButtonsDisabled;
                }
            }
            else
            {
                error = string.Format(Strings.KeybindingInstrumentNotSet1, StringHelper.GetString(buySellType == BuySellType.Buy ? TradingAction.Buy : TradingAction.Sell));
            }
            return result;
        }
        #endregion
    }
}
