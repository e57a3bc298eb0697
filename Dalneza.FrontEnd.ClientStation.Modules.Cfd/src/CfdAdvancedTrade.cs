/*
 * A Windows Forms module for trading CFD and commodity instruments, either immediately from the
 * trade panel or as orders from the order panel. Each panel has its own trade-logic object and its
 * own validation provider, and both providers share the account and instrument selectors. The
 * constructor builds the controls and the linking notifiers. ModuleInitialize then creates the
 * logic objects, alerters and client information, imports parameters, wires the selectors and
 * validation, and queues UpdatePanelUIState to apply the saved panel layout. Reuse re-imports
 * parameters only when neither logic object has a trade pending, and Dispose detaches and releases
 * what ModuleInitialize created.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
  /// <summary>
  /// Advenced CFD trading module
  /// </summary>
  public partial class CfdAdvancedTrade : ModulePlugIn
  {
    /// <summary>
    /// Passed as the type filter to instrumentSelector.Initialize, so the selector offers only
    /// instruments whose type is in this flag union.
    /// </summary>
    private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Cfd | InstrumentTypes.Commodity;
    /// <summary>
    /// Set once in the constructor through an as-cast of Properties, and used elsewhere without a
    /// null check, so Properties must be a ModuleProperties.
    /// </summary>
    private readonly ModuleProperties _moduleProperties;
    /// <summary>
    /// Backs the immediate-trade panel and is the validator of validationProvider.
    /// </summary>
    private ICfdTradeLogic _tradeLogic;
    /// <summary>
    /// Backs the order panel and is the validator of validationProviderOrders; it is kept apart
    /// from _tradeLogic so the two panels' inputs and pending states do not mix.
    /// </summary>
    private ICfdTradeLogic _tradeLogicOrders;
    private bool _hasDmaAccount;
    /// <summary>
    /// True from construction until UpdatePanelUIState has applied the saved panel visibility and
    /// collapse states.
    /// </summary>
    private bool _freezeUIFrame;
    private bool _borrowingCostEnabled;
    /// <summary>
    /// Created in ModuleInitialize; Dispose removes its UserError and SomethingChanged handlers
    /// before disposing it.
    /// </summary>
    private INetOrdersAlerter _netOrdersAlerter;
    private NetOrders _currentNetOrders;
    /// <summary>
    /// Created in ModuleInitialize and handed to instrumentSelector.Initialize.
    /// </summary>
    private TradeMakerAlerter _tradeMakerAlerter;
    /// <summary>
    /// Taken from the service provider and shared by both allocation key selectors; Dispose
    /// unsubscribes this module from it before disposing it.
    /// </summary>
    private IClientInformation _clientInformation;
    private Byte _allocationPreviewFlags;
    /// <summary>
    /// Re-entrancy guard for UpdatePanelUIState, reset in its finally block.
    /// </summary>
    private bool _updateingPanelUIState;
    /// <summary>
    /// The three notifiers are created in the constructor, each wrapping the handler that applies a
    /// linked instrument, account or allocation key.
    /// </summary>
    private readonly Helpers.IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
    private readonly Helpers.IModuleLinkingNotificationHelper<Account> _accountNotifier;
    private readonly Helpers.IModuleLinkingNotificationHelper<AllocationKeyInfo> _allocationKeyNotifier;

    private IContainer components;
    private SummaryPanel panelAccountInstrument;
    private MinSizePanel panelTrading;
    private CollapsiblePanel panelOrders;
    private CollapsiblePanel panelMarketDepth;
    private PriceControl priceBid;
    private PriceControl priceAsk;
    private Button buttonJoinBid;
    private Button buttonJoinOffer;
    private ColorProvider colorProvider;
    private Label labelInstrument;
    private Label labelSpotAmount;
    private CollapsiblePanel panelInformation;
    private TextBox textBoxLastTraded;
    private Label labelLastTraded;
    private LinkLabel labelSpotCost;
    private TextBox textBoxValueDate;
    private SummaryPanel panelTradeSummary;
    private TextBox textBoxDayLowAsk;
    private TextBox textBoxDayHighBid;
    private Label labelDayHighBid;
    private TextBox textBoxCostOffer;
    private TextBox textBoxInterestRecieved;
    private TextBox textBoxPaidPerDay;
    private TextBox textBoxCostBid;
    private Label labelInterestRecieved;
    private PriceUpDown priceUpDownOrderPrice;
    private Label labelOrderDuration;
    private Label labelOrderPrice;
    private Label labelOrderAmount;
    private Label labelOrderType;
    private Label labelInterestRecievedOrder;
    private SummaryPanel panelOrderSummary;
    private Panel panelOrderButton;
    private Panel panelOrderControls;
    private Panel panelPriceAndButtons;
    private Label labelBuySell;
    private Button buttonPlaceOrder;
    private TextBox textBoxInterestOrder;
    private TextBox textBoxCostOrder;
    private TextBox textBoxCfdPrice;
    private Label labelCfdOrderPrice;
    private LinkLabel labelCostOrder;
    private Label labelValueDate;
    private Panel panelAdvTradeControls;
    private Label labelDayLowAsk;
    private TextBox textBoxPercentChange;
    private Label labelPercentChange;
    private Label labelMargin;
    private TextBox textBoxMargin;
    private Label labelMarginOrder;
    private TextBox textBoxMarginOrder;
    private OrderDurationSelector orderDurationSelector;
    private OrderTypeSelector orderTypeSelector;
    private BuySellSelector buySellSelector;
    private TextBox textBoxOrderPrice;
    private TextBox textBoxOrderPriceDistance;
    private Label labelOrderPriceDistance;
    private PriceUpDown priceUpDownOrderPriceDistance;
    private Label labelTrailingStep;
    private PriceUpDown priceUpDownTrailingStep;
    private LinkIndicator linkIndicatorOrderPrices;
    private TextBox textBoxNominalValueBuy;
    private TextBox textBoxNominalValueSell;
    private Label labelAdvNominalValue;
    private TextBox textBoxOrderNominalValue;
    private Label labelOrderNominalValue;
    private ValidationProvider validationProvider;
    private ValidationProvider validationProviderOrders;
    private Label labelPlaceholder;
    private AmountSelector amountAdv;
    private AmountSelector amountOrder;
    private Label labelStopLimit;
    private PriceUpDown priceUpDownStopLimit;
    private TextBox textBoxStopLimit;
    private TextBox textBoxNetPosition;
    private Label labelNetPosition;
    private InstrumentSelectorSingle instrumentSelector;
    private ClientAccountSelector clientAccountSelector;
    private Label labelExpirydate;
    private TextBox textBoxExpirydate;
    private Panel panelCfdCommodity;
    private TextBox textBoxDayLowAsk2;
    private Label labelDayLowAsk2;
    private TextBox textBoxDayHighBid2;
    private Label labelDayHighBid2;
    private MinSizePanel panelAddRelatedOrders;
    private CheckBox checkBoxAddRelatedOrders;
    private Panel panelPriceAndButtonsOuter;
    private Panel panelAmount;
    private MinSizePanel panelAllocationKey;
    private AllocationKeySelector allocationKeySelector;
    private Label labelAllocationKey;
    private MinSizePanel panelOrderAllocationKey;
    private AllocationKeySelector allocationKeySelectorOrders;
    private Label labelBorrowingCostTrade;
    private TextBox textBoxBorrowingSell;
    private TextBox textBoxBorrowingCost;
    private Label labelBorrowingCost;
    private Label labelAllocationKeyOrders;
    private MarketDepth marketDepth;
    private TextBox textBoxPercentChange2;
    private Label labelPercentChange2;
    private Panel panelJoinButtons;
    private Panel panelPriceButtons;
    private Panel panelMaxSlippage;
    private MaxSlippageSelector maxSlippage;
    private Panel panelMaxSlippageBackground;
    private Panel panelPriceButtonsBackground;
    private Button buttonEnable;

    /// <summary>
    /// AllocationKey control visibility
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    private bool AllocationPanelVisible
    {
      // This returns false while the account selector holds no account.
      get { return clientAccountSelector.SelectedAccount != null && clientAccountSelector.SelectedAccount.IsPreAllocationAccount; }
    }

    /// <summary>
    /// Reads _tradeLogic, so it is valid only after ModuleInitialize has created it.
    /// </summary>
    private bool EnableAddRelatedOrders
    {
      get
      {
        // All three conditions must hold. An instrument must be selected, the allocation panel
        // must be hidden, and the order relation flags for the current trade subtype must share at
        // least one bit with mask 5 (bits 0 and 2). For example, flags 4 give 4 & 5 = 4, which is
        // true, and flags 2 give 2 & 5 = 0, which is false.
        return _tradeLogic.Instrument != null
               && !AllocationPanelVisible
               && ((int)_tradeLogic.Instrument.GetOrderRelationTypes(_tradeLogic.TradeSubType) & 5) != 0;
      }
    }
    private double _previousDefaultAmount = -1;
    /// <summary>
    /// Bid and ask sizes start as NaN, and NaN compares unequal even to itself, so an unset size
    /// can only be detected with Double.IsNaN.
    /// </summary>
    private double _bidSize = Double.NaN;
    private double _askSize = Double.NaN;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public CfdAdvancedTrade()
    {
      // Set before the controls exist, and stays set until UpdatePanelUIState finishes its first
      // full pass.
      _freezeUIFrame = true;

      // Read before InitializeComponent so the properties object is available from the start.
      _moduleProperties = Properties as ModuleProperties;
      // Generated
      InitializeComponent();
      // Generated
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      // Font-based scaling against a 6x13 design font lets the layout grow with the system font.
      AutoScaleMode = AutoScaleMode.Font;
      // The preferred size starts at 400 by 670, and UpdatePanelUIState recalculates it once the
      // panels have been shown or hidden.
      ModulePreferredSize = new ModuleSize(400, 670);

      ModuleSetToolTip(linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
      
      ModuleSetToolTip(textBoxNetPosition, ClientStation.Strings.TooltipNetPosition);

      // Account notifications go straight to SelectAccount, while instrument and allocation key
      // notifications go through dedicated handlers.
      _instrumentNotifier = new Helpers.ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
      _accountNotifier = new Helpers.ModuleLinkingNotificationHelper<Account>(SelectAccount);
      _allocationKeyNotifier = new Helpers.ModuleLinkingNotificationHelper<AllocationKeyInfo>(HandleAllocationKeyNotification);
    }

    /// <summary>
    /// Overidden to handle resource cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {        
        // The handlers are detached before Dispose so the alerter keeps no references back into
        // this module.
        if (_netOrdersAlerter != null)
        {
          _netOrdersAlerter.UserError -= NetOrdersAlerter_UserError;
          _netOrdersAlerter.SomethingChanged -= NetOrdersAlerter_SomethingChanged;
          _netOrdersAlerter.Dispose();
          _netOrdersAlerter = null;
        }
          
        // Generated
        if (components != null)
        {
          components.Dispose();
        }
        // The is-check is false for null, so this branch also covers a failed or skipped
        // ModuleInitialize.
        if (_tradeLogic is IDisposable)
        {
          ((IDisposable) _tradeLogic).Dispose();
          _tradeLogic = null;
        }

        // _tradeLogicOrders is disposed through the interface's own Dispose, so it is null-checked
        // first.
        if (_tradeLogicOrders != null)
        {
          _tradeLogicOrders.Dispose();
          _tradeLogicOrders = null;
        }

        if (_tradeMakerAlerter != null)
        {
          _tradeMakerAlerter.Dispose();
          _tradeMakerAlerter = null;
        }

        if (_clientInformation != null)
        {
          // Unsubscribing comes first so that no callback for this module stays registered while
          // the object is torn down.
          _clientInformation.UnsubscribeAll(this);
          _clientInformation.Dispose();
          _clientInformation = null;
        }
      }
      // The base class is always called, whether or not managed resources were released above.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Override to provide module initialiation
    /// </summary>
    protected override void ModuleInitialize()
    {
      // Any non-critical failure is logged and swallowed, so the module stays with whatever fields
      // were set before the failure; critical exceptions are rethrown.
      try
      {
        // Both logic objects are built the same way, with the shared service provider, this module
        // as owner, and EnableNoAccountSelection set.
        _tradeLogic = new CfdTradeLogic(ServiceProvider, this) {EnableNoAccountSelection = true};

        _tradeLogicOrders = new CfdTradeLogic(ServiceProvider, this)
        {
          EnableNoAccountSelection = true,
        };

        _netOrdersAlerter = new NetOrdersAlerter(ServiceProvider, true);
        _tradeMakerAlerter = new TradeMakerAlerter(Shell, ServiceProvider);
        // Runs after both alerters and both logic objects exist.
        SubscribeEvents();

        _clientInformation = ServiceProvider.GetService<IClientInformation>();
        // Account data arrives through the ClientInformation_AccountsUpdated callback rather than
        // as a return value.
        _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);

        // Parameters are imported before the selectors are set up and before
        // InitializeFromModuleProperties applies them.
        _moduleProperties.ImportParameters(Parameters);

        // The filter is the CFD-and-commodity flag union; no strategy types and no display mode
        // are requested.
        instrumentSelector.Initialize(Shell, _tradeMakerAlerter,
                                      Shell.Instruments, CodeCompatibleInstrumentTypes, ForexOptionStrategyTypes.None,
                                      InstrumentDisplayMode.None, null);

        // The icon always uses the CFD category, even though commodity instruments are offered
        // too.
        instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(
                                                      UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(InstrumentTypes.Cfd))));

        // Both price controls start with an unspecified instrument type and no market side,
        // because no instrument is selected yet.
        UIHelper.SetupPriceControl(priceBid, InstrumentTypes.Unspecified, MarketSide.NA);
        UIHelper.SetupPriceControl(priceAsk, InstrumentTypes.Unspecified, MarketSide.NA);

        priceBid.LinkLabelVisible = false;
        priceAsk.LinkLabelVisible = false;

        marketDepth.MarketDepthClicked += MarketDepth_Clicked;
        marketDepth.SubscriptionRequiredLinkClicked += MarketDepth_SubscriptionRequiredLinkClicked;

        UIHelper.SetupBuySell(labelBuySell, buySellSelector);

        panelAccountInstrument.SummaryBackColor = ClientStation.Resources.GetColor(ColorType.SeaGreen);
        panelTradeSummary.SummaryBackColor = ClientStation.Resources.GetColor(ColorType.SeaGreen);
        panelOrderSummary.SummaryBackColor = ClientStation.Resources.GetColor(ColorType.SeaGreen);

        // One feature check drives the preview button on both allocation key selectors.
        bool previewButtonVisible = Shell.IsFeatureEnabled(ClientStationFeature.AllocationKeyPreview);

        allocationKeySelector.ClientInformation = _clientInformation;
        allocationKeySelector.PreviewButtonVisible = previewButtonVisible;
        allocationKeySelectorOrders.ClientInformation = _clientInformation;
        allocationKeySelectorOrders.PreviewButtonVisible = previewButtonVisible;

        // Each amount control is capped by its own logic object's maximum.
        amountAdv.Maximum = _tradeLogic.MaxAmount;
        amountOrder.Maximum = _tradeLogicOrders.MaxAmount;

        // Validation is wired before module properties are applied, so values set from the
        // properties are validated with the mappings already in place.
        InitializeValidation();
        InitializeFromModuleProperties();

        // BeginInvoke queues the layout pass on the UI thread, so it runs after initialization
        // returns instead of inside it.
        BeginInvoke(new MethodInvoker(UpdatePanelUIState));
      }
      catch (Exception exception1)
      {
        if (Util.IsCriticalException(exception1))
          throw;
        ClientStation.Log.Error("CfdAdvancedTrade.ModuleInitialize() - failed to initialize module", exception1);
      }
    }

    /// <summary>
    /// InitializeValidation
    /// </summary>
    private void InitializeValidation()
    {
      // Each AddMapping ties a validator property name to the control that shows its error. The
      // empty name routes errors with no property to amountAdv here and to buttonPlaceOrder for
      // orders.
      validationProvider.Validator = _tradeLogic;
      UIHelper.InitializeValidationProvider(validationProvider);
      // The account and instrument selectors are mapped in both providers, so either logic object
      // can flag them.
      validationProvider.AddMapping("Account", clientAccountSelector.AccountSelector);
      validationProvider.AddMapping("AllocationKey", allocationKeySelector);
      // PositionBuildUp errors are shown on the allocation key selector of the same panel.
      validationProvider.AddMapping("PositionBuildUp", allocationKeySelector);
      validationProvider.AddMapping("Instrument", instrumentSelector);
      validationProvider.AddMapping("Amount", amountAdv);
      validationProvider.AddMapping("MarketPrice", panelPriceAndButtons);
      validationProvider.AddMapping("", amountAdv);

      validationProviderOrders.Validator = _tradeLogicOrders;
      UIHelper.InitializeValidationProvider(validationProviderOrders);
      validationProviderOrders.AddMapping("Account", clientAccountSelector.AccountSelector);
      validationProviderOrders.AddMapping("AllocationKey", allocationKeySelectorOrders);
      validationProviderOrders.AddMapping("PositionBuildUp", allocationKeySelectorOrders);
      validationProviderOrders.AddMapping("Instrument", instrumentSelector);
      validationProviderOrders.AddMapping("Amount", amountOrder);
      validationProviderOrders.AddMapping("BuySell", buySellSelector);
      validationProviderOrders.AddMapping("OrderType", orderTypeSelector);
      validationProviderOrders.AddMapping("OrderDuration", orderDurationSelector);
      validationProviderOrders.AddMapping("OrderPrice", priceUpDownOrderPrice);
      validationProviderOrders.AddMapping("TrailingStopPriceDistance", priceUpDownOrderPriceDistance);
      validationProviderOrders.AddMapping("TrailingStopPriceChangeThreshold", priceUpDownTrailingStep);
      validationProviderOrders.AddMapping("", buttonPlaceOrder);
      validationProviderOrders.AddMapping("PriceLevel2", priceUpDownStopLimit);
    }

    /// <summary>
    /// UpdatePanelUIState
    /// </summary>        
    private void UpdatePanelUIState()
    {
      // A nested call returns at once instead of repeating the layout pass.
      if (_updateingPanelUIState)
      {
        return;
      }

      try
      {
        // The flag is set inside the try, so the finally block clears it whether or not the pass
        // completes.
        _updateingPanelUIState = true;
        SuspendLayout();
        // The module is hidden and layout is suspended while several panels change, so the
        // intermediate states are never drawn.
        Visible = false;

        ShowPanel(panelTrading, _moduleProperties.PanelTradingVisible);
        ShowPanel(panelMarketDepth, _moduleProperties.PanelMarketDepthVisible);
        ShowPanel(panelOrders, _moduleProperties.PanelOrdersVisible);
        ShowPanel(panelInformation, _moduleProperties.PanelInformationVisible);
        ShowPanel(panelAddRelatedOrders, _moduleProperties.PanelAddRelatedOrdersVisible);

        panelAccountInstrument.Collapsed = _moduleProperties.PanelAccountCollapsed;
        panelTradeSummary.Collapsed = _moduleProperties.PanelTradeSummaryCollapsed;
        // The market depth control and its panel take the same collapsed value.
        marketDepth.Collapsed = panelMarketDepth.Collapsed = _moduleProperties.PanelMarketDepthCollapsed;
        panelOrderSummary.Collapsed = _moduleProperties.PanelOrderSummaryCollapsed;
        panelOrders.Collapsed = _moduleProperties.PanelOrdersCollapsed;
        panelInformation.Collapsed = _moduleProperties.PanelInformationCollapsed;
        // trade panel has no collapsed option

        panelAllocationKey.Visible = AllocationPanelVisible;
        // Called only after panelAllocationKey visibility is set from the selected account.
        UpdateAddRelatedOrder();
        UpdateExtraInformation();

        // The flag is cleared before UpdatePreferredSize, once all panel states are final.
        _freezeUIFrame = false;

        UpdatePreferredSize();

        Visible = true;
        // Passing true lets the layout run at once for all the changes made above.
        ResumeLayout(true);
      }
      finally
      {
        _updateingPanelUIState = false;
      }
    }

    /// <summary>
    ///  Override to provide module initialiation for reuse
    /// </summary>
    protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
    {
      // prevent reinitialization if any instance of trade logic has pending trade
      if (
        _tradeLogic != null && _tradeLogic.IsTradePending
        ||
        _tradeLogicOrders != null && _tradeLogicOrders.IsTradePending
        )
      {
        // Returning false refuses reuse, so the module keeps its current parameters and state
        // while either panel has a trade pending.
        return false;
      }

      // Notifications are switched off before the parameters are replaced, so the reset and import
      // raise none.
      _moduleProperties.EnableNotify = false;
      // A clone is stored rather than the caller's instance.
      Parameters = parameters.Clone();
      // The reset runs before the import, and the import is the same one ModuleInitialize uses.
      _moduleProperties.ResetParameters();
      _moduleProperties.ImportParameters(Parameters);
      // Reapplies the freshly imported properties to the controls, as ModuleInitialize does.
      InitializeFromModuleProperties();
      return true;
    }
  }
}
