/*
 * Presents the option trade ticket tab as a WinForms user control that ties a view model, created
 * in Initialize, to its own input controls and child panels. User edits to strike, barriers,
 * expiry, option type, exercise method, expiration cut and delta hedge raise UserChangedTradeData
 * and are then copied into the view model. In the other direction, the view model's
 * PropertyChanged notifications are mapped by property name back onto the controls. Initialize
 * must run before any member that reads the view model, because _viewModel is null until then.
 * Child panel size changes become this control's SizeChanged, except while the Initializing flag
 * is set, and GetHeight adds up the visible sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    /// <summary>
    /// The Options ticket view.
    /// </summary>
    public sealed class OptionView : UserControl, ITradeTicketTabView<IOptionViewModel, IForexOptionModel>
    {
        #region Private fields

        /// <summary>
        /// Created by the factory in Initialize and set to null in Dispose. Most handlers read it
        /// without a null check, so they depend on Initialize having run first.
        /// </summary>
        private IOptionViewModel _viewModel;

        /// <summary>
        /// Shared tooltip provider. The Tooltip setter copies it into the info, margin, market
        /// rates and price button panels, and expiry date updates pass it to the picker helper.
        /// </summary>
        private ToolTip _tooltip;

        /// <summary>
        /// Shell given to Initialize. It is used only to show pre-trade disclaimers.
        /// </summary>
        private IShell _shell;

        /// <summary>
        /// These four fields hold the same panel instances as the designer fields, taken in the
        /// constructor through IControlVisibility so GetHeight can ask whether each section is
        /// showing.
        /// </summary>
        private readonly IControlVisibility _marginPanelVisibility;

        private readonly IControlVisibility _marketRatesVisibility;

        private readonly IControlVisibility _infoVisibility;

        private readonly IControlVisibility _allocationVisibility;

        /// <summary>
        /// Delta read from the view model when a trade button is clicked. ViewModelTradeExecuted
        /// later passes this saved value, not the current delta, into the delta hedge module
        /// parameters.
        /// </summary>
        private double _deltaWhenRequestingDirectTrade;

        /// <summary>
        /// Backing flag for Initializing. While it is true, SubControl_SizeChanged drops child size
        /// notifications, so a burst of layout changes does not raise many size events.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Provider whose mappings SetupUIValidation added, or null when none was given. The
        /// TabIsSelected case toggles it, and DisableUIValidation clears it.
        /// </summary>
        private ValidationProvider _currentValidationProvider = null;

        private IContainer components;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the view model from the interface.
        /// </summary>
        [Browsable(false)]
        public ITradeTicketTabViewModel ViewModel => _viewModel;

        /// <summary>
        /// Gets the typed view model
        /// </summary>
        [Browsable(false)]
        public IOptionViewModel TypedViewModel => _viewModel;

        /// <summary>
        /// Gets the validator from the VideModel.
        /// </summary>
        /// <value>The validator to use.</value>
        /// <remarks>Only used for testing.</remarks>
        [Browsable(false)]
        public IValidator Validator => _viewModel?.Validator;

        /// <summary>
        /// The flag is a plain bool, not a counter. A single assignment of false ends suppression,
        /// and only a true-to-false change raises SizeChanged; true-to-true and false-to-false
        /// raise nothing.
        /// </summary>
        private bool Initializing
        {
            get => _initializing;
            set
            {
                // If initializing finishing, we will recompute the height now
                // Indeed, UI changes are not triggering HeightChanged in view initialization
                if (_initializing && !value)
                {
                    OnSizeChanged(EventArgs.Empty);
                }
                _initializing = value;
            }
        }

        /// <summary>
        /// Gets or sets the tool tip provider to use.
        /// </summary>
        /// <value>The tool tip provider.</value>
        public ToolTip Tooltip
        {
            get
            {
                return _tooltip;
            }

            set
            {
                // Assigning the same instance again does nothing. Otherwise the chained assignment
                // gives the field and the four listed panels the same provider; the allocation
                // panel is not in the chain.
                if (_tooltip != value)
                {
                    _tooltip =
                    panelInfo.ToolTipProvider =
                    panelMargin.ToolTipProvider =
                    panelMarketRates.ToolTipProvider =
                    panelPriceButtons.ToolTipProvider = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:OptionView"/> class.
        /// </summary>
        public OptionView()
        {
            // The designer controls must exist before the constructor stores the panels in the
            // visibility fields below.
            InitializeComponent();
            // Set after InitializeComponent, so these override any autoscale values the resources
            // applied to this control.
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            // Double buffering limits flicker while the many child panels are shown, hidden and
            // resized.
            DoubleBuffered = true;

            // InitializeComponent creates all four panels, so in normal construction these null
            // checks pass.
            _marginPanelVisibility = panelMargin ?? throw new ArgumentNullException();
            _marketRatesVisibility = panelMarketRates ?? throw new ArgumentNullException();
            _infoVisibility = panelInfo ?? throw new ArgumentNullException();
            _allocationVisibility = panelAllocation ?? throw new ArgumentNullException();
        }

        #region ITradeTicketTabView implementation

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="model">The model associated with the view. Must not be null.</param>
        /// <param name="factory">The factory used to create the view models.</param>
        /// <param name="shell">To access Panel and modules</param>
        public void Initialize(IForexOptionModel model, IViewModelFactory factory, IShell shell, ValidationProvider validationProvider)
        {
            // Model, factory and shell are required. validationProvider may be null, in which case
            // no error mappings are added.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            // Child size notifications are ignored from here until the end of the method, where
            // clearing the flag raises SizeChanged once.
            Initializing = true;

            _shell = shell;

            // The view model must exist before the subscriptions and panel setup below, because
            // each of them reads _viewModel.
            _viewModel = factory.CreateOptionViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.ShowPreTradeDisclaimer += ViewModel_ShowPreTradeDisclaimer;
            _viewModel.TradeDataUpdated += ViewModelTradeDataUpdated;
            _viewModel.TradeStateUpdated += ViewModelTradeStateUpdated;
            _viewModel.TradeExecuted += ViewModelTradeExecuted;
            _viewModel.LocaleChanged += ViewModelLocaleChanged;

            // The amount and allocation panels get the model and factory. The price buttons get
            // the view model and shell instead.
            panelAmount.Initialize(model, factory, false);
            panelAllocation.Initialize(model, factory);
            panelPriceButtons.Initialize(_viewModel, shell);
            // A trade button click saves the current delta and then raises UserChangedTradeData.
            panelPriceButtons.TradeActionClicked += panelPriceButtons_TradeActionClicked;

            // The mappings refer to the amount panel's validation placeholder and the allocation
            // key selector.
            SetupUIValidation(validationProvider);
            SubscribeToPanelModuleLaunchRequired();
            // Size subscriptions are attached here, but SubControl_SizeChanged ignores them until
            // Initializing is cleared below.
            SubscribeToPanelSizeChanged();

            // The selection, PriceSelected, value-changed and checked handlers attached here raise
            // UserChangedTradeData first and then copy the control's value into the view model.
            optionExerciseTypeCombo.SelectedValueChanged += ExerciseType_ValueChanged;
            optionTypeCombo.SelectedValueChanged += OptionType_SelectionChanged;
            optionStrikePriceUpDown.PriceSelected += StrikePrice_PriceSelected;
            optionExpiryDatePicker.ValueChanged += OptionExpiry_ValueChanged;
            optionDeltaHedgeCheckbox.CheckedChanged += DeltaHedge_CheckBoxChanged;

            // Each barrier has two handlers. PriceSelected also raises UserChangedTradeData, while
            // PriceChanged only copies the value, so spinning or programmatic changes update the
            // view model without that notification.
            optionLowerBarrierUpDown.PriceSelected += LowerBarrier_PriceSelected;
            optionLowerBarrierUpDown.PriceChanged += LowerBarrier_PriceChanged;
            optionUpperBarrierUpDown.PriceSelected += UpperBarrier_PriceSelected;
            optionUpperBarrierUpDown.PriceChanged += UpperBarrier_PriceChanged;

            optionExpirationCutSelector.SelectedValueChanged += ExpirationCut_SelectedValueChanged;

            cancelButton.Click += CancelButtonClick;

            // The margin panel also receives this view.
            panelMargin.Initialize(model, factory, this);
            panelMarketRates.Initialize(model, factory);

            panelInfo.Initialize(model, factory);
            // Info panel requests go to SubControl_RequestSetAmount, which sets the amount, and to
            // the handler that opens the trading conditions module.
            panelInfo.RequestSetAmount += SubControl_RequestSetAmount;
            panelInfo.RequestShowTradingConditions += SubControlRequestShowTradingConditions;

            // Populate expiration cut selector with enum values

            PopulateExpirationCut(_viewModel.ExpirationCut);

            // The label, the selector and their panel share one visibility flag, read once from
            // the view model.
            var showExpirationCutSelector = _viewModel.ShowExpirationCut;
            optionLabelExpirationCut.Visible = showExpirationCutSelector;
            optionExpirationCutSelector.Visible = showExpirationCutSelector;
            panelExpirationCut.Visible = showExpirationCutSelector;

            // Clearing the flag raises SizeChanged once, so the owner can call GetHeight with
            // every section set up.
            Initializing = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the amount field to formatted value. This is a special function used to force set
        /// the amount value field with an already formatted amount value from the quote (e.g. "1.23K").
        /// </summary>
        /// <param name="amountValue">The dirty value to set to the amount field</param>
        /// <returns>True, if the view model has accepted the value.</returns>
        public bool TrySetFormattedAmount(double amountValue)
        {
            // updates the amount directly
            _viewModel.AmountValue = amountValue;
            // The value is written as given, and AmountValueFormat is left as it was, unlike
            // TrySetRawAmount. True is returned on every path.
            return true;
        }

        /// <summary>
        /// Sets the amount field to a raw value.
        /// </summary>
        /// <param name="amount">The non-dirty amount to set to the amount field</param>
        /// <returns>True, if the view model has accepted the value.</returns>
        public bool TrySetRawAmount(double amount)
        {
            // The format is set before the value, so the view model already has Normal when
            // AmountValue changes.
            _viewModel.AmountValueFormat = global::Dalneza.Mits2.Communication.Clients.AmountInputFormat.Normal;
            _viewModel.AmountValue = amount;
            return true;
        }
        #endregion

        /// <summary>
        /// Handles a trade action clicked on the price buttons.
        /// </summary>
        private void panelPriceButtons_TradeActionClicked(object sender, EventArgs e)
        {
            // Saving the delta at click time means the hedge launched after execution uses this
            // value, even if the view model's delta changes before the executed event arrives.
            _deltaWhenRequestingDirectTrade = _viewModel.DeltaValue;

            OnUserChangedTradeData();
        }

        #region Sub views
        /// <summary>
        /// Sends size changes of six child panels to SubControl_SizeChanged. The amount, details
        /// and cancel button panels are not subscribed.
        /// </summary>
        private void SubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged += SubControl_SizeChanged;
            panelMarketRates.SizeChanged += SubControl_SizeChanged;
            panelMargin.SizeChanged += SubControl_SizeChanged;
            panelInfo.SizeChanged += SubControl_SizeChanged;
            panelPriceButtons.SizeChanged += SubControl_SizeChanged;
            panelOptionControls.SizeChanged += SubControl_SizeChanged;
        }

        /// <summary>
        /// Removes the same six subscriptions; called from Dispose.
        /// </summary>
        private void UnsubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged -= SubControl_SizeChanged;
            panelMarketRates.SizeChanged -= SubControl_SizeChanged;
            panelMargin.SizeChanged -= SubControl_SizeChanged;
            panelInfo.SizeChanged -= SubControl_SizeChanged;
            panelPriceButtons.SizeChanged -= SubControl_SizeChanged;
            panelOptionControls.SizeChanged -= SubControl_SizeChanged;
        }

        /// <summary>
        /// Only the allocation panel raises launches through this route. The trading conditions
        /// request from the info panel goes through OnModuleLaunchRequired instead.
        /// </summary>
        private void SubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired += SubControl_ModuleLaunchRequired;
        }

        private void UnsubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired -= SubControl_ModuleLaunchRequired;
        }

        /// <summary>
        /// Raised for launches requested by the allocation panel, by the info panel's trading
        /// conditions request and by a delta hedge after a trade executes.
        /// </summary>
        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;

        private void SubControl_ModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            // Re-raised with this view as the sender in place of the allocation panel.
            ModuleLaunchRequired.SafeInvoke(this, e);
        }

        private void SubControl_RequestSetAmount(object sender, SetAmountEventArgs e)
        {
            _viewModel.AmountValueFormat = global::Dalneza.Mits2.Communication.Clients.AmountInputFormat.Normal;
            // The sign is dropped, so a request for -250000 sets 250000 in Normal format. Focus
            // then moves to the amount field.
            _viewModel.AmountValue = Math.Abs(e.Amount);
            FocusAmountField();
        }
        private void SubControlRequestShowTradingConditions(object sender, EventArgs e)
        {
            // With no account selected the account id is empty. With no instrument the instrument
            // list stays empty.
            var parameters = new ModuleParameters
            {
                Account = _viewModel.Account?.AccountId ?? string.Empty
            };
            if (_viewModel.Instrument != null)
            {
                parameters.Instruments.Add(_viewModel.Instrument);
            }

            // The sender passed on is the info panel, not this view, because
            // OnModuleLaunchRequired keeps the sender it receives.
            OnModuleLaunchRequired(sender, new ModuleLaunchEventArgs("MyAccount.Reports.TradingConditions", parameters, LaunchState.Floating));
        }
        #endregion

        #region Validation related methods
        private void SetupUIValidation(ValidationProvider validationProvider)
        {
            if (validationProvider != null)
            {
                // Maps view model property names to the controls that show their errors. Barrier
                // and LowerBarrier both point at the lower barrier control, which also serves as
                // the single barrier input. AllocationKey and PositionBuildUp share the allocation
                // key selector.
                validationProvider.AddMapping("ExpiryDate", optionExpiryDatePicker,
                    ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("Strike", optionStrikePriceUpDown,
                    ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("PutCallType", optionTypeCombo,
                    ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("CashSettled", optionExerciseTypeCombo,
                    ErrorIconAlignment.MiddleRight);

                validationProvider.AddMapping("LowerBarrier", optionLowerBarrierUpDown,
                    ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("Barrier", optionLowerBarrierUpDown,
                    ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("UpperBarrier", optionUpperBarrierUpDown,
                    ErrorIconAlignment.MiddleRight);

                validationProvider.AddMapping("Amount", panelAmount.ValidationPlaceholder,
                    ErrorIconAlignment.MiddleRight);

                validationProvider.AddMapping("AllocationKey", panelAllocation.AllocationKeySelector,
                                      ErrorIconAlignment.TopRight);
                validationProvider.AddMapping("PositionBuildUp", panelAllocation.AllocationKeySelector,
                                      ErrorIconAlignment.TopRight);
            }


            // Stored even when null. In that case DisableUIValidation and the TabIsSelected case
            // both do nothing.
            _currentValidationProvider = validationProvider;
        }

        private void DisableUIValidation()
        {
            // Setting the field to null below makes a second call return here.
            if (_currentValidationProvider == null)
            {
                return;
            }

            _currentValidationProvider.ClearMapping();

            _currentValidationProvider = null;
        }

        #endregion

        /// <summary>
        ///   Gets the minimal height of the control.
        /// </summary>
        /// <returns>The minimal height</returns>
        public int GetHeight()
        {
            // Always counts the amount, option controls and details sections. Each of the four
            // child panels is added only while its visibility says so, and the cancel panel only
            // when the view model shows it. Example: 40 + 120 + 60, plus only the allocation panel
            // at 30, with no cancel button, gives 250.
            var height = 0;

            height += panelAmount.Height;
            height += panelOptionControls.Height;

            height += optionPanelDetails.Height;

            if (_allocationVisibility.IsControlVisible)
            {
                height += panelAllocation.Height;
            }

            if (_marketRatesVisibility.IsControlVisible)
            {
                height += panelMarketRates.Height;
            }

            if (_marginPanelVisibility.IsControlVisible)
            {
                height += panelMargin.Height;
            }

            if (_infoVisibility.IsControlVisible)
            {
                height += panelInfo.Height;
            }

            // Reads the view model, so GetHeight needs Initialize to have run.
            if (_viewModel.ShowCancelButton)
            {
                height += panelCancelButton.Height;
            }

            return height;
        }

        /// <summary>
        /// Update UI according to amount field
        /// </summary>
        public void FocusAmountField()
        {
            panelAmount.FocusAmountField();
        }

        /// <summary>
        /// Expose the AmountField for trade ticket to access it
        /// </summary>
        public AmountSelector AmountField => panelAmount.AmountField;

        /// <summary>
        /// Null cause Options tickets does not have a real price field
        /// </summary>
        public PriceUpDown PriceField => null;

        /// <summary>
        /// Get the context menus for this view
        /// </summary>
        /// <returns></returns>
        public ToolStripItem[] GetContextMenuItems()
        {
            // Items follow the order in which the view model lists their keys. A key with no case
            // here is skipped, so the array can be shorter than that list.
            var menuItems = new List<ToolStripItem>();
            foreach (var menuItem in _viewModel.GetContextMenuItems())
            {
                switch (menuItem)
                {
                    case "ContextMenuGreeksPresentation":
                        // True when Greeks are currently shown as Factor.
                        var greeksIsAmount = _viewModel.GreekPresentationType == Enums.GreekPresentation.Factor;
                        menuItems.Add(
                            TradeTicketContextMenuHelper
                                .GetMenuItem(Strings.ContextMenuShowGreeksAsFactor,
                                    ContextMenu_GreeksAsFactor, greeksIsAmount, true));
                        break;

                    case "ContextMenuDeltaHedge":
                        // The delta hedge and cash settled items pass view model flags as their
                        // last argument, where the Greeks and panel items pass true.
                        menuItems.Add(
                            TradeTicketContextMenuHelper
                                .GetMenuItem(Strings.ContextMenuDeltaHedge, ContextMenu_ShowDeltaHedge,
                                    _viewModel.ShowDeltaHedge, _viewModel.AllowDeltaHedge));
                        break;
                    case "ContextMenuCashSettled":
                        menuItems.Add(
                            TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuCashSettled,
                                ContextMenu_CashSettled, _viewModel.CashSettled, _viewModel.ShowExerciseMethod));
                        break;
                    case "ContextMenuShowMarketRatesPanel":
                        menuItems.Add(
                            TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuGreeksVisible,
                                ContextMenu_IsMarketRatesVisible,
                                _viewModel.MarketRatesAndGreeksPanelEnabledFromSettings, true));
                        break;
                    case "ContextMenuMarginPanelVisible":
                        menuItems.Add(
                            TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuMarginVisible,
                                ContextMenu_IsMarginPanelVisible,
                                _viewModel.MarginPanelEnabledFromSettings, true));
                        break;
                }
            }

            return menuItems.ToArray();
        }

        /// <summary>
        /// Configure the expiry date picker.
        /// </summary>
        private void ConfigureExpiryDatePicker()
        {
            // Layout is suspended so that the several property changes below lead to a single
            // layout pass at ResumeLayout.
            SuspendLayout();
            optionExpiryDatePicker.Enabled = _viewModel.EnableExpiryDatePicker;
            optionExpiryDatePicker.MinDate = _viewModel.MinExpiryDate;
            optionExpiryDatePicker.Format = DateTimePickerFormat.Custom;
            // The custom format comes from Formatting. ViewModelLocaleChanged calls this method
            // again, which picks up a new format after a locale change.
            optionExpiryDatePicker.CustomFormat = Formatting.GetDateTimePickerCustomFormat();
            // DateTime.MinValue stands for no expiry yet, and in that case the picker keeps its
            // current value.
            if (_viewModel.ExpiryDate != DateTime.MinValue)
            {
                UIHelper.SetDateTimeValueAndTooltip(optionExpiryDatePicker, _viewModel.ExpiryDate, DateTimeFormatType.Date, _tooltip);
            }

            ResumeLayout();
        }

        /// <summary>
        /// Configure the upper barrier
        /// </summary>
        private void ConfigureUpperBarrier()
        {
            SuspendLayout();
            // The upper barrier's enabled state is set here. The lower barrier has no such line;
            // its read-only state is set in EnableLowerBarrier instead.
            optionUpperBarrierUpDown.Enabled = _viewModel.EnableUpperBarrier;
            optionUpperBarrierUpDown.Increment = _viewModel.BarrierIncrement;
            optionUpperBarrierUpDown.FormatFlags = PriceFormatFlags.NoOptions;
            optionUpperBarrierUpDown.Decimals = _viewModel.BarrierDecimals;
            // Price is assigned after the step and decimals. If this raises PriceChanged, the
            // handler writes the same value back into the view model.
            optionUpperBarrierUpDown.Price = _viewModel.UpperBarrier;
            ResumeLayout();
        }

        /// <summary>
        /// Configure the lower barrier
        /// </summary>
        private void ConfigureLowerBarrier()
        {
            SuspendLayout();
            optionLowerBarrierUpDown.Increment = _viewModel.BarrierIncrement;
            optionLowerBarrierUpDown.FormatFlags = PriceFormatFlags.NoOptions;
            optionLowerBarrierUpDown.Decimals = _viewModel.BarrierDecimals;
            // Same sequence as the upper barrier. Any PriceChanged raised here copies the value
            // back into the view model through UpdateLowerBarrier.
            optionLowerBarrierUpDown.Price = _viewModel.LowerBarrier;
            ResumeLayout();
        }

        /// <summary>
        /// Configure the strike price
        /// </summary>
        private void ConfigureStrikePrice()
        {
            SuspendLayout();
            // The strike can be made read only here; EnableStrike controls whether it is shown.
            // Only PriceSelected is subscribed for the strike, with no PriceChanged handler like
            // the barriers have.
            optionStrikePriceUpDown.ReadOnly  = _viewModel.IsStrikeReadonly;
            optionStrikePriceUpDown.Increment = _viewModel.StrikeIncrement;
            optionStrikePriceUpDown.FormatFlags = PriceFormatFlags.NoOptions;
            optionStrikePriceUpDown.Decimals = _viewModel.StrikeDecimals;
            optionStrikePriceUpDown.Price = _viewModel.Strike;
            ResumeLayout();
        }

        /// <summary>
        /// Populating excercise type data and type combobox.
        /// </summary>
        private void PopulateExcerciseMethodType()
        {
            SuspendLayout();
            // BeginUpdate and EndUpdate stop the list from redrawing after each added item.
            optionExerciseTypeCombo.BeginUpdate();
            optionExerciseTypeCombo.Items.Clear();
            // Two entries, Spot and Cash, each carrying its enum value as IntData.
            // ExerciseType_ValueChanged compares that IntData with 2.
            optionExerciseTypeCombo.Items.Add(new SimpleComboItem(ClientStation.Strings.ExerciseMethodTypeSpot, (int)Enums.ExerciseMethodType.Spot));
            optionExerciseTypeCombo.Items.Add(new SimpleComboItem(ClientStation.Strings.ExerciseMethodTypeCash, (int)Enums.ExerciseMethodType.Cash));
            optionExerciseTypeCombo.DisplayMember = "Display";
            optionExerciseTypeCombo.ValueMember = "IntData";
            optionExerciseTypeCombo.EndUpdate();
            Enums.ExerciseMethodType type = _viewModel.ExerciseMethod;
            // The view model's exercise method is selected, with Spot passed as the default value.
            UIHelper.SelectComboBoxValueItemWithDefaultValue(optionExerciseTypeCombo, (int)type, (int)Enums.ExerciseMethodType.Spot);
            ResumeLayout();
        }

        /// <summary>
        /// Populating evaluation time data and type combobox.
        /// </summary>
        private void PopulateExpirationCut(ExpirationCut currentExpirationCut)
        {
            SuspendLayout();
            optionExpirationCutSelector.Enabled = _viewModel.EnableExpirationCut;
            optionExpirationCutSelector.BeginUpdate();
            optionExpirationCutSelector.Items.Clear();
            // Lists every ExpirationCut value in Enum.GetValues order, except UNKNOWN, each
            // labelled through StringHelper.
            foreach (ExpirationCut enumValue in Enum.GetValues(typeof(ExpirationCut)))
            {
                if(enumValue == ExpirationCut.UNKNOWN)
                    continue;

                optionExpirationCutSelector.Items.Add(new SimpleComboItem(StringHelper.GetString(enumValue), (int)enumValue));
            }
            //Setup expirationCut options
            optionExpirationCutSelector.DisplayMember = "Display";
            optionExpirationCutSelector.ValueMember = "IntData";
            optionExpirationCutSelector.EndUpdate();
            // The cut passed in is selected, with NY as the default. Initialize passes the view
            // model's current cut.
            UIHelper.SelectComboBoxValueItemWithDefaultValue(optionExpirationCutSelector, (int)currentExpirationCut, (int)ExpirationCut.NY);
            ResumeLayout();
        }

        /// <summary>
        /// Populate option type data and type combobox.
        /// </summary>
        private void PopulateOptionTypeCombo()
        {
            SuspendLayout();
            optionTypeCombo.Enabled = _viewModel.EnableCallPutType;
            // The current type is read before the items are cleared, and is used to reselect it
            // once the list is refilled.
            OptionType type = _viewModel.OptionType;
            optionTypeCombo.BeginUpdate();
            optionTypeCombo.Items.Clear();
            var types = _viewModel.GetLegalOptionTypes();
            // If the legal types are null, the combo is left empty with no selection. Otherwise
            // the current type is reselected, with Call as the default.
            if (types != null)
            {
                var count = types.Count();
                for (var index = 0; index < count; index++)
                {
                    // Items follow the order of GetLegalOptionTypes, each labelled through
                    // StringHelper with its enum value as IntData.
                    optionTypeCombo.Items.Add(
                        new SimpleComboItem(StringHelper.GetString(types.ElementAt(index)),
                            (int)types.ElementAt(index)));
                }

                optionTypeCombo.DisplayMember = "Display";
                optionTypeCombo.ValueMember = "IntData";
                UIHelper.SelectComboBoxValueItemWithDefaultValue(optionTypeCombo, (int)type, (int)OptionType.Call);
            }

            optionTypeCombo.EndUpdate();
            ResumeLayout();
        }

        /// <summary>
        /// Set the value to the view models lower barrier field
        /// when price is selected by the user. And selet the exercise type
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void LowerBarrier_PriceSelected(object sender, EventArgs e)
        {
            // The notification goes out before the copy, so listeners run while the view model
            // still holds the previous barrier.
            OnUserChangedTradeData();
            UpdateLowerBarrier();
        }

        /// <summary>
        /// Set the value to the view models lower barrier
        /// when price value is changed. Could be when the spin up/down progress
        /// or when the value is changed by llab infront for insance
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void LowerBarrier_PriceChanged(object sender, EventArgs e)
        {
            UpdateLowerBarrier();
        }

        /// <summary>
        /// Update the view model with changes from the view
        /// </summary>
        private void UpdateLowerBarrier()
        {
            // Both lower barrier handlers end here, copying the control's Price as it stands.
            _viewModel.LowerBarrier = optionLowerBarrierUpDown.Price;
        }

        /// <summary>
        /// Set the value to the view models upper barrier field
        /// when price is selected by the user. And selet the exercise type
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void UpperBarrier_PriceSelected(object sender, EventArgs e)
        {
            // Same order as the lower barrier: the notification comes first, then the copy.
            OnUserChangedTradeData();
            UpdateUpperBarrier();
        }

        /// <summary>
        /// Set the value to the view models upper barrier
        /// when price value is changed. Could be when the spin up/down progress
        /// or when the value is changed by llab infront for insance
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void UpperBarrier_PriceChanged(object sender, EventArgs e)
        {
            UpdateUpperBarrier();
        }

        /// <summary>
        /// Update the view model with changes from the view
        /// </summary>
        private void UpdateUpperBarrier()
        {
            // Both upper barrier handlers end here.
            _viewModel.UpperBarrier = optionUpperBarrierUpDown.Price;
        }

        /// <summary>
        /// Set the value to the view models strike field
        /// when price is selected by the user. And selet the exercise type
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void StrikePrice_PriceSelected(object sender, EventArgs e)
        {
            // The notification is raised before the strike is written to the view model.
            OnUserChangedTradeData();
            _viewModel.Strike = optionStrikePriceUpDown.Price;
        }

        /// <summary>
        /// Set the value to the view model type field
        /// when the type field is changed if its supposed to
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OptionType_SelectionChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            var selected = optionTypeCombo.SelectedItem as SimpleComboItem;
            // The type is written only when an item is selected and an instrument is set. Without
            // an instrument the change still raises UserChangedTradeData but leaves the view model
            // unchanged.
            if (selected != null && _viewModel.Instrument != null)
            {
                _viewModel.OptionType = (OptionType)selected.IntData;
            }
        }


        /// <summary>
        /// Set the value to the view model expirationCutType field
        /// when the evaluation time field is changed if its supposed to
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void ExpirationCut_SelectedValueChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();

            var selected = optionExpirationCutSelector.SelectedItem as SimpleComboItem;
            // A null selection, for example after the items are cleared, only raises the
            // notification.
            if (selected != null)
            {
                _viewModel.ExpirationCut = (ExpirationCut)selected.IntData;
            }
        }

        /// <summary>
        /// Set the value to the view model exercise field
        /// when the type and exercise fields is changed if its supposed to
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void ExerciseType_ValueChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();

            var selected = optionExerciseTypeCombo.SelectedItem as SimpleComboItem;
            if (selected != null)
            {
                // CashSettled becomes true only when the selected item's IntData equals 2. Any
                // other selection sets it to false.
                _viewModel.CashSettled = (2 == selected.IntData);
            }
        }


        /// <summary>
        /// Updates the view models value for the deltaHedge
        /// when the checkbox is clicked
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void DeltaHedge_CheckBoxChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            // Writes ShowDeltaHedge. The view model's ShowDeltaHedge notification then syncs the
            // checkbox and its enabled state again.
            _viewModel.ShowDeltaHedge = optionDeltaHedgeCheckbox.Checked;
        }

        /// <summary>
        /// Updates the view models value for the expire date
        /// from the user selections in the date picker control
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OptionExpiry_ValueChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            // SpecifyKind marks the value as UTC without converting it, so a picked midnight stays
            // midnight, now tagged as UTC.
            _viewModel.ExpiryDate = DateTime.SpecifyKind(optionExpiryDatePicker.Value, DateTimeKind.Utc);
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Closing is left to the subscribers of CloseModule.
            OnModuleClose();
        }

        private void ContextMenu_GreeksAsFactor(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                // Toggles the presentation. Amount becomes Factor, and any other current value,
                // Factor included, becomes Amount.
                if (_viewModel.GreekPresentationType == Enums.GreekPresentation.Amount)
                {
                    _viewModel.GreekPresentationType = Enums.GreekPresentation.Factor;
                }
                else
                {
                    _viewModel.GreekPresentationType = Enums.GreekPresentation.Amount;
                }
            }
        }

        /// <summary>
        /// Each of these menu handlers flips one view model flag. The view then follows through
        /// PropertyChanged where a case exists for that property, as for ShowDeltaHedge and
        /// CashSettled.
        /// </summary>
        private void ContextMenu_ShowDeltaHedge(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.ShowDeltaHedge = !_viewModel.ShowDeltaHedge;
            }
        }

        private void ContextMenu_CashSettled(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.CashSettled = !_viewModel.CashSettled;
            }
        }

        private void ContextMenu_IsMarketRatesVisible(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.MarketRatesAndGreeksPanelEnabledFromSettings = !_viewModel.MarketRatesAndGreeksPanelEnabledFromSettings;
            }
        }

        private void ContextMenu_IsMarginPanelVisible(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.MarginPanelEnabledFromSettings = !_viewModel.MarginPanelEnabledFromSettings;
            }
        }

        /// <summary>
        /// Calculates whole HeightChanged if a child has changed size. Only if not initializing
        /// </summary>
        private void SubControl_SizeChanged(object sender, EventArgs e)
        {
            // During Initialize or an instrument switch, child size changes are dropped here.
            // Clearing Initializing then raises one SizeChanged instead.
            if (!Initializing)
            {
                OnSizeChanged();
            }
        }

        /// <summary>
        /// Set the view invisible to mean its excluded.
        /// Also updates the viewmodel cash settled value to false if that make sense
        /// </summary>
        private void ConfigureExerciseMethod()
        {
            SuspendLayout();

            // The combo, its label and its panel are shown or hidden together.
            var showExerciseMethod = _viewModel.ShowExerciseMethod;
            optionExerciseTypeCombo.Visible = showExerciseMethod;
            optionLabelExerciseType.Visible = showExerciseMethod;
            panelExercise.Visible = showExerciseMethod;

            // CashSettled is cleared when the exercise method is hidden and left unchanged when it
            // is shown: true with false gives false, and true with true stays true.
            _viewModel.CashSettled &= showExerciseMethod && true;

            ResumeLayout();
        }

        private void UpdateAmountPanel()
        {
            // Min size
            panelAmount.Minimum = _viewModel.OptionContractSize;

            panelAmount.Enabled = _viewModel.EnableAmount;
        }

        private void UpdateCancelButtonVisibility()
        {
            panelCancelButton.Visible = _viewModel.ShowCancelButton;
        }

        /// <summary>
        /// Update view according to option type setting
        /// </summary>
        private void UpdateOptionTypeUI()
        {
            SuspendLayout();

            // Lower and upper barriers are applied first. ShowSingleBarrier then overrides both:
            // only the lower control stays visible, relabelled as the single barrier, and the
            // upper one is marked inactive.
            EnableStrike(_viewModel.ShowStrike);

            EnableDeltaHedge(_viewModel.AllowDeltaHedge);

            EnableUpperBarrier(_viewModel.ShowUpperBarrier);

            EnableLowerBarrier(_viewModel.ShowLowerBarrier);

            if (_viewModel.ShowSingleBarrier)
            {
                EnableSingleBarrier();
            }

            // Selects the current option type, with UNKNOWN as the fallback value.
            UIHelper.SelectComboBoxValueItem(optionTypeCombo, (int)_viewModel.OptionType, (int)OptionType.UNKNOWN);
            ResumeLayout();
        }

        private void EnableStrike(bool enable)
        {
            optionStrikePriceUpDown.Visible = enable;

            optionLabelStrike.Visible = enable;
        }

        private void EnableLowerBarrier(bool enable)
        {
            // The label text is reset on every call, which undoes the single barrier label that
            // EnableSingleBarrier may have set earlier.
            optionLowerBarrierLabel.Text = Strings.ForexOptionsLowerBarrierLabel;
            optionLowerBarrierUpDown.ReadOnly = _viewModel.IsLowerBarrierReadonly;
            optionLowerBarrierLabel.Visible = enable;
            optionLowerBarrierUpDown.Visible = enable;
            panelLowerBarrier.Visible = enable;
            // The view model is told which barrier inputs are active, so its state follows what is
            // visible.
            _viewModel.IsLowerBarrierActive = enable;
        }

        private void EnableUpperBarrier(bool enable)
        {
            optionUpperBarrierLabel.Text = Strings.ForexOptionsUpperBarrierLabel;
            optionUpperBarrierLabel.Visible = enable;
            optionUpperBarrierUpDown.Visible = enable;
            panelUpperBarrier.Visible = enable;
            _viewModel.IsUpperBarrierActive = enable;
        }

        private void EnableSingleBarrier()
        {
            // Reuses the lower barrier control for the single barrier and hides the upper one.
            // This is the only place that shows the barrier label text.
            optionLowerBarrierLabel.Text = Strings.ForexOptionsBarrierLabel;
            optionLowerBarrierLabel.Visible = true;
            optionLowerBarrierUpDown.Visible = true;
            panelLowerBarrier.Visible = true;
            _viewModel.IsLowerBarrierActive = true;

            optionUpperBarrierLabel.Visible = false;
            optionUpperBarrierUpDown.Visible = false;
            panelUpperBarrier.Visible = false;
            _viewModel.IsUpperBarrierActive = false;
        }


        private void EnableDeltaHedge(bool enable)
        {
            // When delta hedge is not allowed, the box is disabled and unchecked. If it was
            // checked, CheckedChanged then sets ShowDeltaHedge to false and raises
            // UserChangedTradeData.
            optionDeltaHedgeCheckbox.Enabled = enable;
            if (!enable)
            {
                optionDeltaHedgeCheckbox.Checked = false;
            }
        }

        #region Events

        private void OnUserChangedTradeData()
        {
            UserChangedTradeData.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised on user edits, before the edited value reaches the view model, and on trade
        /// button clicks.
        /// </summary>
        public event EventHandler UserChangedTradeData;

        private void OnModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            // Keeps the caller's sender, unlike SubControl_ModuleLaunchRequired, which puts this
            // view in its place.
            ModuleLaunchRequired.SafeInvoke(sender, e);
        }

        private void OnSizeChanged()
        {
            OnSizeChanged(EventArgs.Empty);
        }

        public event EventHandler CloseModule;

        private void OnModuleClose()
        {
            CloseModule.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The interface event maps onto Control.SizeChanged, which this view raises through
        /// OnSizeChanged.
        /// </summary>
        event EventHandler ITradeTicketTabView.SizeChanged
        {
            add
            {
                SizeChanged += value;
            }
            remove
            {
                SizeChanged -= value;
            }
        }

        /// <summary>
        /// Subscribing or unsubscribing throws NotSupportedException, so hosts must not attach to
        /// this event on this view.
        /// </summary>
        public event EventHandler ForwardDateChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Same as ForwardDateChanged: any subscription attempt throws NotSupportedException.
        /// </summary>
        public event EventHandler ContractOptionsInstrumentChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        #endregion

        #region ViewModel Event Handlers

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names without a case are ignored. Several cases check _viewModel for null.
            switch (e.PropertyName)
            {
                case "TabIsSelected":
                    if (_currentValidationProvider != null)
                    {
                        // Validation errors are shown only while this tab is selected.
                        _currentValidationProvider.IsEnabled = _viewModel.TabIsSelected;
                    }
                    break;

                case "Instrument":
                    // An instrument change rebuilds the whole option area between a true/false
                    // pair of Initializing, so the child resizes it causes lead to a single
                    // SizeChanged. The combos are refilled before UpdateOptionTypeUI selects
                    // within the new list.
                    Initializing = true;
                    UpdateAmountPanel();
                    PopulateOptionTypeCombo();
                    PopulateExcerciseMethodType();
                    ConfigureExpiryDatePicker();
                    ConfigureUpperBarrier();
                    ConfigureLowerBarrier();
                    ConfigureStrikePrice();
                    UpdateOptionTypeUI();
                    UpdateCancelButtonVisibility();
                    Initializing = false;
                    break;

                case "Account":
                    {
                        // On an account change the legal option types are queried again and the
                        // type dependent controls are reapplied.
                        PopulateOptionTypeCombo();
                        UpdateOptionTypeUI();
                    }

                    break;

                case "Strike":
                    if (_viewModel != null)
                    {
                        optionStrikePriceUpDown.Price = _viewModel.Strike;
                    }

                    break;

                case "ExpiryDate":
                    // Any ArgumentException thrown while updating the picker is logged and not
                    // rethrown.
                    try
                    {
                        if (_viewModel != null)
                        {
                            UIHelper.SetDateTimeValueAndTooltip(optionExpiryDatePicker, _viewModel.ExpiryDate, DateTimeFormatType.Date, Tooltip);
                        }
                    }
                    catch (ArgumentException exception)
                    {
                        ClientStation.Log.Error(exception.Message);
                    }

                    break;

                case "PutCallType":

                    // PutCallType only reselects the combo. OptionType also reshapes the strike,
                    // barriers and exercise method.
                    UIHelper.SelectComboBoxValueItem(optionTypeCombo, (int)_viewModel.OptionType, (int)OptionType.UNKNOWN);
                    break;


                case "OptionType":

                    UpdateOptionTypeUI();
                    // Run after the type UI, and may clear CashSettled when the new type hides the
                    // exercise method.
                    ConfigureExerciseMethod();
                    break;

                case "LowerBarrier":
                    if (_viewModel != null)
                    {
                        optionLowerBarrierUpDown.Price = _viewModel.LowerBarrier;
                    }

                    break;

                case "UpperBarrier":
                    if (_viewModel != null)
                    {
                        optionUpperBarrierUpDown.Price = _viewModel.UpperBarrier;
                    }

                    break;

                case "ExpirationCut":
                    if (_viewModel != null)
                    {
                        UIHelper.SelectComboBoxValueItemWithDefaultValue(optionExpirationCutSelector, (int)_viewModel.ExpirationCut, (int)ExpirationCut.NY);
                    }

                    break;

                case "CashSettled":
                    if (_viewModel != null)
                    {
                        UIHelper.SelectComboBoxValueItemWithDefaultValue(optionExerciseTypeCombo, (int)_viewModel.ExerciseMethod, (int)Enums.ExerciseMethodType.Spot);
                    }

                    break;

                // Setting Checked to a different value raises CheckedChanged, which writes the
                // same ShowDeltaHedge back and also raises UserChangedTradeData.
                case nameof(IOptionViewModel.ShowDeltaHedge):
                    if (_viewModel != null)
                    {
                        optionDeltaHedgeCheckbox.Checked = _viewModel.ShowDeltaHedge;
                        // Need to udpate when ShowDeltaHedge may lead to AllowDeltaHedge to change
                        EnableDeltaHedge(_viewModel.AllowDeltaHedge);
                    }

                    break;
                case "DefaultSettings":

                    // Reapplies the option controls from the view model.
                    UpdateDefaultSettings();
                    break;

                case nameof(IOptionViewModel.OptionContractSize):

                    UpdateAmountPanel();
                    break;
            }
        }

        private void ViewModel_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            // Disclaimer display is handed to the helper along with the shell given to Initialize.
            TradeUIHelper.ShowPreTradeDisclaimers(_shell, e);
        }

        private void ViewModelLocaleChanged(object sender, EventArgs e)
        {
            // A locale change redraws the formatted amounts, prices and dates. The expiry picker
            // is reconfigured so it picks up the new custom date format.
            panelAmount.ForceDisplayRefresh();

            ConfigureExpiryDatePicker();
            optionStrikePriceUpDown.ForceDisplayRefresh();
            optionLowerBarrierUpDown.ForceDisplayRefresh();
            optionUpperBarrierUpDown.ForceDisplayRefresh();
            panelPriceButtons.Invalidate();
        }

        private void UpdateDefaultSettings()
        {
            if (_viewModel != null)
            {
                optionDeltaHedgeCheckbox.Checked = _viewModel.ShowDeltaHedge;

                ConfigureStrikePrice();
                ConfigureUpperBarrier();
                ConfigureLowerBarrier();
                ConfigureExpiryDatePicker();
                UpdateOptionTypeUI();
                ConfigureExerciseMethod();
            }
        }

        /// <summary>
        /// Handle a trade data state update from the ViewModel.
        /// </summary>
        private void ViewModelTradeDataUpdated(object sender, EventArgs e)
        {
            // A trade data update refreshes both the quotes and the price controls, whereas a
            // state update refreshes only the quotes.
            panelPriceButtons.PopulatePriceControlQuotes();
            panelPriceButtons.PopulatePriceControls();
        }

        /// <summary>
        /// Handle a trade state update from the ViewModel.
        /// </summary>
        /// <param name="sender">Intentionally not used.</param>
        /// <param name="e">Intentionally not used.</param>
        private void ViewModelTradeStateUpdated(object sender, EventArgs e)
        {
            panelPriceButtons.PopulatePriceControlQuotes();

            // Disabling this control also disables its child controls, so the whole ticket is
            // locked while the view model disallows input.
            Enabled = _viewModel.IsUserInputAllowed;
        }

        /// <summary>
        /// Handle a trade executed update from the ViewModel.
        /// </summary>
        private void ViewModelTradeExecuted(object sender, global::Dalneza.Mits2.Communication.Clients.TradeExecutedEventArgs e)
        {
            // Ignored while the view is disposing or when no instrument is set.
            if (Disposing || _viewModel.Instrument == null)
            {
                return;
            }

            // The hedge uses the delta saved at the trade button click, together with the
            // execution's order, account, side, amount and put/call type.
            if (_viewModel.CanLaunchDeltaHedge(e.OrderId))
            {
                var parameters = ModuleParameterHelper.CreateParametersForDeltaHedgeForexOptions(
                   e.OrderId, e.Account, e.BuySell, e.Amount, _deltaWhenRequestingDirectTrade, e.ContractParameters.PutCallType);
                OnModuleLaunchRequired(sender, new ModuleLaunchEventArgs(@"Trade.Forex.DeltaHedgePosition", parameters, LaunchState.Default));
            }

            // In options board mode the ticket closes itself after each execution, after any hedge
            // launch above.
            if (_viewModel.IsOptionsBoardMode)
            {
                OnModuleClose();
            }
        }
        #endregion

        #region IDisposable implementation
        protected override void Dispose(bool disposing)
        {
            // Teardown runs only on an explicit dispose that has not completed yet, and it happens
            // before base.Dispose disposes the child controls.
            if (disposing && !IsDisposed)
            {
                // Validation mappings are cleared before the controls they point at are disposed.
                DisableUIValidation();

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.ShowPreTradeDisclaimer -= ViewModel_ShowPreTradeDisclaimer;
                    _viewModel.TradeDataUpdated -= ViewModelTradeDataUpdated;
                    _viewModel.TradeStateUpdated -= ViewModelTradeStateUpdated;
                    _viewModel.TradeExecuted -= ViewModelTradeExecuted;
                    _viewModel.LocaleChanged -= ViewModelLocaleChanged;
                    // The view model created in Initialize is disposed here once its handlers are
                    // detached.
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                // Detaches the control handlers attached in Initialize, so later control events no
                // longer reach the view model.
                optionExerciseTypeCombo.SelectedValueChanged -= ExerciseType_ValueChanged;
                optionTypeCombo.SelectedValueChanged -= OptionType_SelectionChanged;

                optionStrikePriceUpDown.PriceSelected -= StrikePrice_PriceSelected;

                optionExpiryDatePicker.ValueChanged -= OptionExpiry_ValueChanged;

                optionDeltaHedgeCheckbox.CheckedChanged -= DeltaHedge_CheckBoxChanged;

                optionLowerBarrierUpDown.PriceSelected -= LowerBarrier_PriceSelected;
                optionLowerBarrierUpDown.PriceChanged -= LowerBarrier_PriceChanged;

                optionUpperBarrierUpDown.PriceSelected -= UpperBarrier_PriceSelected;
                optionUpperBarrierUpDown.PriceChanged -= UpperBarrier_PriceChanged;

                optionExpirationCutSelector.SelectedValueChanged -= ExpirationCut_SelectedValueChanged;

                cancelButton.Click -= CancelButtonClick;

                panelInfo.RequestShowTradingConditions -= SubControlRequestShowTradingConditions;
                panelInfo.RequestSetAmount -= SubControl_RequestSetAmount;

                panelAmount.Dispose();

                // Size and module launch subscriptions are removed through their paired helpers.
                UnsubscribeToPanelSizeChanged();
                UnsubscribeToPanelModuleLaunchRequired();

                components?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region View components

        /// <summary>
        /// Initializes the view controls.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OptionView));
            this.optionPanelDetails = new Panel();
            this.optionTypeCombo = new ComboBox();
            this.optionExpiryDatePicker = new DateTimePicker();
            this.optionLabelType = new Label();
            this.optionLabelExpiry = new Label();
            this.optionStrikePriceUpDown = new PriceUpDown();
            this.optionLabelStrike = new Label();
            this.panelOptionControls = new Panel();
            this.panelExpirationCut = new Panel();
            this.optionExpirationCutSelector = new ComboBox();
            this.optionLabelExpirationCut = new Label();
            this.panelDeltaHedge = new Panel();
            this.optionDeltaHedgeCheckbox = new CheckBox();
            this.panelExercise = new Panel();
            this.optionExerciseTypeCombo = new ComboBox();
            this.optionLabelExerciseType = new Label();
            this.panelPriceButtons = new TradeButtonsControl();
            this.panelUpperBarrier = new Panel();
            this.optionUpperBarrierLabel = new Label();
            this.optionUpperBarrierUpDown = new PriceUpDown();
            this.panelLowerBarrier = new Panel();
            this.optionLowerBarrierLabel = new Label();
            this.optionLowerBarrierUpDown = new PriceUpDown();
            this.panelStrikePrice = new Panel();
            this.panelMarketRates = new MarketRatesAndGreeksPanelControl();
            this.panelMargin = new MarginPanelControl();
            this.panelInfo = new InformationPanelControl();
            this.panelAllocation = new AllocationPanelControl();
            this.panelCancelButton = new Panel();
            this.cancelButton = new Button();
            this.panelAmount = new AmountPanelControl();
            this.optionPanelDetails.SuspendLayout();
            this.panelOptionControls.SuspendLayout();
            this.panelExpirationCut.SuspendLayout();
            this.panelDeltaHedge.SuspendLayout();
            this.panelExercise.SuspendLayout();
            this.panelUpperBarrier.SuspendLayout();
            this.panelLowerBarrier.SuspendLayout();
            this.panelStrikePrice.SuspendLayout();
            this.panelCancelButton.SuspendLayout();
            this.SuspendLayout();
            //
            // optionPanelDetails
            //
            this.optionPanelDetails.Controls.Add(this.optionTypeCombo);
            this.optionPanelDetails.Controls.Add(this.optionExpiryDatePicker);
            this.optionPanelDetails.Controls.Add(this.optionLabelType);
            this.optionPanelDetails.Controls.Add(this.optionLabelExpiry);
            resources.ApplyResources(this.optionPanelDetails, "optionPanelDetails");
            this.optionPanelDetails.Name = "optionPanelDetails";
            //
            // optionTypeCombo
            //
            this.optionTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.optionTypeCombo, "optionTypeCombo");
            this.optionTypeCombo.Name = "optionTypeCombo";
            //
            // optionExpiryDatePicker
            //
            this.optionExpiryDatePicker.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(this.optionExpiryDatePicker, "optionExpiryDatePicker");
            this.optionExpiryDatePicker.Name = "optionExpiryDatePicker";
            //
            // optionLabelType
            //
            resources.ApplyResources(this.optionLabelType, "optionLabelType");
            this.optionLabelType.Name = "optionLabelType";
            //
            // optionLabelExpiry
            //
            resources.ApplyResources(this.optionLabelExpiry, "optionLabelExpiry");
            this.optionLabelExpiry.Name = "optionLabelExpiry";
            //
            // optionStrikePriceUpDown
            //
            resources.ApplyResources(this.optionStrikePriceUpDown, "optionStrikePriceUpDown");
            this.optionStrikePriceUpDown.Name = "optionStrikePriceUpDown";
            this.optionStrikePriceUpDown.UseRounding = false;
            //
            // optionLabelStrike
            //
            resources.ApplyResources(this.optionLabelStrike, "optionLabelStrike");
            this.optionLabelStrike.Name = "optionLabelStrike";
            //
            // panelOptionControls
            //
            resources.ApplyResources(this.panelOptionControls, "panelOptionControls");
            this.panelOptionControls.Controls.Add(this.panelExpirationCut);
            this.panelOptionControls.Controls.Add(this.panelDeltaHedge);
            this.panelOptionControls.Controls.Add(this.panelExercise);
            this.panelOptionControls.Controls.Add(this.panelPriceButtons);
            this.panelOptionControls.Controls.Add(this.panelUpperBarrier);
            this.panelOptionControls.Controls.Add(this.panelLowerBarrier);
            this.panelOptionControls.Controls.Add(this.panelStrikePrice);
            this.panelOptionControls.Name = "panelOptionControls";
            //
            // panelExpirationCut
            //
            this.panelExpirationCut.Controls.Add(this.optionExpirationCutSelector);
            this.panelExpirationCut.Controls.Add(this.optionLabelExpirationCut);
            resources.ApplyResources(this.panelExpirationCut, "panelExpirationCut");
            this.panelExpirationCut.Name = "panelExpirationCut";
            //
            // optionExpirationCutSelector
            //
            this.optionExpirationCutSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            this.optionExpirationCutSelector.FormattingEnabled = true;
            resources.ApplyResources(this.optionExpirationCutSelector, "optionExpirationCutSelector");
            this.optionExpirationCutSelector.Name = "optionExpirationCutSelector";
            //
            // optionLabelExpirationCut
            //
            resources.ApplyResources(this.optionLabelExpirationCut, "optionLabelExpirationCut");
            this.optionLabelExpirationCut.Name = "optionLabelExpirationCut";
            //
            // panelDeltaHedge
            //
            resources.ApplyResources(this.panelDeltaHedge, "panelDeltaHedge");
            this.panelDeltaHedge.Controls.Add(this.optionDeltaHedgeCheckbox);
            this.panelDeltaHedge.Name = "panelDeltaHedge";
            //
            // optionDeltaHedgeCheckbox
            //
            resources.ApplyResources(this.optionDeltaHedgeCheckbox, "optionDeltaHedgeCheckbox");
            this.optionDeltaHedgeCheckbox.Name = "optionDeltaHedgeCheckbox";
            this.optionDeltaHedgeCheckbox.UseVisualStyleBackColor = true;
            //
            // panelExercise
            //
            this.panelExercise.Controls.Add(this.optionExerciseTypeCombo);
            this.panelExercise.Controls.Add(this.optionLabelExerciseType);
            resources.ApplyResources(this.panelExercise, "panelExercise");
            this.panelExercise.Name = "panelExercise";
            //
            // optionExerciseTypeCombo
            //
            this.optionExerciseTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.optionExerciseTypeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.optionExerciseTypeCombo, "optionExerciseTypeCombo");
            this.optionExerciseTypeCombo.Name = "optionExerciseTypeCombo";
            //
            // optionLabelExerciseType
            //
            resources.ApplyResources(this.optionLabelExerciseType, "optionLabelExerciseType");
            this.optionLabelExerciseType.Name = "optionLabelExerciseType";
            //
            // panelPriceButtons
            //
            resources.ApplyResources(this.panelPriceButtons, "panelPriceButtons");
            this.panelPriceButtons.Name = "panelPriceButtons";
            this.panelPriceButtons.ToolTipProvider = null;
            //
            // panelUpperBarrier
            //
            this.panelUpperBarrier.Controls.Add(this.optionUpperBarrierLabel);
            this.panelUpperBarrier.Controls.Add(this.optionUpperBarrierUpDown);
            resources.ApplyResources(this.panelUpperBarrier, "panelUpperBarrier");
            this.panelUpperBarrier.Name = "panelUpperBarrier";
            //
            // optionUpperBarrierLabel
            //
            resources.ApplyResources(this.optionUpperBarrierLabel, "optionUpperBarrierLabel");
            this.optionUpperBarrierLabel.Name = "optionUpperBarrierLabel";
            //
            // optionUpperBarrierUpDown
            //
            resources.ApplyResources(this.optionUpperBarrierUpDown, "optionUpperBarrierUpDown");
            this.optionUpperBarrierUpDown.ForceUpdateOnIncrementChange = true;
            this.optionUpperBarrierUpDown.Name = "optionUpperBarrierUpDown";
            this.optionUpperBarrierUpDown.UseRounding = false;
            //
            // panelLowerBarrier
            //
            this.panelLowerBarrier.Controls.Add(this.optionLowerBarrierLabel);
            this.panelLowerBarrier.Controls.Add(this.optionLowerBarrierUpDown);
            resources.ApplyResources(this.panelLowerBarrier, "panelLowerBarrier");
            this.panelLowerBarrier.Name = "panelLowerBarrier";
            //
            // optionLowerBarrierLabel
            //
            resources.ApplyResources(this.optionLowerBarrierLabel, "optionLowerBarrierLabel");
            this.optionLowerBarrierLabel.Name = "optionLowerBarrierLabel";
            //
            // optionLowerBarrierUpDown
            //
            resources.ApplyResources(this.optionLowerBarrierUpDown, "optionLowerBarrierUpDown");
            this.optionLowerBarrierUpDown.ForceUpdateOnIncrementChange = true;
            this.optionLowerBarrierUpDown.Name = "optionLowerBarrierUpDown";
            this.optionLowerBarrierUpDown.UseRounding = false;
            //
            // panelStrikePrice
            //
            resources.ApplyResources(this.panelStrikePrice, "panelStrikePrice");
            this.panelStrikePrice.Controls.Add(this.optionStrikePriceUpDown);
            this.panelStrikePrice.Controls.Add(this.optionLabelStrike);
            this.panelStrikePrice.Name = "panelStrikePrice";
            //
            // panelMarketRates
            //
            resources.ApplyResources(this.panelMarketRates, "panelMarketRates");
            this.panelMarketRates.Name = "panelMarketRates";
            this.panelMarketRates.ToolTipProvider = null;
            //
            // panelMargin
            //
            resources.ApplyResources(this.panelMargin, "panelMargin");
            this.panelMargin.Name = "panelMargin";
            this.panelMargin.ToolTipProvider = null;
            //
            // panelInfo
            //
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.ToolTipProvider = null;
            //
            // panelAllocation
            //
            resources.ApplyResources(this.panelAllocation, "panelAllocation");
            this.panelAllocation.Name = "panelAllocation";
            this.panelAllocation.ToolTipProvider = null;
            //
            // panelCancelButton
            //
            this.panelCancelButton.Controls.Add(this.cancelButton);
            resources.ApplyResources(this.panelCancelButton, "panelCancelButton");
            this.panelCancelButton.Name = "panelCancelButton";
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // panelAmount
            //
            resources.ApplyResources(this.panelAmount, "panelAmount");
            this.panelAmount.Name = "panelAmount";
            //
            // OptionView
            //
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelCancelButton);
            this.Controls.Add(this.panelMarketRates);
            this.Controls.Add(this.panelMargin);
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.panelOptionControls);
            this.Controls.Add(this.optionPanelDetails);
            this.Controls.Add(this.panelAmount);
            this.Controls.Add(this.panelAllocation);
            resources.ApplyResources(this, "$this");
            this.Name = "OptionView";
            this.optionPanelDetails.ResumeLayout(false);
            this.panelOptionControls.ResumeLayout(false);
            this.panelOptionControls.PerformLayout();
            this.panelExpirationCut.ResumeLayout(false);
            this.panelDeltaHedge.ResumeLayout(false);
            this.panelExercise.ResumeLayout(false);
            this.panelUpperBarrier.ResumeLayout(false);
            this.panelLowerBarrier.ResumeLayout(false);
            this.panelStrikePrice.ResumeLayout(false);
            this.panelCancelButton.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Designer-created controls, built in InitializeComponent. The constructor also stores
        /// four of the panels through IControlVisibility.
        /// </summary>
        private Panel optionPanelDetails;
        private ComboBox optionTypeCombo;
        private PriceUpDown optionStrikePriceUpDown;
        private DateTimePicker optionExpiryDatePicker;
        private Label optionLabelType;
        private Label optionLabelStrike;
        private Label optionLabelExpiry;
        /// <summary>
        /// GetHeight counts these four panels only while they are visible.
        /// </summary>
        private MarketRatesAndGreeksPanelControl panelMarketRates;
        private MarginPanelControl panelMargin;
        private InformationPanelControl panelInfo;
        private AllocationPanelControl panelAllocation;
        /// <summary>
        /// Holds the strike, barrier, exercise, delta hedge, expiration cut and price button
        /// panels. Its height always counts in GetHeight.
        /// </summary>
        private Panel panelOptionControls;
        private Panel panelExercise;
        private ComboBox optionExerciseTypeCombo;
        private Label optionLabelExerciseType;
        /// <summary>
        /// Sits inside panelOptionControls, and its size changes are also sent to
        /// SubControl_SizeChanged.
        /// </summary>
        private TradeButtonsControl panelPriceButtons;
        private Panel panelLowerBarrier;
        private Label optionLowerBarrierLabel;
        private PriceUpDown optionLowerBarrierUpDown;
        private Panel panelDeltaHedge;
        private CheckBox optionDeltaHedgeCheckbox;
        private Panel panelExpirationCut;
        private ComboBox optionExpirationCutSelector;
        private Label optionLabelExpirationCut;
        private Panel panelUpperBarrier;
        private Label optionUpperBarrierLabel;
        private PriceUpDown optionUpperBarrierUpDown;
        private Panel panelStrikePrice;
        private Panel panelCancelButton;
        private Button cancelButton;
        /// <summary>
        /// Its height always counts in GetHeight, but it is not subscribed for size changes.
        /// </summary>
        private AmountPanelControl panelAmount;
    }
}
