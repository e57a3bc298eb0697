/*
 * Shows a read-only summary of one option position and lets the user pick an amount to exercise,
 * handing the actual exercise to ContractOptionsExerciseLogic. ModuleInitialize fetches the
 * positions cache, builds the logic object, imports the module parameters and asks the cache to
 * refresh the positions list; the cache answers through
 * PositionsAndOrdersCachePositionsListUpdated, which loads either an individual or a net position
 * and pushes its account, instrument and id into the logic. When the logic later reports
 * CanValidate while _initializingPositionData is set, FinishInitializingPosition copies in the
 * position amount and validates it. Amount edits wait for a 500 ms timer before reaching the
 * logic, logic property and validation changes redraw the fields and buttons, and an accepted
 * exercise notifies the shell and closes the module.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Timers;
using System.Windows.Forms;

using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Module plugin module provides the user interface to exercise a contract option.
    /// </summary>
    public partial class ContractOptionsExercisePosition : ModulePlugIn
    {
        /// <summary>
        /// Message kinds passed to ShellShowMessage; ShowUserMessage maps the logic's MessageType
        /// values onto these three.
        /// </summary>
        private const int MessageTypeError = 304;
        private const int MessageTypeWarning = 305;
        private const int MessageTypeInformation = 306;

        /// <summary>
        /// Created in InitializeExerciseLogic and set back to null in Dispose, so code that can run
        /// outside that window checks it first.
        /// </summary>
        private ContractOptionsExerciseLogic _exerciseLogic;
        private IPositionsAndOrdersCache _positionsAndOrdersCache;
        /// <summary>
        /// Set by SelectPosition after it pushes a new position into the logic, and cleared by
        /// FinishInitializingPosition; it tells the CanValidate handler that the position amount
        /// still has to be copied in.
        /// </summary>
        private bool _initializingPositionData;
        /// <summary>
        /// Milliseconds, the unit of System.Timers.Timer intervals.
        /// </summary>
        private const double UpdateDelay = 500;
        /// <summary>
        /// Starts as a NullPositionData and Reset puts one back, so no shown code ever leaves this
        /// field null.
        /// </summary>
        private IExercisePositionData _positionData = new NullPositionData();
        /// <summary>
        /// Filled on first use by the ExercisePositionModuleProperties property below.
        /// </summary>
        private ExercisePositionModuleProperties _exercisePositionModuleProperties;

        /// <summary>
        /// The _update delay timer.
        /// </summary>
        private readonly System.Timers.Timer _updateDelayTimer = new System.Timers.Timer(UpdateDelay);

        #region ctor
        /// <summary>
        /// Initializes a new instance of the ContractOptionsExercisePosition class.
        /// </summary>
        public ContractOptionsExercisePosition()
        {
            // The designer controls must exist before the size is read on the next lines, since
            // ModulePreferredSize is taken from the size the designer resources set.
            this.InitializeComponent();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ModulePreferredSize = SizeMatters.FromSize(this.Size);

            // BeginInit and EndInit bracket the timer setup, and the finally makes sure EndInit
            // runs even if the setup throws.
            this._updateDelayTimer.BeginInit();
            try
            {
                // With the control as SynchronizingObject, Elapsed is marshalled to the UI thread,
                // so UpdateDelayTimerElapsed can touch controls directly.
                this._updateDelayTimer.SynchronizingObject = this;
                //Lint -e{534} Suppress 'ignoring return value'
                this._updateDelayTimer.Elapsed += this.UpdateDelayTimerElapsed;
            }
            finally
            {
                this._updateDelayTimer.EndInit();
            }
        }
        #endregion ctor

        #region ModulePlugIn overrides
        /// <summary>
        /// Releases the unmanaged resources used by this object, and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"> </param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing is true; the base call at the end runs in
            // both cases.
            if (disposing)
            {
                // Lint -e{1551}
                if (this.amountUpDown != null)
                {
                    //Lint -e{534} Suppress 'ignoring return value'
                    this.amountUpDown.AmountSelected -= this.AmountUpDownAmountSelected;
                }

                // The components container owns the colorProvider and validationProvider created
                // in InitializeComponent.
                if (this.components != null)
                {
                    //Lint -e{1551}
                    this.components.Dispose();
                }

                // The logic is disposed and nulled so later notifications see no logic object and
                // skip it.
                if (this._exerciseLogic != null)
                {
                    this._exerciseLogic.Dispose();
                    this._exerciseLogic = null;
                }

                // Drops this module's registrations with the cache, including the positions-list
                // callback passed in InitializeFromParameters.
                if (this._positionsAndOrdersCache != null)
                {
                    this._positionsAndOrdersCache.UnsubscribeAll(this);
                    this._positionsAndOrdersCache = null;
                }

                // The Elapsed handler is detached before the timer is disposed.
                if (this._updateDelayTimer != null)
                {
                    //Lint -e{534} Suppress 'ignoring return value'
                    this._updateDelayTimer.Elapsed -= this.UpdateDelayTimerElapsed;
                    this._updateDelayTimer.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once the module is hosted; if the host form exists, Enter and Escape are routed
        /// to the OK and Cancel buttons.
        /// </summary>
        protected override void ModuleInitialize()
        {
            if (this.ParentForm != null)
            {
                this.ParentForm.AcceptButton = this.buttonOK;
                this.ParentForm.CancelButton = this.buttonCancel;
            }

            // The order matters: InitializeFromParameters needs the cache, InitializeValidation
            // sets the logic as validator, and both UpdateUi methods read the logic, so the logic
            // must be built first.
            try
            {
                this._positionsAndOrdersCache = this.ServiceProvider.GetService<IPositionsAndOrdersCache>();

                this.InitializeExerciseLogic();
                this.InitializeFromParameters();
                this.InitializeValidation();
                this.UpdateUiData();
                this.UpdateUiState();

                // The wait cursor stays until RefreshPosition sets it back to Default when the
                // cache answers.
                this.Cursor = Cursors.WaitCursor;
            }
            catch (Exception ex)
            {
                // Critical exceptions propagate; any other is logged and shown, leaving the module
                // open in whatever state it reached.
                if (ex.IsCriticalException()) throw;

                ClientStation.Log.Error("ContractOptionsExercisePosition.ModuleInitialize() - error initializing module.", ex);
                UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorInitializingModule1, this.ModuleItem.ModuleName), ex);
            }
        }

        /// <summary>
        /// Keeps the module and the logic in step with shell-wide events; other event types are
        /// ignored.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                // The whole module is disabled for the length of a shell long process and enabled
                // again at its end event.
                case ClientStationEvent.ClientStationBeginLongProcessEvent:
                    base.Enabled = false;
                    break;

                case ClientStationEvent.ClientStationEndLongProcessEvent:
                    base.Enabled = true;
                    break;

                case ClientStationEvent.ClientStationIsTradingEnabledUpdated:
                    if (this._exerciseLogic != null)
                    {
                        this._exerciseLogic.IsTradingEnabled = ((IShell)this.Shell).IsTradingEnabled;
                    }
                    break;

                // The same rule as in InitializeExerciseLogic: if the halt-all flag is set, the
                // release-all flag is added too; for example settings holding only
                // TradingHaltsAllTrading reach the logic as halt plus release, and settings
                // without the halt flag pass through unchanged.
                case ClientStationEvent.TradingSafetySettingsChanged:
                    if (this._exerciseLogic != null)
                    {
                        this._exerciseLogic.TradingSafetySettings = (((IShell)this.Shell).Settings.TradingSafetySettings & TradingSafetyFlags.TradingHaltsAllTrading) == TradingSafetyFlags.TradingHaltsAllTrading
                                                                        ? (((IShell)this.Shell).Settings.TradingSafetySettings | TradingSafetyFlags.TradingReleasesAllTrading)
                                                                        : ((IShell)this.Shell).Settings.TradingSafetySettings;
                    }
                    break;
            }
        }

        /// <summary>
        /// The base class stores the object returned here as Properties, which the property below
        /// casts back to this type.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ExercisePositionModuleProperties(this);
        }
        #endregion  // ModulePlugIn overrides

        #region Private methods
        /// <summary>
        /// Casts base.Properties once and caches it; the cast holds because ModuleCreateProperties
        /// creates this type.
        /// </summary>
        private ExercisePositionModuleProperties ExercisePositionModuleProperties
        {
            get
            {
                if (this._exercisePositionModuleProperties == null)
                {
                    this._exercisePositionModuleProperties = (ExercisePositionModuleProperties) base.Properties;
                }

                return this._exercisePositionModuleProperties;
            }
        }

        /// <summary>
        /// The initialize validation.
        /// </summary>
        private void InitializeValidation()
        {
            // The logic object supplies the validation results that the provider shows.
            this.validationProvider.Validator = this._exerciseLogic;
            UIHelper.InitializeValidationProvider(this.validationProvider);

            // Results for the logic's Amount and ProfitLoss properties are shown on the amount
            // control and the profit/loss box; the empty key is mapped to the OK button.
            this.validationProvider.AddMapping(nameof(ContractOptionsExerciseLogic.Amount), this.amountUpDown);
            this.validationProvider.AddMapping(nameof(ContractOptionsExerciseLogic.ProfitLoss), this.textBoxEstProfitLoss);
            this.validationProvider.AddMapping(string.Empty, this.buttonOK);

        }

        /// <summary>
        /// Reads the position request from the module parameters and starts an asynchronous refresh
        /// of the positions list; the position itself is loaded later in the cache callback.
        /// </summary>
        private void InitializeFromParameters()
        {
            this.ExercisePositionModuleProperties.ImportParameters(this.Parameters);

            // A missing position id and instrument only produces an error message; the refresh
            // below still runs.
            if (!this.ExercisePositionModuleProperties.PositionIdIsValid &&
                !this.ExercisePositionModuleProperties.InstrumentIsValid)
            {
                ClientStation.Log.Warn("ContractOptionsExercisePosition.ModuleInitialize() - No position was specified.");
                this.ShellShowMessage(ClientStation.Strings.ErrorNoPositionSpecified, MessageTypeError);
            }

            CacheResult cacheResult;
            // The list owner is chosen in order: the account id if valid, else the client id if
            // valid, else the client of the current server connection; each request carries the
            // position id as look-ahead data.
            if (this.ExercisePositionModuleProperties.AccountIsValid)
            {
                cacheResult = this._positionsAndOrdersCache.RefreshPositionsList(
                    this.ExercisePositionModuleProperties.AccountId,
                    this.PositionsAndOrdersCachePositionsListUpdated,
                    new CacheLookAheadData
                    {
                        PositionId = this.ExercisePositionModuleProperties.PositionId
                    });
            }
            else if (this.ExercisePositionModuleProperties.ClientIdIsValid)
            {
                cacheResult = this._positionsAndOrdersCache.RefreshPositionsList(
                    this.ExercisePositionModuleProperties.ClientId,
                    this.PositionsAndOrdersCachePositionsListUpdated,
                    new CacheLookAheadData
                    {
                        PositionId = this.ExercisePositionModuleProperties.PositionId
                    });
            }
            else
            {
                cacheResult = this._positionsAndOrdersCache.RefreshPositionsList(
                    this.ServerConnection.ClientId,
                    this.PositionsAndOrdersCachePositionsListUpdated,
                    new CacheLookAheadData
                    {
                        PositionId = this.ExercisePositionModuleProperties.PositionId
                    });
            }

            // Any result other than these three means the request went ahead, so the callback will
            // handle the outcome and nothing more is done here.
            if (cacheResult != CacheResult.Error &&
                cacheResult != CacheResult.NotConnected &&
                cacheResult != CacheResult.InvalidRequest)
            {
                return;
            }

            this.ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, MessageTypeError);
            ClientStation.Log.Warn("ContractOptionsExercisePosition: Unable to refresh position list. Cache result = " + cacheResult.ToString());
        }

        /// <summary>
        /// The initialize exercise logic.
        /// </summary>
        private void InitializeExerciseLogic()
        {
            // The logic starts with the shell's current trading state and the same halt/release
            // flag adjustment used in ModuleOnNotify.
            this._exerciseLogic = new ContractOptionsExerciseLogic(this.ServiceProvider)
            {
                IsTradingEnabled = ((IShell)this.Shell).IsTradingEnabled,
                TradingSafetySettings = (((IShell)this.Shell).Settings.TradingSafetySettings & TradingSafetyFlags.TradingHaltsAllTrading) == TradingSafetyFlags.TradingHaltsAllTrading
                                            ? (((IShell)this.Shell).Settings.TradingSafetySettings | TradingSafetyFlags.TradingReleasesAllTrading)
                                            : ((IShell)this.Shell).Settings.TradingSafetySettings
            };

            // Approval is delegated to the shared order approval dialog before the logic sends the
            // exercise.
            this._exerciseLogic.ApproveExercise += (s,e)=> TradeUIHelper.ShowOrderApprovalDialog(this, e);
            // An accepted exercise closes the module through ExercisePlaced.
            this._exerciseLogic.ExerciseAccepted += this.ExercisePlaced;
            this._exerciseLogic.UserMessage += (s, e) => this.ShowUserMessage(e);
            this._exerciseLogic.PropertyChanged += this.ExerciseLogicPropertyChanged;
            // Validation changes can flip CanExercise, so the button and cursor state are
            // recomputed.
            this._exerciseLogic.ValidationResultChanged += (s, e) => this.UpdateUiState();
        }

        /// <summary>
        /// Clearing the instrument and restoring NullPositionData makes the next UpdateUiData blank
        /// the fields.
        /// </summary>
        private void Reset()
        {
            this._exerciseLogic.Instrument = null;
            this._positionData = new NullPositionData();
        }

        /// <summary>
        /// With no valid position every field is blanked and both dates are set from
        /// DateTime.MinValue; with a valid position but no instrument in the logic, the fields keep
        /// their current text.
        /// </summary>
        private void UpdateUiData()
        {
            if (!this._positionData.IsValid)
            {
                this.textBoxPositionSummary.Text = string.Empty;
                this.textBoxCost.Text = string.Empty;
                this.textBoxEstProfitLoss.Text = string.Empty;
                this.textBoxLastTradingDate.SetExchangeLocalDateTimeTextAndTooltip(DateTime.MinValue, DateTimeFormatType.Date, this.ModuleToolTip);
                this.textBoxExpiryDate.SetExchangeLocalDateTimeTextAndTooltip(DateTime.MinValue, DateTimeFormatType.Date, this.ModuleToolTip);
                return;
            }

            if (this._exerciseLogic.Instrument != null)
            {
                this.textBoxEstProfitLoss.Text = Formatting.FormatCurrency(
                    this._exerciseLogic.ProfitLoss,
                    this._exerciseLogic.Instrument.Currency,
                    PriceValidity.IsValid );

                // Only a negative estimate gets the ProfitLossValue colour; zero and gains use the
                // normal window text colour.
                this.textBoxEstProfitLoss.ForeColor = this._exerciseLogic.ProfitLoss < 0
                                                          ? ClientStation.Resources.GetColor(ColorType.ProfitLossValue)
                                                          : SystemColors.WindowText;

                this.textBoxCost.Text = Formatting.FormatCurrency(
                    this._exerciseLogic.CostOfExercise,
                    this._exerciseLogic.Instrument.Currency,
                    PriceValidity.IsValid);

                this.textBoxLastTradingDate.SetExchangeLocalDateTimeTextAndTooltip(this._exerciseLogic.Instrument.LastTradingDate, DateTimeFormatType.Date, this.ModuleToolTip);
                this.textBoxExpiryDate.SetExchangeLocalDateTimeTextAndTooltip(this._exerciseLogic.Instrument.ExpiryDate, DateTimeFormatType.Date, this.ModuleToolTip);
            }
        }

        /// <summary>
        /// Derives enabled states, cursor and amount limits from the logic and the loaded position.
        /// </summary>
        private void UpdateUiState()
        {
            // While an exercise is pending the module shows a wait cursor and is disabled as a
            // whole.
            this.Cursor = this._exerciseLogic.IsExercisePending
                              ? Cursors.WaitCursor
                              : Cursors.Default;

            base.Enabled = !this._exerciseLogic.IsExercisePending;

            // The amount steps by the instrument's lot size, floored at 1; for example a lot size
            // of 100 steps by 100 and a lot size of 0 steps by 1, and with no instrument the step
            // is 1.
            this.amountUpDown.Increment = this._exerciseLogic.Instrument == null
                                              ? 1
                                              : Math.Max(this._exerciseLogic.Instrument.LotSize, 1);

            this.amountUpDown.Maximum = this._exerciseLogic.MaxAmount;
            // The amount can only be changed when the loaded position allows partial exercise.
            this.amountUpDown.Enabled = this._positionData.AllowPartialExercise;

            this.buttonOK.Enabled = this._exerciseLogic.CanExercise;
        }

        /// <summary>
        /// Only equity, equity option and EFP instruments can be exercised from this module.
        /// </summary>
        private static bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            return instrumentType == InstrumentTypes.Equity
                || instrumentType == InstrumentTypes.EquityOption
                || instrumentType == InstrumentTypes.EFP;
        }

        /// <summary>
        /// Validates position data.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <returns>True if position data is valid</returns>
        private bool ValidatePositionData(out string message)
        {
            // Checks run in order and the first failure supplies the message: unknown position,
            // unsupported instrument type, then a position that cannot be exercised.
            bool valid = true;
            message = String.Empty;

            if( !_positionData.IsValid )
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownPosition);
                valid = false;
            }
            else if (!IsSupportedInstrumentType(_positionData.Instrument.Type))
            {
                message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                valid = false;
            }
            else if( !_positionData.CanExercise )
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosedOrExercised);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Create position data classes from position Id's ( for exercising an individual position )
        /// </summary>
        /// <param name="positionId">Position Id</param>
        /// <param name="accountId">Account Id</param>
        /// <param name="clientId">Client Id</param>
        /// <param name="instrument">Instrument</param>
        /// <param name="allowPartialExercise">True to allow partial exercise</param>
        private void CreatePositionData(int positionId, string accountId, int clientId, InstrumentData instrument, bool allowPartialExercise)
        {
            // A position id of -1 selects a net position built from the account and instrument;
            // any other id loads that single position.
            try
            {
                _positionData = positionId != -1
                                    ? CreateIndividualPositionData(positionId, accountId, clientId, allowPartialExercise)
                                    : CreateNetPositionData(accountId, instrument);
            }
            catch( Exception ex )
            {
                // On a non-critical failure the error is only logged and _positionData keeps its
                // previous value.
                if (ex.IsCriticalException()) throw;

                ClientStation.Log.Error("ContractOptionsExercisePosition.FindAndValidatePosition() - failed to get position data", ex);
            }
        }

        private IExercisePositionData CreateIndividualPositionData(int positionId, string accountId, int clientId, bool allowPartialExercise)
        {
            int serverError;
            // The account id is used when present, otherwise the lookup goes by client id.
            var positionInfo = !string.IsNullOrEmpty(accountId)
                                   ? this._positionsAndOrdersCache.GetPositionInfo(positionId, accountId, out serverError)
                                   : this._positionsAndOrdersCache.GetPositionInfo(positionId, clientId, out serverError);

            // A non-zero server error is shown to the user and yields a NullPositionData, so
            // validation later reports an unknown position.
            if( serverError != 0 )
            {
                var message = UIHelper.GetServerErrorCodeText(serverError);
                this.ShellShowMessage(message, MessageTypeError);
                return new NullPositionData();
            }

            // The raw cache record is copied into an OpenPositionData, which the exercise wrapper
            // reads together with the shell's instrument list.
            var openPosition = new OpenPositionData();
            openPosition.Update(positionInfo);
            return new ExerciseIndividualPositionData(openPosition, ClientStation.Shell.Instruments, allowPartialExercise);
        }

        private ExerciseNetPositionData CreateNetPositionData(string accountId, InstrumentData instrument)
        {
            return new ExerciseNetPositionData(accountId, instrument, this._exerciseLogic, ClientStation.Shell.Instruments);
        }

        /// <summary>
        /// Runs on every positions-list update from the cache: with no valid position yet it
        /// performs a full selection, otherwise it rebuilds the position data and revalidates it,
        /// resetting the module if the position can no longer be exercised.
        /// </summary>
        private void RefreshPosition()
        {
            if( !_positionData.IsValid )
            {
                // An invalid account is passed as an empty string so the lookup falls back to the
                // client id, and an invalid client id falls back to the connection's client.
                SelectPosition(
                    this.ExercisePositionModuleProperties.PositionId,
                    this.ExercisePositionModuleProperties.Instrument,
                    (this.ExercisePositionModuleProperties.AccountIsValid) ? this.ExercisePositionModuleProperties.AccountId : string.Empty,
                    (this.ExercisePositionModuleProperties.ClientIdIsValid) ? this.ExercisePositionModuleProperties.ClientId : this.ServerConnection.ClientId,
                    this.ExercisePositionModuleProperties.AllowPartialExercise);
            }
            else
            {
                CreatePositionData(
                    this.ExercisePositionModuleProperties.PositionId,
                    (this.ExercisePositionModuleProperties.AccountIsValid) ? this.ExercisePositionModuleProperties.AccountId : string.Empty,
                    (this.ExercisePositionModuleProperties.ClientIdIsValid) ? this.ExercisePositionModuleProperties.ClientId : this.ServerConnection.ClientId,
                    this.ExercisePositionModuleProperties.Instrument,
                    this.ExercisePositionModuleProperties.AllowPartialExercise);

                string message;
                if (!ValidatePositionData(out message))
                {
                    Reset();

                    this.ShellShowMessage(message, MessageTypeError);
                    UpdateUiData();
                    UpdateUiState();
                }
            }

            // Clears the wait cursor set in ModuleInitialize once the cache has answered.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Reset comes first so a failed selection leaves no stale instrument or position behind.
        /// </summary>
        private void SelectPosition(int openPositionId, InstrumentData instrument, string accountId, int clientId, bool allowPartialExercise)
        {
            this.Reset();

            try
            {
                this.CreatePositionData(openPositionId, accountId, clientId, instrument, allowPartialExercise);

                // Set before the logic is updated, so the CanValidate change these setters may
                // raise finishes the initialisation.
                this._initializingPositionData = true;

                this._exerciseLogic.Account = _positionData.Account;
                this._exerciseLogic.Instrument = _positionData.Instrument;
                this._exerciseLogic.ExercisePositionId = openPositionId;
                // A negative id means a net position, which is always exercised partially; for
                // example id -1 gives true even when allowPartialExercise is false, while id 42
                // follows allowPartialExercise.
                this._exerciseLogic.PartialExercise = (openPositionId < 0) || allowPartialExercise;
            }
            catch (ArgumentException ex)
            {
                // ArgumentException from the lookup or the logic setters is reported with its own
                // message if it has one, otherwise with a generic message naming the position id.
                ClientStation.Log.Error("ContractOptionsExercisePosition.SelectPosition() - error looking up position", ex);

                this.Reset();
                this.UpdateUiData();

                if (!string.IsNullOrEmpty(ex.Message))
                {
                    this.ShellShowMessage(ex.Message, MessageTypeError);
                }
                else
                {
                    this.ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId), MessageTypeError);
                }
            }

            // Runs on both the success and failure paths so the fields and buttons match the
            // outcome.
            this.UpdateUiData();
            this.UpdateUiState();
        }

        /// <summary>
        /// Second half of a selection: copying the amount raises the logic's Amount change, which
        /// fills the summary and fields.
        /// </summary>
        private void FinishInitializingPosition()
        {
            try
            {
                this._exerciseLogic.Amount = _positionData.Amount;

                string message;
                if (!ValidatePositionData(out message))
                {
                    // Failures are thrown as ClientStationException so they share the catch below,
                    // which logs, resets the module and shows the message.
                    throw new ClientStationException(message);
                }

                if (this._exerciseLogic.Instrument == null || !this._exerciseLogic.Instrument.IsValid)
                {
                    var symbol = this._exerciseLogic.Instrument == null ? string.Empty : this._exerciseLogic.Instrument.Symbol;
                    throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, symbol));
                }
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Warn("ContractOptionsExercisePosition.SelectPosition - cannot select position: '" + this._exerciseLogic.ExercisePositionId.ToString(CultureInfo.InvariantCulture) + "'", ex);

                this.Reset();

                this.UpdateUiData();

                this.ShellShowMessage(ex.Message, MessageTypeError);
            }
            finally
            {
                // Cleared in all cases so a later CanValidate change does not repeat the
                // initialisation.
                this._initializingPositionData = false;
            }
        }

        /// <summary>
        /// Display a user message in the Shell header
        /// </summary>
        /// <param name="e">User message event args</param>
        private void ShowUserMessage(MessageEventArgs e)
        {
            // Message types not mapped below are passed on as -1.
            var messageType = -1;

            switch (e.MessageType)
            {
                case MessageType.Information:
                    messageType = MessageTypeInformation;
                    break;

                case MessageType.Warning:
                    messageType = MessageTypeWarning;
                    break;

                case MessageType.Error:
                    messageType = MessageTypeError;
                    break;
            }

            this.ShellShowMessage(e.Text, messageType);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The positions and orders cache positions list updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PositionsAndOrdersCachePositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            this.RefreshPosition();
        }

        /// <summary>
        /// The on exercise placed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ExercisePlaced(object sender, EventArgs e)
        {
            // Tells the shell an option exercise was sent, then closes this module.
            this.Cursor = Cursors.Arrow;
            this.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ClientStationOptionExerciseSent, -1));
            this.ShellKillMe();
        }

        private void ExerciseLogicPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // An amount change from the logic is copied back to the up/down control, and the
                // summary is rebuilt from the position, the amount and the underlying amount.
                case nameof(ContractOptionsExerciseLogic.Amount):
                    this.amountUpDown.Amount = this._exerciseLogic.Amount;
                    this.textBoxPositionSummary.Text = ExercisePositionSummary.BuildFromPosition(this._positionData, this._exerciseLogic.Amount, this._exerciseLogic.UnderlyingAmount);
                    this.UpdateUiData();
                    break;

                case nameof(ContractOptionsExerciseLogic.IsTradingEnabled):
                case nameof(ContractOptionsExerciseLogic.IsExercisePending):
                case nameof(ContractOptionsExerciseLogic.NetPosition):
                    this.UpdateUiState();
                    break;

                case nameof(ContractOptionsExerciseLogic.UnderlyingLastValue):
                case nameof(ContractOptionsExerciseLogic.CostOfExercise):
                    this.UpdateUiData();
                    break;

                // The pending initialisation completes only once the logic can validate; the
                // validation display is switched on and off with the same flag.
                case nameof(ContractOptionsExerciseLogic.CanValidate):
                    if (this._exerciseLogic.CanValidate && this._initializingPositionData)
                    {
                        this.FinishInitializingPosition();
                    }

                    this.validationProvider.IsEnabled = this._exerciseLogic.CanValidate;
                    break;
            }
        }
        #endregion

        //Lint -e{715} suppress parameter not used
        #region Form event handlers
        private void ButtonOkClick(object sender, EventArgs e)
        {
            // Hide any messages
            this.ShellHideMessage(false);
            // Messages are hidden first so earlier errors do not remain beside the new request;
            // approval and sending are left to the logic.
            this._exerciseLogic.RequestExercise();
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            this.ShellKillMe();
        }

        /// <summary>
        /// Each amount selection restarts the delay instead of updating the logic at once.
        /// </summary>
        private void AmountUpDownAmountSelected(object sender, EventArgs e)
        {
            this.StartUpdateDelayTimer();
        }
        #endregion

        //Lint -e{715} suppress sender not used
        #region Timer event handlers

        private void StartUpdateDelayTimer()
        {
            // Stop then Start restarts the countdown; for example selections at 0 ms and 300 ms
            // give a single Elapsed at about 800 ms.
            this._updateDelayTimer.Stop();
            this._updateDelayTimer.Start();

            // OK stays disabled until the pending amount has been applied.
            this.buttonOK.Enabled = false;
        }

        private void UpdateDelayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped so the timer fires once per burst of selections instead of repeating.
            this._updateDelayTimer.Stop();

            // OK is re-enabled unless the current validation result is Invalid, before the new
            // amount is written.
            this.buttonOK.Enabled = this._exerciseLogic.ValidationResult.Status != ValidationStatus.Invalid;

            // Hide any messages
            this.ShellHideMessage(false);

            if (this._exerciseLogic != null)
            {
                // If the logic rejects the amount with ArgumentException, the control is put back
                // to the logic's amount and the reason is shown.
                try
                {
                    // Lint -e{534} Suppress 'ignoring return value'
                    this._exerciseLogic.Amount = this.amountUpDown.Amount;
                }
                catch( ArgumentException ex )
                {
                    this.amountUpDown.Amount = this._exerciseLogic.Amount;
                    this.ShellShowMessage(ex.Message, MessageTypeError);
                }
            }
        }
        #endregion
    }
}
