/*
 * Shows a confirmation dialog for up to three orders, a multi-leg order or an option exercise. The
 * content is rendered as HTML in the base form's browser panel. OnLoad first derives many boolean
 * display flags from the order, position, instrument and algorithmic-order inputs. It then uses
 * those flags to set the caption and icon, to grow the window by one row height per visible row,
 * and to post DisplayOrders to the message queue. DisplayOrders builds an XML document from the
 * same flags and inputs, passes the flags as XSLT parameters, and transforms the result into the
 * HTML shown. Approve calls IOrderApproval.Approve and closes with OK, while the approval's
 * Refresh event re-evaluates whether Approve is enabled.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Globalization;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// The public properties are the dialog's inputs and must be assigned before the form loads.
    /// Every display flag is computed once in OnLoad and is not recomputed when a property changes
    /// later.
    /// </summary>
    public class OrderApprovalForm : HtmlBaseForm
    {
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and the null check in
        /// Dispose skips it unless a designer component is added later.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Set as the form's AcceptButton, so Enter triggers approval. Its Enabled state comes only
        /// from UpdateUIState, which asks OrderApproval.CanApprove.
        /// </summary>
        private Button buttonApprove;
        /// <summary>
        /// Carries DialogResult.Cancel and is the form's CancelButton, so it closes the dialog
        /// without ever calling Approve.
        /// </summary>
        private Button buttonCancel;

        /// <summary>
        /// The flags below are filled by SetXSLTParameters, its helpers and OnLoad. They decide
        /// three things: which XML rows are written, which XSLT parameters are true, and how many
        /// row heights UpdateSize adds. Most are only ever set to true, so a condition met by any
        /// one order stays on for the whole dialog.
        /// </summary>
        private bool _usePosition;
        private bool _useOrder1;
        private bool _useOrder2;
        private bool _useOrder3;
        private bool _useTrailingStop;
        private bool _useStopLimit;
        private bool _useOrderId;
        private bool _useLinkId;
        private bool _useMultiLegOrderId;
        private bool _useCost;
        private bool _useAaopDetail;
        private bool _useRelationRow;
        private bool _useMultiLeg;
        private bool _useMargin;
        private bool _useNominalValue;
        /// <summary>
        /// Starts true, so order prices show for every instrument type except the Indication, Index
        /// and Cfd branches in SetXSLTParameters, which recompute it. Rendering still checks
        /// _showPrice as well.
        /// </summary>
        private bool _useOrderPrice = true;
        private bool _useOpenClose;
        private bool _useUnderlyingLegs;
        private bool _useInstrumentExpiry;
        private bool _showExpiryTime;
        private bool _useInstrumentStrike;
        private bool _useInstrumentCallPut;
        private bool _useInstrumentForwardDate;
        /// <summary>
        /// True when any order's TradeInfo reports DMA. It appends the DMA text to the caption and,
        /// for CFDs, switches pricing back to the plain order price.
        /// </summary>
        private bool _isDma;
        /// <summary>
        /// Set when an order's estimated CFD price differs from its order price. It persists across
        /// orders, so a later order's estimated-price check also sees a value set by an earlier
        /// one.
        /// </summary>
        private bool _isDirtyPrice;
        private bool _useSharePrice;
        private bool _useEstimatedCFDPrice;
        private bool _useAllocationKey;
        private bool _useAlgorithmicOrderDescription;
        private bool _useAlgorithmicOrderUrgency;
        private bool _useAlgorithmicOrderMinVolume;
        private bool _useAlgorithmicOrderPrice;
        private bool _useAlgorithmicOrderMinQuantity;
        private bool _useAlgorithmicOrderVolumeLimit;
        private bool _useAlgorithmicOrderVolumeReference;
        private bool _useAlgorithmicOrderIWouldLevel;
        private bool _useAlgorithmicOrderStartTime;
        private bool _useAlgorithmicOrderEndTime;
        private bool _useAlgorithmicOrderExcludedAuctions;
        private bool _useAlgorithmicOrderTargetSchedule;
        private bool _useAlgorithmicOrderDisplayQuantityShares;
        private bool _useAlgorithmicOrderDisplayQuantityDepth;
        private bool _useAlgorithmicOrderDarkPosting;
        private bool _useAlgorithmicOrderDarkBlockCross;
        private bool _useAlgorithmicOrderDarkBlockLimitPrice;
        private bool _useAlgorithmicOrderNighthawkAllocationRate;
        private bool _useAlgorithmicOrderIncludeAuctions;
        private bool _useAlgorithmicOrderExecutionStyle;

        /// <summary>
        /// Turned on by any non-market order or by a multi-leg order, and turned off again by an
        /// algorithmic LimitPrice parameter on Order1. Price rows and cells are written only while
        /// it is true.
        /// </summary>
        private bool _showPrice;
        /// <summary>
        /// Copied from Order1.IsExercise. When true, the exercise XML builder and the exercise
        /// height rules are used instead of the normal order layout.
        /// </summary>
        private bool _isExercise;

        /// <summary>
        /// File location of the instrument icon written in OnLoad. An empty value means no Icon
        /// element is added to the instrument XML.
        /// </summary>
        private string _iconLocation = "";
        /// <summary>
        /// True only for an exercise whose Order1 ClosePositionId is positive. It adds the exercise
        /// position id row and one row of height.
        /// </summary>
        private bool _isPositionExercise;
        /// <summary>
        /// Alternation state for SetHighLight. InsertOrderLabelsInXML resets it to true, so the
        /// first highlighted label row always gets the rowHighlight class.
        /// </summary>
        private bool _highLightToggle;

        /// <summary>
        /// Default constructor
        /// </summary>
        public OrderApprovalForm()
        {
            // Only creates the controls; no order data is read here because the input properties
            // are assigned after construction.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose; the base form disposes
            // its own controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resolves the service on every access, and it may return null. Every lookup method below
        /// checks for null and falls back to a raw value or to null.
        /// </summary>
        private IAlgorithmicOrderStrategiesCache Cache => ClientStation.Services.GetService<IAlgorithmicOrderStrategiesCache>();

        /// <summary>
        /// Gets or sets the account id.
        /// </summary>
        public string AccountId { get; set; }
        /// <summary>
        /// Gets or sets the Instrument information.
        /// </summary>
        /// <value>The Instrument information.</value>
        public InstrumentData Instrument { get; set; }
        /// <summary>
        /// Gets or sets the contract parameters.
        /// </summary>
        /// <value>The contract parameters.</value>
        public ContractParameters ContractParameters { get; set; }
        /// <summary>
        /// Gets or sets the position infomation.
        /// </summary>
        /// <value>The position info.</value>
        public PositionInfo PositionInfo { get; set; }
        /// <summary>
        /// Gets or sets the order1.
        /// </summary>
        /// <value>The order1.</value>
        public OrderTradeData Order1 { get; set; }
        /// <summary>
        /// Gets or sets the order2.
        /// </summary>
        /// <value>The order2.</value>
        public OrderTradeData Order2 { get; set; }
        /// <summary>
        /// Gets or sets the order3.
        /// </summary>
        /// <value>The order3.</value>
        public OrderTradeData Order3 { get; set; }
        /// <summary>
        /// Gets or sets the multi leg order.
        /// </summary>
        /// <value>The order.</value>
        public MultiLegOrderApprovalData MultiLegOrder { get; set; }
        /// <summary>
        /// Gets or sets the position allocation key.
        /// </summary>
        /// <value>The allocation key.</value>
        public AllocationKeyInfo AllocationKey { get; set; }
        /// <summary>
        /// Gets or sets the position build option.
        /// </summary>
        /// <value>The position build option.</value>
        public bool PositionBuildUp { get; set; }
        /// <summary>
        /// Gets or sets the order approval.
        /// </summary>
        /// <value>The order approval.</value>
        public IOrderApproval OrderApproval { get; set; }

        /// <summary>
        /// Prepare the xml and display it in the browser.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Calls the base first so the browser panel is prepared before this form resizes and
            // posts its HTML.
            base.OnLoad(e);

            // All flags must exist before anything else here. The caption uses _isExercise,
            // _useMultiLeg and _isDma, and UpdateSize reads every flag.
            SetXSLTParameters();

            // In the designer no input properties are set, so caption and icon work is skipped
            // there.
            if (!DesignMode)
            {
                string orderPlacement = "";
                // True when only Order1 is present. This selects the singular "Order..." caption
                // strings instead of the plural "Orders..." ones.
                bool linked = (Order2 == null && Order3 == null);

                // Without an instrument the caption and icon keep their designer defaults, and the
                // AAOP flag and the multi-leg adjustment of _useOrder1 are never applied.
                if (Instrument != null)
                {
                    // Stock, Future, FuturesStrategy and ForexForward are matched by exact
                    // equality. The CFD, FX and option groups are matched by a bit test against
                    // several flags, so any one of them selects that group.
                    if (Instrument.Type == InstrumentTypes.Stock)
                    {
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleStock1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleStock1;
                        }
                    }
                    else if ((Instrument.Type & (InstrumentTypes.Cfd | InstrumentTypes.Cmd | InstrumentTypes.Ind)) != 0)
                    {
                        // The Cfd, Cmd and Ind types share one pair of CFD caption strings.
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleCfd1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleCfd1;
                        }
                    }
                    else if (Instrument.Type == InstrumentTypes.Future)
                    {
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleFutures1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleFutures1;
                        }
                    }
                    else if (Instrument.Type == InstrumentTypes.FuturesStrategy)
                    {
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleFuturesStrategies1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleFuturesStrategies1;
                        }
                    }
                    else if (Instrument.Type == InstrumentTypes.ForexForward)
                    {
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleForexForward1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleForexForward1;
                        }
                    }
                    else if ((Instrument.Type & (InstrumentTypes.FxSpot | InstrumentTypes.FxNoTradeable | InstrumentTypes.FxRates | InstrumentTypes.FxKnockOut)) != 0)
                    {
                        if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleForex1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleForex1;
                        }
                    }
                    else if ((Instrument.Type & (InstrumentTypes.FxVanillaOption | InstrumentTypes.FxOneTouchOption | InstrumentTypes.FxNoTouchOption | InstrumentTypes.FxRangeAccrualOption)) != 0)
                    {
                        // An exercise takes precedence over the single or plural choice, so an FX
                        // option exercise always gets the exercise caption.
                        if (_isExercise)
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleContractOptionExercise1;
                        }
                        else if (linked)
                        {
                            orderPlacement = ClientStation.Strings.OrderApproveTitleContractOption1;
                        }
                        else
                        {
                            orderPlacement = ClientStation.Strings.OrdersApproveTitleContractOptions1;
                        }
                    }

                    // If no branch matched, orderPlacement stays empty and string.Format yields an
                    // empty caption (before any DMA suffix).
                    string title;
                    if (_useMultiLeg)
                    {
                        // A multi-leg caption names every leg's instrument rather than the main
                        // Instrument. Each leg is resolved through GetLegInstrument, which can
                        // fall back to a lookup by symbol.
                        var instruments = new List<InstrumentData>();
                        foreach (var leg in MultiLegOrder.OrderLegs)
                        {
                            instruments.Add(GetLegInstrument(leg));
                        }
                        // The caption strings take a single {0} placeholder that is filled with
                        // the symbol text; for example, a pattern of "Buy {0}" with symbol "ABC"
                        // gives "Buy ABC".
                        title = string.Format(orderPlacement, Formatting.FormatMultilegInstrumentSymbol(instruments));
                    }
                    else
                    {
                        title = string.Format(orderPlacement, Instrument.Symbol);
                    }

                    // The DMA suffix is appended after formatting, so it follows whatever caption
                    // text was chosen.
                    if (_isDma)
                    {
                        title = title + " " + ClientStation.Strings.DirectMarketAccessMode;
                    }
                    Text = title;

                    // The same icon id feeds both the window icon and a file copy.
                    // InsertInstrumentInXML later places that file's location in the XML.
                    int resourceId = UIHelper.GetInstrumentIconId(Instrument);
                    Icon = UIHelper.GetResourceIcon(resourceId);
                    _iconLocation = UIHelper.WriteResourceIconToFile(resourceId);

                    // AAOP detail rows are shown only for a plain stock order, meaning Order1 has
                    // no algorithmic strategy and the instrument carries AaopInfo. This runs after
                    // SetXSLTParameters, so UpdateSize sees the final value.
                    _useAaopDetail = Instrument.Type == InstrumentTypes.Stock && Order1.OrderParameters.AlgorithmicOrderStrategyId == 0 && Instrument.AaopInfo != null;
                    // A multi-leg order is written into an Order1 element by
                    // InsertMultiLegOrderXml, so the Order1 column must be enabled even though the
                    // Order1 property is null.
                    _useOrder1 |= _useMultiLeg;   
                }
            }

            // Lets the approval source re-enable or disable the Approve button while the dialog is
            // open.
            if (OrderApproval != null)
            {
                OrderApproval.Refresh += new EventHandler(OrderApproval_Refresh);
            }

            // Sizing runs while the flags are final but before any HTML exists, because the height
            // is derived from flags and not from rendered content.
            UpdateSize();

            // BeginInvoke posts DisplayOrders to the message queue, so the XML and HTML are built
            // after OnLoad returns and after the resize and centring have been applied.
            BeginInvoke(new MethodInvoker(DisplayOrders));

            // Without an OrderApproval the button stays enabled; otherwise it follows CanApprove.
            UpdateUIState();
        }

        /// <summary>
        /// Raised by the approval source; it only re-reads CanApprove and does not rebuild the
        /// HTML.
        /// </summary>
        private void OrderApproval_Refresh(object sender, EventArgs e)
        {
            UpdateUIState();
        }

        /// <summary>
        /// Approve order
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonApprove_Click(object sender, EventArgs e)
        {
            // Approve is called before closing. With no OrderApproval the dialog simply closes
            // with OK, and the caller decides what to do with that result.
            if (OrderApproval != null)
            {
                OrderApproval.Approve();
            }

            // Setting DialogResult would already close a modal dialog; Close also covers the case
            // where the form is shown modelessly.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Set up the required XSLT parameters.
        /// </summary>
        private void SetXSLTParameters()
        {
            // A position adds the position block of five rows in UpdateSize and is written by
            // InsertPositionInXML.
            if (PositionInfo != null)
            {
                _usePosition = true;
            }

            // Each call ORs flags into shared fields and returns whether that order has any data.
            // The order of calls matters because later calls can override fields set by earlier
            // ones.
            _useOrder1 = UpdateXsltParametersFromOrder(Order1, PositionInfo);
            _useOrder2 = UpdateXsltParametersFromOrder(Order2, PositionInfo);
            _useOrder3 = UpdateXsltParametersFromOrder(Order3, PositionInfo);
            // The multi-leg call runs last because it forces _useOrderId to false, overriding
            // whatever Order1 to Order3 set.
            _useMultiLeg = UpdateXsltParametersFromMultiLegOrder(MultiLegOrder, PositionInfo);

            // A relation column appears when at least two orders are present, for example Order1
            // with an Order3 take-profit, or when any single order is a cancellation.
            if (_useOrder1 && _useOrder2 || _useOrder1 && _useOrder3 || _useOrder2 && _useOrder3
                || (Order1 != null && Order1.IsCancel) || (Order2 != null && Order2.IsCancel) || (Order3 != null && Order3.IsCancel))
            {
                _useRelationRow = true;
            }

            // An allocation key adds two top-level XML elements: the key and the build-up yes/no
            // answer.
            if (AllocationKey != null)
            {
                _useAllocationKey = true;
            }

            if (Instrument != null)
            {
                // Indications and indices never show share or estimated CFD prices; the order
                // price shows only if some order is non-market.
                if (Instrument.Type == InstrumentTypes.Indication ||
                    Instrument.Type == InstrumentTypes.Index)
                {
                    _useOrderPrice = _showPrice;
                    _useSharePrice = false;
                    _useEstimatedCFDPrice = false;
                }
                else if (Instrument.Type == InstrumentTypes.Cfd)
                {
                    // DMA CFDs ignore the estimated price, so an estimated price set by
                    // UpdateXsltParametersFromOrder is switched off again here.
                    if (_isDma)
                    {
                        _useOrderPrice = _showPrice;
                        _useSharePrice = false;
                        _useEstimatedCFDPrice = false;
                    }
                    else if (_useEstimatedCFDPrice)
                    {
                        // With an estimated CFD price, the price column is relabelled as a share
                        // price and the order price row is hidden. For example, a non-DMA limit
                        // CFD whose estimated price differs from its order price takes this path.
                        _useOrderPrice = false;
                        _useSharePrice = _showPrice;
                    }
                    else
                    {
                        _useOrderPrice = _showPrice;
                        _useSharePrice = false;
                    }
                }

                // Bit tests mean an instrument type carrying any one of the four FX option flags
                // counts as an option.
                var isOption = (Instrument.Type & (InstrumentTypes.FxVanillaOption | InstrumentTypes.FxOneTouchOption | InstrumentTypes.FxNoTouchOption | InstrumentTypes.FxRangeAccrualOption)) != 0;
                // Unlike the caption logic, this uses a bit test, so any type that includes the
                // Future flag counts.
                var isFuture = (Instrument.Type & InstrumentTypes.Future) != 0;
                // This flag controls both expiry display and whether the expiry time is shown.
                var isFuturesStrategy = Instrument.Type == InstrumentTypes.FuturesStrategy;

                // Underlying legs are listed under the order when the instrument itself is built
                // from legs, using Order1's amount and side.
                _useUnderlyingLegs = Instrument.HasUnderlyingLegs;
                // Options, futures and futures strategies add an expiry row; only futures
                // strategies switch that row to a date and time.
                _useInstrumentExpiry = isOption || isFuture || isFuturesStrategy;
                _showExpiryTime = isFuturesStrategy;
                _useInstrumentStrike = isOption;
                _useInstrumentCallPut = isOption;
                // The forward date is shown only when ContractParameters is present, because
                // InsertInstrumentInXML reads its ForwardDate without another check.
                _useInstrumentForwardDate = (Instrument.Type == InstrumentTypes.ForexForward && ContractParameters != null);
            }

            // Exercise and algorithmic settings are read from Order1 only; Order2 and Order3 never
            // contribute to them.
            if (Order1 != null && Order1.OrderParameters != null)
            {
                _isExercise = Order1.IsExercise;
                
                if (_isExercise)
                {
                    // A positive ClosePositionId means a specific position is exercised, which
                    // adds the exercise position id row.
                    _isPositionExercise = Order1.OrderParameters.ClosePositionId > 0;
                }

                // A non-zero strategy id marks an algorithmic order. Each parameter in its list
                // then turns on one matching row, and parameters not listed in the switch add no
                // row.
                if (Order1.OrderParameters.AlgorithmicOrderStrategyId != 0)
                {
                    _useAlgorithmicOrderDescription = true;

                    // This loop runs after the price flags above were set. As a result, the
                    // LimitPrice case clears _showPrice after _useOrderPrice or _useSharePrice may
                    // already have copied its old value.
                    foreach (IAlgorithmicOrderParameter parameter in Order1.OrderParameters.AlgorithmicOrderParameterList)
                    {
                        switch ((AlgorithmicOrderMetaParameter)parameter.MetaParameterId)
                        {
                            case AlgorithmicOrderMetaParameter.DarkBlockCross:
                                _useAlgorithmicOrderDarkBlockCross = true;
                                break;
                            case AlgorithmicOrderMetaParameter.StartTime:
                                _useAlgorithmicOrderStartTime = true;
                                break;
                            case AlgorithmicOrderMetaParameter.EndTime:
                                _useAlgorithmicOrderEndTime = true;
                                break;
                            case AlgorithmicOrderMetaParameter.LimitPrice:
                                // The algorithmic limit price gets its own row, so the ordinary
                                // price row is hidden by clearing _showPrice instead of setting a
                                // flag.
                                _showPrice = false;
                                break;
                            case AlgorithmicOrderMetaParameter.VolumeLimit:
                                _useAlgorithmicOrderVolumeLimit = true;
                                break;
                            case AlgorithmicOrderMetaParameter.VolumeReference:
                                _useAlgorithmicOrderVolumeReference = true;
                                break;
                            case AlgorithmicOrderMetaParameter.Excluded:
                                _useAlgorithmicOrderExcludedAuctions = true;
                                break;
                            case AlgorithmicOrderMetaParameter.TargetSchedule:
                                _useAlgorithmicOrderTargetSchedule = true;
                                break;
                            case AlgorithmicOrderMetaParameter.IWouldLevels:
                                _useAlgorithmicOrderIWouldLevel = true;
                                break;
                            case AlgorithmicOrderMetaParameter.DarkPosting:
                                _useAlgorithmicOrderDarkPosting = true;
                                break;
                            case AlgorithmicOrderMetaParameter.DarkBlockLimitPrice:
                                _useAlgorithmicOrderDarkBlockLimitPrice = true;
                                break;
                            case AlgorithmicOrderMetaParameter.MinVolume:
                                _useAlgorithmicOrderMinVolume = true;
                                break;
                            case AlgorithmicOrderMetaParameter.Urgency:
                                _useAlgorithmicOrderUrgency = true;
                                break;
                            case AlgorithmicOrderMetaParameter.MinQuantity:
                                _useAlgorithmicOrderMinQuantity = true;
                                break;
                            case AlgorithmicOrderMetaParameter.DisplayQuantityShares:
                                _useAlgorithmicOrderDisplayQuantityShares = true;
                                break;
                            case AlgorithmicOrderMetaParameter.DisplayQuantityDepth:
                                _useAlgorithmicOrderDisplayQuantityDepth = true;
                                break;
                            case AlgorithmicOrderMetaParameter.NighthawkAllocationRate:
                                _useAlgorithmicOrderNighthawkAllocationRate = true;
                                break;
                            case AlgorithmicOrderMetaParameter.IncludeAuctions:
                                _useAlgorithmicOrderIncludeAuctions = true;
                                break;
                            case AlgorithmicOrderMetaParameter.ExecutionStyle:
                                _useAlgorithmicOrderExecutionStyle = true;
                                break;
                        }
                    }

                    // The algorithmic price row is shown for every algorithmic order type except
                    // TrailingStopDiscretion, whether or not a LimitPrice parameter exists.
                    _useAlgorithmicOrderPrice = (Order1.OrderParameters.OrderType != OrderType.TrailingStopDiscretion);
                }
            }
        }

        /// <summary>
        /// Returns true when the order has either an original order (an amend or cancel) or new
        /// parameters. It raises the shared display flags for that order as a side effect; a null
        /// order returns false and changes nothing.
        /// </summary>
        private bool UpdateXsltParametersFromOrder(OrderTradeData order, PositionInfo positionInfo)
        {
            bool orderExists = false;

            if (order != null)
            {
                // An existing order always gets an order id row. Its stored stop-limit price and
                // order type can also turn on the stop-limit and price rows.
                if (order.OriginalOrder != null)
                {
                    _useOrderId = true;
                    orderExists = true;

                    if (order.OriginalOrder.StopLimitPrice > 0.0)
                    {
                        _useStopLimit = true;
                    }

                    if (!TradeHelper.IsMarketOrder(order.OriginalOrder.OrderType))
                    {
                        _showPrice = true;
                    }
                }

                // The new parameters are checked independently of the original order, so an amend
                // can turn on rows through either side.
                if (order.OrderParameters != null)
                {
                    orderExists = true;

                    // Trailing stop rows show threshold and distance values for every order, and
                    // CreateTrailingElements writes blanks for orders that are not trailing.
                    if (TradeHelper.IsTrailingStopOrder(order.OrderParameters.OrderType))
                    {
                        _useTrailingStop = true;
                    }

                    // A positive second price level means a stop-limit leg, which adds the limit
                    // price row.
                    if (order.OrderParameters.PriceLevel2 > 0.0)
                    {
                        _useStopLimit = true;
                    }

                    if (!TradeHelper.IsMarketOrder(order.OrderParameters.OrderType))
                    {
                        _showPrice = true;
                    }

                    // An explicit open/close instruction adds that column; the value None leaves
                    // it off.
                    if (order.OrderParameters.OpenClose != OpenCloseType.None)
                    {
                        _useOpenClose = true;
                    }

                    if (order.TradeInfo != null)
                    {
                        // Cost is shown when the estimated cost is positive. It is also shown when
                        // the cost is exactly zero for a first, open-if-open or open-if-triggered
                        // order with no existing position, so a zero cost for a new opening order
                        // still appears.
                        if (order.TradeInfo.Cost > 0.0 ||
                            (order.TradeInfo.Cost == 0.0 && (order.OrderParameters.OrderRelation == OpenOrderRelation.NormalFirstOrder ||
                             order.OrderParameters.OrderRelation == OpenOrderRelation.OpenIfOpen ||
                             order.OrderParameters.OrderRelation == OpenOrderRelation.OpenIfTriggered) &&
                             positionInfo == null))
                        {
                            _useCost = true;
                        }

                        // The price counts as "dirty" only for a non-DMA, non-market order whose
                        // estimated CFD price is positive and not almost equal to the order price.
                        // For example, an estimated price of 101.5 against an order price of 101.0
                        // qualifies, whereas an estimated price of 0 or a market order never does.
                        if (order.TradeInfo.EstimatedCfdPrice > 0.0 && !order.TradeInfo.IsDma &&
                            !MathHelper.AlmostEqual2(order.TradeInfo.EstimatedCfdPrice, order.OrderParameters.OrderPrice) &&
                            !TradeHelper.IsMarketOrder(order.OrderParameters.OrderType))
                        {
                            _isDirtyPrice = true;
                        }

                        // Algorithmic orders keep the dirty-price state but never get the
                        // estimated CFD price row, because their limit price row carries the price
                        // instead.
                        if (order.OrderParameters.AlgorithmicOrderStrategyId == 0 && _isDirtyPrice)
                        {
                            _useEstimatedCFDPrice = true;
                        }

                        if (order.TradeInfo.IsDma)
                        {
                            _isDma = true;
                        }
                    }
                }
            }

            // False when both OriginalOrder and OrderParameters are null. Even in that case the
            // flags are left as they were, since nothing was examined.
            return orderExists;
        }

        /// <summary>
        /// Returns true for any non-null multi-leg order and forces cost and price display on for
        /// it. The position argument is not consulted.
        /// </summary>
        private bool UpdateXsltParametersFromMultiLegOrder(MultiLegOrderApprovalData multiLegOrderApprovalData, PositionInfo positionInfo)
        {
            var multiLegOrderExists = false;

            if (multiLegOrderApprovalData != null)
            {
                // Setting _showPrice here means price rows appear even for a multi-leg market
                // order.
                multiLegOrderExists = true;
                _useCost = true;
                _showPrice = true;
                // A multi-leg amend shows the link id instead of an order id, and each leg then
                // carries its own order id.
                _useOrderId = false;
                // Both link and per-leg ids depend only on whether an original order exists, that
                // is, whether this is an amend.
                _useLinkId = multiLegOrderApprovalData.Order.OriginalOrder != null;
                _useMultiLegOrderId = multiLegOrderApprovalData.Order.OriginalOrder != null;
            }
            return multiLegOrderExists;
        }

        private void UpdateUIState()
        {
            // A missing approval object is treated as always approvable.
            bool canApprove = OrderApproval == null ? true : OrderApproval.CanApprove;
            buttonApprove.Enabled = canApprove;
        }

        /// <summary>
        /// Starts from the designer height and adds one row height per visible row, then widens for
        /// extra order columns and centres the window on its parent. It must run after all flags
        /// are final and before the HTML renders.
        /// </summary>
        private void UpdateSize()
        {
            // The designer height is the baseline that covers the rows which are always present.
            int height = Height;

            int stdLabelHeight;
            // The row height is measured with the same 10.25 pt Verdana font against this window's
            // device context, so it follows the screen DPI.
            using (var labelFont = new Font("Verdana", 10.25f))
            using (var g = Graphics.FromHwnd(Handle))
            {
                // Rounded up, so a font height of 16.4 pixels counts as 17.
                stdLabelHeight = (int)Math.Ceiling(labelFont.GetHeight(g));
            }
            // Six pixels of padding per row; a 17-pixel font height gives rows of 23 pixels.
            int rowHeight = stdLabelHeight + 6;

            // An exercise shows fewer rows than the baseline, so two rows are removed and one is
            // given back for a position exercise. With 23-pixel rows that is −46 px, or −23 px for
            // a position exercise.
            if (_isExercise)
            {
                height = height - (rowHeight * 2);
                if (_isPositionExercise)
                {
                    height = height + rowHeight;
                }
            }
            else
            {
                // None of the order and algorithmic rows below exist in the exercise layout, so
                // they are counted only for normal orders.
                if (_usePosition)
                {
                    height = height + (rowHeight * 5);    // Includes ExpiryDate row
                }

                if (_useCost)
                {
                    height = height + rowHeight;
                }

                if (_useEstimatedCFDPrice)
                {
                    height = height + rowHeight;
                }

                if (_useMargin)
                {
                    height = height + rowHeight;
                }

                if (_useNominalValue)
                {
                    height = height + rowHeight;
                }

                // Order id and link id share one row; InsertOrderLabelsInXML writes only one of
                // them.
                if (_useOrderId || _useLinkId)
                {
                    height = height + rowHeight;
                }

                // A price row needs both a non-market order (or a multi-leg order) and a price
                // kind to show. The order price and share price together count as one row here.
                if (_showPrice)
                {
                    if (_useOrderPrice || _useSharePrice)
                    {
                        height = height + rowHeight;
                    }
                }

                if (_useRelationRow)
                {
                    height = height + rowHeight;
                }

                if (_useStopLimit)
                {
                    height = height + rowHeight;
                }

                if (_useTrailingStop)
                {
                    height = height + rowHeight;
                }

                if (_useAllocationKey)
                {
                    height = height + rowHeight;
                }

                if (_useOpenClose)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDescription)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderUrgency)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderMinVolume)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderPrice)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderMinQuantity)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderVolumeLimit)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderVolumeReference)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderIWouldLevel)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderStartTime)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderEndTime)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderExcludedAuctions)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderTargetSchedule)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDisplayQuantityShares)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDisplayQuantityDepth)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDarkPosting)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDarkBlockCross)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderDarkBlockLimitPrice)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderNighthawkAllocationRate)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderIncludeAuctions)
                {
                    height = height + rowHeight;
                }

                if (_useAlgorithmicOrderExecutionStyle)
                {
                    height = height + rowHeight;
                }
            }

            // These instrument rows are counted in both layouts, because the exercise XML also
            // inserts the instrument block.
            if (_useUnderlyingLegs || _useMultiLeg)
            {
                height = height + rowHeight;
            }

            if (_useInstrumentExpiry)
            {
                height = height + rowHeight;
            }

            if (_useInstrumentStrike)
            {
                height = height + rowHeight;
            }

            if (_useInstrumentCallPut)
            {
                height = height + rowHeight;
            }

            if (_useInstrumentForwardDate)
            {
                height = height + rowHeight;
            }

            // Widths are derived from the original width, not a running total.
            int width = Width;
            // For example, with a 600-pixel width Order2 adds 60, Order3 adds 150, multi-leg adds
            // 300 and per-leg ids add 100; each is an integer division, so fractions are dropped.
            int stepF = width;
            if (_useOrder2)
            {
                // The second order column is narrow, so it adds only a tenth of the original
                // width.
                width += stepF / 10;
            }

            if (_useOrder3)
            {
                width += stepF / 4;
            }

            if (_useMultiLeg)
            {
                width += stepF / 2;
            }

            if (_useMultiLegOrderId)
            {
                width += stepF / 6;
            }

            // Height and width are assigned before centring so that CenterToParent uses the final
            // size.
            Height = height;
            Width = width;

            // Centring is needed because the size can change a lot from the designer default.
            CenterToParent();
        }

        /// <summary>
        /// Prepare the xml and display it in the browser.
        /// </summary>
        protected void DisplayOrders()
        {
            // The exercise layout uses a separate, smaller document. Because this runs after
            // OnLoad, _isExercise and the other flags are already final.
            XmlDocument doc = _isExercise ? BuildExerciseXmlDocument() : BuildXmlDocument();

            // Set XSLT parameters
            XsltArgumentList args = new XsltArgumentList();
            // Every flag is passed as the invariant strings "True" or "False", because XSLT
            // parameters are untyped text here. The names must match the stylesheet's parameter
            // names exactly.
            args.AddParam(@"usePosition", "", FormatBool(_usePosition));
            args.AddParam(@"useOrder1", "", FormatBool(_useOrder1));
            args.AddParam(@"useOrder2", "", FormatBool(_useOrder2));
            args.AddParam(@"useOrder3", "", FormatBool(_useOrder3));
            args.AddParam(@"useMultiLeg", "", FormatBool(_useMultiLeg));
            args.AddParam(@"useMultiLegOrderId", "", FormatBool(_useMultiLegOrderId));
            args.AddParam(@"useRelationRow", "", FormatBool(_useRelationRow));
            args.AddParam(@"useStopLimit", "", FormatBool(_useStopLimit));
            args.AddParam(@"useTrailingStop", "", FormatBool(_useTrailingStop));
            args.AddParam(@"useCost", "", FormatBool(_useCost));
            args.AddParam(@"useAaopDetail", "", FormatBool(_useAaopDetail));
            args.AddParam(@"useOpenClose", "", FormatBool(_useOpenClose));
            args.AddParam(@"isDma", "", FormatBool(_isDma));
            args.AddParam(@"useSharePrice", "", FormatBool(_useSharePrice));
            args.AddParam(@"useOrderPrice", "", FormatBool(_useOrderPrice));
            args.AddParam(@"useEstimatedCFDPrice", "", FormatBool(_useEstimatedCFDPrice));
            args.AddParam(@"useAllocationKey", "", FormatBool(_useAllocationKey));
            // Build-up is passed straight from the public property and does not go through a flag.
            args.AddParam(@"usePositionBuildUp", "", FormatBool(PositionBuildUp));
            // The stylesheet gets one combined flag, so multi-leg legs use the same
            // underlying-legs section as a strategy instrument's legs.
            args.AddParam(@"useUnderlyingLegs", "", FormatBool(_useUnderlyingLegs || _useMultiLeg));
            args.AddParam(@"useInstrumentExpiry", "", FormatBool(_useInstrumentExpiry));
            args.AddParam(@"useInstrumentStrike", "", FormatBool(_useInstrumentStrike));
            args.AddParam(@"useInstrumentCallPut", "", FormatBool(_useInstrumentCallPut));
            args.AddParam(@"useInstrumentForwardDate", "", FormatBool(_useInstrumentForwardDate));
            args.AddParam(@"isPositionExercise", "", FormatBool(_isPositionExercise));
            args.AddParam(@"useAlgorithmicOrderDescription", "", FormatBool(_useAlgorithmicOrderDescription));
            args.AddParam(@"useAlgorithmicOrderUrgency", "", FormatBool(_useAlgorithmicOrderUrgency));
            args.AddParam(@"useAlgorithmicOrderMinVolume", "", FormatBool(_useAlgorithmicOrderMinVolume));
            // The field _useAlgorithmicOrderPrice is exposed under the LimitPrice name, which
            // matches the AlgorithmicOrderLimitPrice element written for the row.
            args.AddParam(@"useAlgorithmicOrderLimitPrice", "", FormatBool(_useAlgorithmicOrderPrice));
            args.AddParam(@"useAlgorithmicOrderMinQuantity", "", FormatBool(_useAlgorithmicOrderMinQuantity));
            args.AddParam(@"useAlgorithmicOrderVolumeLimit", "", FormatBool(_useAlgorithmicOrderVolumeLimit));
            args.AddParam(@"useAlgorithmicOrderVolumeReference", "", FormatBool(_useAlgorithmicOrderVolumeReference));
            args.AddParam(@"useAlgorithmicOrderIWouldLevel", "", FormatBool(_useAlgorithmicOrderIWouldLevel));
            args.AddParam(@"useAlgorithmicOrderStartTime", "", FormatBool(_useAlgorithmicOrderStartTime));
            args.AddParam(@"useAlgorithmicOrderEndTime", "", FormatBool(_useAlgorithmicOrderEndTime));
            args.AddParam(@"useAlgorithmicOrderExcludedAuctions", "", FormatBool(_useAlgorithmicOrderExcludedAuctions));
            args.AddParam(@"useAlgorithmicOrderTargetSchedule", "", FormatBool(_useAlgorithmicOrderTargetSchedule));
            args.AddParam(@"useAlgorithmicOrderDisplayQuantityShares", "", FormatBool(_useAlgorithmicOrderDisplayQuantityShares));
            args.AddParam(@"useAlgorithmicOrderDisplayQuantityDepth", "", FormatBool(_useAlgorithmicOrderDisplayQuantityDepth));
            args.AddParam(@"useAlgorithmicOrderDarkPosting", "", FormatBool(_useAlgorithmicOrderDarkPosting));
            args.AddParam(@"useAlgorithmicOrderDarkBlockCross", "", FormatBool(_useAlgorithmicOrderDarkBlockCross));
            args.AddParam(@"useAlgorithmicOrderDarkBlockLimitPrice", "", FormatBool(_useAlgorithmicOrderDarkBlockLimitPrice));
            args.AddParam(@"useAlgorithmicOrderNighthawkAllocationRate", "", FormatBool(_useAlgorithmicOrderNighthawkAllocationRate));
            args.AddParam(@"useAlgorithmicOrderIncludeAuctions", "", FormatBool(_useAlgorithmicOrderIncludeAuctions));
            args.AddParam(@"useAlgorithmicOrderExecutionStyle", "", FormatBool(_useAlgorithmicOrderExecutionStyle));

            // The highlight colour is taken from the current theme's alternate list background, so
            // it matches the application's lists.
            var rgbColor = ClientStation.Resources.GetColor(ColorType.ListAlternateBackColor);
            // Invariant culture keeps the components as plain integers, for example
            // RGB(240,240,240), whatever the user's locale is.
            var styleRowHighlightColor = string.Format(CultureInfo.InvariantCulture, "RGB({0},{1},{2})", rgbColor.R, rgbColor.G, rgbColor.B);
            args.AddParam("styleRowHighlightColor", "", styleRowHighlightColor);

            // Transforms the XML with the parameters using the named stylesheet and CSS. The
            // result is a complete HTML string.
            string html = XslTransformHelper.Transform(doc, args, "OrderApproval.xsl", "Common.css");

            // ShowHtml is provided by the base form and displays the string in its browser panel.
            ShowHtml(html);
        }

        /// <summary>
        /// Build the approval XML for the order.
        /// </summary>
        /// <returns></returns>
        protected XmlDocument BuildXmlDocument()
        {
            // Every builder appends under the single OrderForm root. The order of appends fixes
            // the order of the children, which the stylesheet receives as written.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<OrderForm/>");

            // The title has to come first because it also holds the position and orders headings.
            InsertTitleInXML(doc);
            InsertAccountInXML(doc, AccountId);

            // For multi-leg orders the instrument block is skipped, because the legs replace it.
            if (Instrument != null && MultiLegOrder == null)
            {
                InsertInstrumentInXML(doc, Instrument, ContractParameters);
            }

            if (PositionInfo != null)
            {
                InsertPositionInXML(doc, PositionInfo);
            }

            if (AllocationKey != null)
            {
                InsertAllocationKeyInXML(doc, AllocationKey, PositionBuildUp);
            }

            // Each order becomes an element named Order1, Order2 or Order3 after its slot, so a
            // missing Order2 leaves a gap rather than renumbering Order3.
            if (Order1 != null)
            {
                InsertOrderInXML(doc, Order1, 1);
            }

            if (Order2 != null)
            {
                InsertOrderInXML(doc, Order2, 2);
            }

            if (Order3 != null)
            {
                InsertOrderInXML(doc, Order3, 3);
            }

            // A multi-leg order writes its own Order1 element. It is normally used without the
            // single-order properties, since those would add a second Order1.
            if (MultiLegOrder != null)
            {
                InsertMultiLegOrderXml(doc, MultiLegOrder);
            }

            // Labels are built after the orders because InsertOrderInXML can set _useOrderId,
            // which decides whether the label list contains an OrderId row.
            InsertOrderLabelsInXML(doc);

            // Strategy instrument legs scale their quantities by Order1's amount and take Order1's
            // side.
            if (_useUnderlyingLegs && Instrument != null && Order1 != null)
            {
                // The final false selects the plain style: quantities are multiplied by the amount
                // and sides are shown without open/close text.
                InsertUnderlyingLegsXml(doc, Instrument.UnderlyingLegs.Legs, Order1.OrderParameters, false);
            }

            return doc;
        }

        /// <summary>
        /// Writes the multi-leg's main order as Order1, treating it as an amend when it has an
        /// original order and as new otherwise, and then appends the legs in combination style.
        /// </summary>
        private void InsertMultiLegOrderXml(XmlDocument doc, MultiLegOrderApprovalData multiLegOrderApprovalData)
        {
            var order1 = doc.CreateElement("Order1");
            // An amend shows the original and changed values side by side; with neither an
            // original order nor parameters, the element stays empty but is still appended.
            if (multiLegOrderApprovalData.Order.OriginalOrder != null)
            {
                CreateExisitngOrderElements(doc, multiLegOrderApprovalData.Order, 1, order1);
            }
            else if (multiLegOrderApprovalData.Order.OrderParameters != null)
            {
                // The new-order writer also appends Order1's algorithmic parameters when the
                // Order1 property is set.
                CreateNewOrderElements(doc, multiLegOrderApprovalData.Order.OrderParameters, multiLegOrderApprovalData.Order.TradeInfo, multiLegOrderApprovalData.Order, 1, order1);
            }

            // appending order1 to top level XML document
            doc.DocumentElement.AppendChild(order1);

            // appending multi-leg legs to top level XML document
            InsertUnderlyingLegsXml(doc, multiLegOrderApprovalData.OrderLegs, multiLegOrderApprovalData.Order.OrderParameters, true);
        }

        /// <summary>
        /// Builds one UnderlyingLegs element with a Leg child per leg, showing the side, quantity,
        /// description and icon, plus option details and per-leg order ids where enabled.
        /// </summary>
        private void InsertUnderlyingLegsXml(XmlDocument doc, IList<IStrategyLeg> legs, OrderParameters orderParameters, bool combinationOrderStyle = false)
        {
            XmlElement legsElement = doc.CreateElement("UnderlyingLegs");
            legsElement.SetAttribute("label", ClientStation.Strings.XmlLabelUnderlyingLegs);

            // The leg types are OR-ed together, so a label and unit text can cover mixed legs; for
            // example, all-future legs produce a futures label.
            var underlyingType = InstrumentTypes.None;

            // calculate instrument type
            foreach (IStrategyLeg leg in legs)
            {
                underlyingType |= leg.InstrumentType;
            }

            // One label is computed for all legs and is reused for every leg's description row.
            string underlyingLabel = UIHelper.GetInstrumentLabel(underlyingType);
            // Combination orders show a ratio, while strategy legs show units of the combined
            // type.
            var quantityLabel = combinationOrderStyle ? ClientStation.Strings.XmlLabelOrderRatio : UIHelper.GetUnitText(underlyingType, null, LabelFormat.Title);

            foreach (IStrategyLeg leg in legs)
            {
                // Leg quantities are ratios for strategies and absolute quantities for
                // combinations, so they are scaled in opposite directions.
                long quantity = leg.Quantity;

                if (!combinationOrderStyle)
                {
                    // For strategy legs, ratio × amount gives units; a ratio of 2 with an amount
                    // of 5 gives 10. The cast to long drops any fraction.
                    quantity = (long)(quantity * orderParameters.Amount);
                }
                else
                {
                    // For combination legs, quantity ÷ amount gives the ratio; 10 divided by 5
                    // gives 2, and 7 divided by 2 truncates to 3.
                    quantity = (long)(quantity / orderParameters.Amount);
                }

                BuySellType resultingBuySell;
                // For orders that create or close a strategy, the leg already carries its final
                // side, so it is used without further change.
                if (orderParameters.OrderRelation == OpenOrderRelation.StrategyCreated || orderParameters.OrderRelation == OpenOrderRelation.StrategyClosed)
                {
                    resultingBuySell = leg.BuySellType; // already calculated on server
                }
                else
                {
                    // Otherwise the leg derives its side from the order's buy/sell, so selling the
                    // strategy can turn a leg's buy into a sell.
                    resultingBuySell = leg.GetResultingBuySellType(orderParameters.BuySell);
                }

                // The open/close type is used only in combination style, where it is merged with
                // the side into one label.
                var resultingOpenClose = leg.OpenCloseType;
                var instrument = GetLegInstrument(leg);
                // A leg without a description falls back to its symbol, so the row is not blank.
                var description = instrument.Description;
                if (string.IsNullOrEmpty(description))
                {
                    description = instrument.Symbol;
                }

                var header = doc.CreateElement("Leg");
                // The combination style looks up a combined buy/sell and open/close value, while
                // the strategy style shows only buy or sell.
                CreateSubElement(doc, header, "BuySellType", combinationOrderStyle ? StringHelper.GetString(OrderBuySellType.LookUp(resultingBuySell, resultingOpenClose)) : StringHelper.GetString(resultingBuySell), false, ClientStation.Strings.XmlLabelOrderBuySell);
                // Quantities are formatted with 0 to 16 decimals, the same range used for every
                // amount in this form.
                CreateSubElement(doc, header, "Quantity", Formatting.FormatAmount(quantity, 0, 16), false, quantityLabel);
                CreateSubElement(doc, header, "InstrumentDescription", description, false, underlyingLabel);

                // add flag icon
                int resourceId = UIHelper.GetInstrumentIconId(instrument);
                // A leg icon is added only when a file location was produced; an empty location
                // leaves the Icon element out.
                string location = UIHelper.WriteResourceIconToFile(resourceId);
                if (!string.IsNullOrEmpty(location))
                {
                    CreateSubElement(doc, header, "Icon", location);
                    header["Icon"].SetAttribute("Description", StringHelper.GetString(instrument.Type));
                }

                // add contract option parameters
                if ((leg.InstrumentType & (InstrumentTypes.FxVanillaOption | InstrumentTypes.FxOneTouchOption | InstrumentTypes.FxNoTouchOption | InstrumentTypes.FxRangeAccrualOption)) != 0)
                {
                    // The strike is formatted with the base instrument, looked up by its Uic and
                    // type, so it uses that instrument's price format.
                    var baseInstrument = ClientStation.Shell.Instruments.GetInstrument(instrument.BaseInstrumentUic, instrument.BaseInstrumentType);
                    CreateSubElement(doc, header, "ExpiryDate", Formatting.FormatDate(CultureInfo.CurrentCulture, instrument.ExpiryDate, DateTimeFormatFlags.NoContext), false, ClientStation.Strings.XmlLabelOrderExpiry);
                    CreateSubElement(doc, header, "StrikePrice", Formatting.FormatStrikePrice(instrument.ContractOptionStrike, baseInstrument), false, ClientStation.Strings.XmlLabelOrderStrike);
                    CreateSubElement(doc, header, "CallPut", StringHelper.GetString(instrument.ContractOptionTradeType), false, ClientStation.Strings.XmlLabelOrderCallPut);
                }

                // Per-leg order ids appear only for multi-leg amends, as set by
                // UpdateXsltParametersFromMultiLegOrder.
                if (_useMultiLegOrderId)
                {
                    CreateSubElement(doc, header, "OrderId", FormatOrderId(leg.OrderId), false, ClientStation.Strings.XmlLabelOrderId);
                }

                legsElement.AppendChild(header);
            }

            // The whole leg list is appended to the root even when it has no legs, giving an empty
            // UnderlyingLegs element.
            doc.DocumentElement.AppendChild(legsElement);
        }

        /// <summary>
        /// Build the approval XML for an exercise of a position.
        /// </summary>
        /// <returns></returns>
        protected XmlDocument BuildExerciseXmlDocument()
        {
            // The exercise document has the title, account and instrument. It has no position,
            // allocation key, trailing or algorithmic rows.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<OrderForm/>");

            InsertTitleInXML(doc);
            InsertAccountInXML(doc, AccountId);

            // Unlike the normal builder, this inserts the instrument without a null check, so an
            // exercise needs Instrument to be set.
            InsertInstrumentInXML(doc, Instrument, ContractParameters);

            // The order and its labels are written only when Order1 produced data in
            // UpdateXsltParametersFromOrder.
            if (_useOrder1)
            {
                InsertExerciseInXML(doc, Order1);
                InsertExerciseOrderLabelsInXML(doc, Order1);
            }

            return doc;
        }


        /// <summary>
        /// Insert Order Label Values.
        /// </summary>
        /// <param name="doc"></param>
        private void InsertOrderLabelsInXML(XmlDocument doc)
        {
            // Builds the label column as one OrderLabel element whose children follow the same
            // conditions as the order cells, so the labels and values line up row for row.
            XmlElement orderLabels = doc.CreateElement("OrderLabel");

            // Reset so that the labels alternate highlight classes starting with rowHighlight,
            // regardless of earlier CreateSubElement calls.
            _highLightToggle = true;
            if (_useRelationRow)
            {
                CreateSubElement(doc, orderLabels, "Relation", ClientStation.Strings.XmlLabelRelation, true, null);
            }
            CreateSubElement(doc, orderLabels, "BuySell", ClientStation.Strings.XmlLabelOrderBuySell, true, null);

            if (_useOpenClose)
            {
                CreateSubElement(doc, orderLabels, "OpenClose", ClientStation.Strings.XmlLabelOpenClose, true, null);
            }

            // The amount label is the instrument's unit text, such as shares or contracts, rather
            // than a fixed string.
            CreateSubElement(doc, orderLabels, "Amount", GetAmountLabel(), true, null);

            CreateSubElement(doc, orderLabels, "OrderType", ClientStation.Strings.XmlLabelOrderType, true, null);
            // The price labels follow the same double condition as the price cells in the order
            // writers.
            if (_showPrice)
            {
                if (_useOrderPrice)
                {
                    CreateSubElement(doc, orderLabels, "OrderPrice", ClientStation.Strings.XmlLabelOrderPrice, true, null);
                }

                if (_useSharePrice)
                {
                    CreateSubElement(doc, orderLabels, "SharePrice", ClientStation.Strings.XmlLabelSharePrice, true, null);
                }
            }

            if (_useEstimatedCFDPrice)
            {
                CreateSubElement(doc, orderLabels, "EstimatedCFDPrice", ClientStation.Strings.XmlLabelEstimatedCFDPrice, true, null);
            }

            if (_useStopLimit)
            {
                CreateSubElement(doc, orderLabels, "PriceLevel2", ClientStation.Strings.XmlLabelOrderLimitPrice, true, null);
            }

            CreateSubElement(doc, orderLabels, "OrderDuration", ClientStation.Strings.XmlLabelOrderDuration, true, null);

            if (_useTrailingStop)
            {
                CreateSubElement(doc, orderLabels, "TrailingStopPriceChangeThreshold", ClientStation.Strings.XmlLabelOrderTrailingStopPriceChangeThreshold, true, null);
                CreateSubElement(doc, orderLabels, "TrailingStopPriceDistance", ClientStation.Strings.XmlLabelOrderTrailingStopPriceDistance, true, null);
            }

            // Order id and link id share the OrderId element name, so each order's OrderId cell
            // sits under whichever label is chosen.
            if (_useOrderId)
            {
                CreateSubElement(doc, orderLabels, "OrderId", ClientStation.Strings.XmlLabelOrderId, true, null);
            }
            else if (_useLinkId)
            {
                CreateSubElement(doc, orderLabels, "OrderId", ClientStation.Strings.XmlLabelLinkId, true, null);
            }

            if (_useCost)
            {
                CreateSubElement(doc, orderLabels, "CostIfFilled", ClientStation.Strings.XmlLabelCostIfFilled, true, null);
            }

            if (_useAaopDetail)
            {
                CreateSubElement(doc, orderLabels, "YearlyExpensePercent", ClientStation.Strings.XmlLabelYearlyExpensePercent, true, null);
                CreateSubElement(doc, orderLabels, "TrailingCommission", ClientStation.Strings.XmlLabelTrailingCommission, true, null);
            }

            if (_useAlgorithmicOrderDescription)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDescription", ClientStation.Strings.XmlAlgorithmicOrderStrategyDescription, true, null);
            }

            if (_useAlgorithmicOrderUrgency)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderUrgency", ClientStation.Strings.XmlAlgorithmicOrderUrgency, true, null);
            }

            if (_useAlgorithmicOrderMinVolume)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderMinVolume", ClientStation.Strings.XmlAlgorithmicOrderMinVolume, true, null);
            }

            // When a dirty price was detected, the algorithmic limit price is labelled as a share
            // price; otherwise it is labelled as the order price.
            if (_useAlgorithmicOrderPrice)
            {
                if (_isDirtyPrice)
                {
                    CreateSubElement(doc, orderLabels, "AlgorithmicOrderLimitPrice", ClientStation.Strings.XmlLabelSharePrice, true, null);
                }
                else
                {
                    CreateSubElement(doc, orderLabels, "AlgorithmicOrderLimitPrice", ClientStation.Strings.XmlLabelOrderPrice, true, null);
                }
            }

            if (_useAlgorithmicOrderMinQuantity)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderMinQuantity", ClientStation.Strings.XmlAlgorithmicOrderMinQuantity, true, null);
            }

            // For a strategy whose VolumeLimit parameter is mandatory, the same value is labelled
            // as a volume target; if the parameter info is missing, it is labelled as a limit.
            if (_useAlgorithmicOrderVolumeLimit)
            {
                var mandatory = false;

                if (Order1 != null)
                {
                    // The strategy parameter lookup matches active parameters of Order1's strategy
                    // and returns null when the cache is unavailable.
                    var parameterInfo = GetParameterInfo(Order1.OrderParameters.AlgorithmicOrderStrategyId, AlgorithmicOrderMetaParameter.VolumeLimit);
                    if (parameterInfo != null)
                    {
                        mandatory = parameterInfo.IsMandatory;
                    }
                }

                var label = mandatory ? ClientStation.Strings.XmlAlgorithmicOrderVolumeTarget : ClientStation.Strings.XmlAlgorithmicOrderVolumeLimit;

                CreateSubElement(doc, orderLabels, "AlgorithmicOrderVolumeLimit", label, true, null);
            }

            if (_useAlgorithmicOrderVolumeReference)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderVolumeReference", ClientStation.Strings.XmlAlgorithmicOrderVolumeReference, true, null);
            }

            if (_useAlgorithmicOrderIWouldLevel)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderIWouldLevel", ClientStation.Strings.XmlAlgorithmicOrderIWouldPrice, true, null);
            }

            if (_useAlgorithmicOrderStartTime)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderStartTime", ClientStation.Strings.XmlAlgorithmicOrderStartTime, true, null);
            }

            if (_useAlgorithmicOrderEndTime)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderEndTime", ClientStation.Strings.XmlAlgorithmicOrderEndTime, true, null);
            }

            if (_useAlgorithmicOrderDisplayQuantityShares)
            {
                // The display quantity label embeds the instrument's unit text into a format
                // string with one placeholder.
                var unit = UIHelper.GetUnitText(Instrument, string.Empty, LabelFormat.Title, false);

                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDisplayQuantityShares", string.Format(ClientStation.Strings.XmlAlgorithmicOrderDisplayQuantity1, unit), true, null);
            }

            if (_useAlgorithmicOrderDisplayQuantityDepth)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDisplayQuantityDepth", ClientStation.Strings.XmlAlgorithmicOrderDisplayQuantityDepth, true, null);
            }

            if (_useAlgorithmicOrderExcludedAuctions)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderExcludedAuctions", ClientStation.Strings.XmlAlgorithmicOrderExcludedAuctions, true, null);
            }

            if (_useAlgorithmicOrderTargetSchedule)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderTargetSchedule", ClientStation.Strings.XmlAlgorithmicOrderTargetSchedule, true, null);
            }

            if (_useAlgorithmicOrderDarkPosting)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDarkPosting", ClientStation.Strings.XmlAlgorithmicOrderDarkPosting, true, null);
            }

            if (_useAlgorithmicOrderDarkBlockCross)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDarkBlockCross", ClientStation.Strings.XmlAlgorithmicOrderDarkBlockCross, true, null);
            }

            if (_useAlgorithmicOrderDarkBlockLimitPrice)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderDarkBlockLimitPrice", ClientStation.Strings.XmlAlgorithmicOrderDarkBlockLimitPrice, true, null);
            }

            if (_useAlgorithmicOrderNighthawkAllocationRate)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderNighthawkAllocationRate", ClientStation.Strings.XmlAlgorithmicOrderNighthawkAllocationRate, true, null);
            }

            if (_useAlgorithmicOrderIncludeAuctions)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderIncludeAuctions", ClientStation.Strings.XmlAlgorithmicOrderIncludeAuctions, true, null);
            }

            if (_useAlgorithmicOrderExecutionStyle)
            {
                CreateSubElement(doc, orderLabels, "AlgorithmicOrderExecutionStyle", ClientStation.Strings.XmlAlgorithmicOrderExecutionStyle, true, null);
            }
            // Appended after the order elements, so it comes after all orders in the document.
            doc.DocumentElement.AppendChild(orderLabels);
        }

        /// <summary>
        /// Insert Exercise Order Label Values.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="orderTradeData"></param>
        private void InsertExerciseOrderLabelsInXML(XmlDocument doc, OrderTradeData orderTradeData)
        {
            // Holds the exercise labels. Unlike order labels these are not highlighted, since the
            // toggle argument is false.
            XmlElement orderLabels = doc.CreateElement("OrderLabel");

            // The position id label is present only for a position exercise, which matches
            // InsertExerciseInXML.
            if (_isPositionExercise)
            {
                CreateSubElement(doc, orderLabels, "ExercisePositionId", ClientStation.Strings.XmlLabelOrderExerciseId, false, null);
            }
            CreateSubElement(doc, orderLabels, "Amount", GetAmountLabel(), false, null);

            // The root always exists once LoadXml has succeeded; the check only guards the append.
            if (doc.DocumentElement != null)
            {
                doc.DocumentElement.AppendChild(orderLabels);
            }
        }

        /// <summary>
        /// Writes three top-level headings: the main title from GetTopTitle, the position heading,
        /// and a singular or plural orders heading.
        /// </summary>
        private void InsertTitleInXML(XmlDocument doc)
        {
            XmlElement topTitle = doc.CreateElement("TopTitle");
            topTitle.InnerText = GetTopTitle();
            doc.DocumentElement.AppendChild(topTitle);

            XmlElement positionTitle = doc.CreateElement("PositionTitle");
            positionTitle.InnerText = ClientStation.Strings.XmlLabelPositionTitle;
            doc.DocumentElement.AppendChild(positionTitle);

            XmlElement ordersTitle = doc.CreateElement("OrdersTitle");

            // Plural whenever the relation row is shown, which includes a single cancelled order.
            if (_useRelationRow)
            {
                ordersTitle.InnerText = ClientStation.Strings.XmlLabelOrdersTitle;
            }

            else
            {
                ordersTitle.InnerText = ClientStation.Strings.XmlLabelOrderTitle;
            }

            doc.DocumentElement.AppendChild(ordersTitle);
        }

        /// <summary>
        /// The account id is written as text with a localized label attribute; a null id leaves the
        /// element empty.
        /// </summary>
        private void InsertAccountInXML(XmlDocument doc, string account)
        {
            XmlElement accountElement = doc.CreateElement("Account");
            accountElement.InnerText = account;
            accountElement.SetAttribute("label", ClientStation.Strings.XmlLabelAccount);
            doc.DocumentElement.AppendChild(accountElement);
        }

        /// <summary>
        /// Insert the Instrument element into the xml document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="instrument"></param>
        /// <param name="contractParameters"></param>
        private void InsertInstrumentInXML(XmlDocument doc, InstrumentData instrument, ContractParameters contractParameters)
        {
            // The label is taken from the Instrument property rather than the instrument argument;
            // both refer to the same object in every call here.
            XmlElement instrumentElement = doc.CreateElement("Instrument");
            instrumentElement.SetAttribute("label", UIHelper.GetInstrumentLabel(Instrument.Type));

            CreateSubElement(doc, instrumentElement, "Symbol", instrument.Symbol);
            CreateSubElement(doc, instrumentElement, "Description", instrument.Description);
            // The DMA element always carries its label text; the isDma parameter is passed
            // separately to the stylesheet.
            CreateSubElement(doc, instrumentElement, "Dma", ClientStation.Strings.XmlLabelDma);

            if (_useInstrumentExpiry)
            {
                // Futures strategies show a compact date and time with full times, while other
                // expiring instruments show only the date.
                if (_showExpiryTime)
                {
                    CreateSubElement(doc, instrumentElement, "Expiry", UIHelper.FormatDateTimeToolTip(CultureInfo.CurrentCulture, instrument.ExpiryDate, DateTimeFormatType.DateTimeCompact, DateTimeToolTipType.ShowFullTimes), false, ClientStation.Strings.XmlLabelOrderExpiryTime);
                }
                else
                {
                    CreateSubElement(doc, instrumentElement, "Expiry", Formatting.FormatDate(CultureInfo.CurrentCulture, instrument.ExpiryDate, DateTimeFormatFlags.NoContext), false, ClientStation.Strings.XmlLabelOrderExpiry);
                }
            }

            if (_useInstrumentStrike)
            {
                // The strike is formatted using the base instrument's price format, looked up by
                // its Uic and type.
                var baseInstrument = ClientStation.Shell.Instruments.GetInstrument(Instrument.BaseInstrumentUic, Instrument.BaseInstrumentType);
                CreateSubElement(doc, instrumentElement, "StrikePrice", Formatting.FormatStrikePrice(Instrument.ContractOptionStrike, baseInstrument), false, ClientStation.Strings.XmlLabelOrderStrike);
            }

            if (_useInstrumentCallPut)
            {
                CreateSubElement(doc, instrumentElement, "CallPut", StringHelper.GetString(Instrument.ContractOptionTradeType), false, ClientStation.Strings.XmlLabelOrderCallPut);
            }

            // The icon location comes from OnLoad; the exercise and order builders both reuse it.
            if (!String.IsNullOrEmpty(_iconLocation))
            {
                CreateSubElement(doc, instrumentElement, "Icon", _iconLocation);
                instrumentElement["Icon"].SetAttribute("Description", StringHelper.GetString(instrument.Type));
            }

            // This depends on _useInstrumentForwardDate already requiring ContractParameters to be
            // non-null.
            if (_useInstrumentForwardDate)
            {
                CreateSubElement(doc, instrumentElement, "ForwardDate", Formatting.FormatDate(CultureInfo.CurrentCulture, contractParameters.ForwardDate.Date, DateTimeFormatFlags.NoContext), false, ClientStation.Strings.XmlLabelForwardDate);
            }

            doc.DocumentElement.AppendChild(instrumentElement);
        }

        /// <summary>
        /// Insert the allocation key element into the xml document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="allocationKey"></param>
        private void InsertAllocationKeyInXML(XmlDocument doc, AllocationKeyInfo allocationKey, bool positionBuildUp)
        {
            // Adds two sibling elements under the root, each with a child of the same name that
            // holds the value.
            XmlElement allocationKeyElement = doc.CreateElement("AllocationKey");
            allocationKeyElement.SetAttribute("label", ClientStation.Strings.XmlLabelAllocationKey);
            CreateSubElement(doc, allocationKeyElement, "AllocationKey", allocationKey.Name);
            doc.DocumentElement.AppendChild(allocationKeyElement);

            // Build-up is shown as a localized yes or no, based on the PositionBuildUp argument.
            allocationKeyElement = doc.CreateElement("PositionBuildUp");
            allocationKeyElement.SetAttribute("label", ClientStation.Strings.XmlLabelPositionBuildUp);
            CreateSubElement(doc, allocationKeyElement, "PositionBuildUp", positionBuildUp ? ClientStation.Strings.AllocationBuildUpYes : ClientStation.Strings.AllocationBuildUpNo);
            doc.DocumentElement.AppendChild(allocationKeyElement);
        }

        /// <summary>
        /// Insert the position element into the xml document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="positionInfo"></param>
        private void InsertPositionInXML(XmlDocument doc, PositionInfo positionInfo)
        {
            // Writes four labelled rows: amount, long or short, open price and position id. The
            // counted position height also covers the expiry row.
            XmlElement positionElement = doc.CreateElement("Position");

            // None of the position rows are marked updated or important.
            CreatePositionElement(doc, positionElement, "Amount", GetAmountLabel(), Formatting.FormatAmount(positionInfo.Amount, 0, 16), false, false);

            // Any side other than Buy is shown as short.
            CreatePositionElement(doc, positionElement, "BuySell", ClientStation.Strings.XmlLabelLongShort, GetLongShort(positionInfo.BuySell), false, false);
            CreatePositionElement(doc, positionElement, "Price", ClientStation.Strings.XmlLabelPositionPrice, FormatOrderPrice(positionInfo.OpenPrice), false, false);
            CreatePositionElement(doc, positionElement, "PositionId", ClientStation.Strings.XmlLabelPositionId, FormatPositionId(positionInfo.PositionId), false, false);

            doc.DocumentElement.AppendChild(positionElement);
        }

        /// <summary>
        /// Insert the order element into the xml document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="orderTradeData"></param>
        /// <param name="rowPosition"></param>
        private void InsertOrderInXML(XmlDocument doc, OrderTradeData orderTradeData, int rowPosition)
        {
            // The element name carries the slot number, formatted with invariant culture; row 3
            // becomes "Order3".
            XmlElement orderElement = doc.CreateElement("Order" + rowPosition.ToString(CultureInfo.InvariantCulture));

            // An original order means either a cancellation or an amend; without one the order is
            // new and its parameters are written.
            if (orderTradeData.OriginalOrder != null)
            {
                // Order being Canceled
                if (orderTradeData.IsCancel)
                {
                    // A cancellation shows the original order's values, with the relation cell
                    // replaced by the canceled text and marked important.
                    CreateOrderElement(doc, orderElement, "Relation", ClientStation.Strings.OrderApproveOrderCanceled, true, true);
                    CreateOrderElement(doc, orderElement, "Amount", Formatting.FormatAmount(orderTradeData.OriginalOrder.Amount, 0, 16), false, true);
                    CreateOrderElement(doc, orderElement, "AmountFilled", Formatting.FormatAmount(orderTradeData.OriginalOrder.AmountFilled, 0, 16), false, false);

                    // Hidden prices still get empty OrderPrice and SharePrice elements, keeping
                    // both fields in the order element.
                    if (_showPrice)
                    {
                        if (_useOrderPrice)
                        {
                            CreateOrderElement(doc, orderElement, "OrderPrice", FormatOrderPrice(orderTradeData.OriginalOrder.Price), false, true);
                        }

                        if (_useSharePrice)
                        {
                            CreateOrderElement(doc, orderElement, "SharePrice", FormatOrderPrice(orderTradeData.OriginalOrder.Price), false, true);
                        }
                    }
                    else
                    {
                        CreateOrderElement(doc, orderElement, "OrderPrice", "", false, false);
                        CreateOrderElement(doc, orderElement, "SharePrice", "", false, false);
                    }

                    // Cancellations never show an estimated CFD price.
                    CreateOrderElement(doc, orderElement, "EstimatedCFDPrice", "", false, false);

                    // When the original order had no stop-limit price, an empty StopLimitPrice
                    // element is written instead of PriceLevel2.
                    if (_useStopLimit)
                    {
                        if (orderTradeData.OriginalOrder.StopLimitPrice > 0)
                        {
                            CreateOrderElement(doc, orderElement, "PriceLevel2", FormatOrderPrice(orderTradeData.OriginalOrder.StopLimitPrice), false, false);
                        }
                        else
                        {
                            CreateOrderElement(doc, orderElement, "StopLimitPrice", "", false, false);
                        }
                    }

                    CreateOrderElement(doc, orderElement, "BuySell", StringHelper.GetString(orderTradeData.OriginalOrder.BuySell), false, true);
                    CreateOrderElement(doc, orderElement, "OpenClose", "", false, true);
                    CreateOrderElement(doc, orderElement, "OrderDuration", StringHelper.GetString(orderTradeData.OriginalOrder.OrderDuration.Duration, orderTradeData.OriginalOrder.OrderDuration.ExpiryDate), false, false);
                    CreateOrderElement(doc, orderElement, "OrderType", StringHelper.GetString(orderTradeData.OriginalOrder.OrderType, Instrument), false, false);

                    if (_useTrailingStop)
                    {
                        CreateTrailingElements(doc, orderTradeData, orderElement);
                    }

                    // A cancellation always writes the original order id, regardless of the order
                    // id flag.
                    CreateOrderElement(doc, orderElement, "OrderId", FormatOrderId(orderTradeData.OriginalOrder.OrderId), false, false);
                    CreateOrderElement(doc, orderElement, "CostIfFilled", "", false, false);

                    if (_useAaopDetail)
                    {
                        CreateOrderElement(doc, orderElement, "YearlyExpensePercent", FormatAaopDetail(Instrument.AaopInfo.YearlyExpensePercent), false, false);
                        CreateOrderElement(doc, orderElement, "TrailingCommission", FormatAaopDetail(Instrument.AaopInfo.TrailingCommission), false, false);
                    }
                }
                // Updating an existing order
                else
                {
                    // Amends compare each original value with the new parameter and mark the
                    // differences as updated.
                    CreateExisitngOrderElements(doc, orderTradeData, rowPosition, orderElement);
                }

                // Any original order switches the order id row on, including after the multi-leg
                // code switched it off. InsertOrderLabelsInXML reads this afterwards.
                _useOrderId = true;
            }
            else if (orderTradeData.OrderParameters != null)
            {
                // A new order has no original values, so no cell is marked updated.
                CreateNewOrderElements(doc, orderTradeData.OrderParameters, orderTradeData.TradeInfo, orderTradeData, rowPosition, orderElement);
            }

            doc.DocumentElement.AppendChild(orderElement);
        }

        /// <summary>
        /// Writes a new order's cells in a fixed sequence: relation, amount, prices, estimated
        /// price, duration, side, open/close, type, optional id, stop-limit, trailing, cost and
        /// AAOP. It then appends the algorithmic rows.
        /// </summary>
        private void CreateNewOrderElements(XmlDocument doc, OrderParameters orderParameters, OrderTradeInfo orderTradeInfo, OrderTradeData orderTradeData, int rowPosition, XmlElement orderElement)
        {
            // The relation text comes from the order relation enum, for example a first order or
            // an if-done order.
            CreateOrderElement(doc, orderElement, "Relation", StringHelper.GetString(orderParameters.OrderRelation), false, false);
            CreateOrderElement(doc, orderElement, "Amount", Formatting.FormatAmount(orderParameters.Amount, 0, 16), false, true);

            // Writes the same price value under either the OrderPrice or the SharePrice name,
            // depending on which price kind is shown.
            if (_showPrice)
            {
                if (_useOrderPrice)
                {
                    CreateOrderElement(doc, orderElement, "OrderPrice", FormatOrderPrice(orderParameters.OrderPrice), false, true);
                }

                if (_useSharePrice)
                {
                    CreateOrderElement(doc, orderElement, "SharePrice", FormatOrderPrice(orderParameters.OrderPrice), false, true);
                }
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OrderPrice", "", false, false);
                CreateOrderElement(doc, orderElement, "SharePrice", "", false, false);
            }

            // The estimated price appears only when enabled and positive; otherwise an empty
            // element is written.
            if (_useEstimatedCFDPrice && orderTradeInfo != null && orderTradeInfo.EstimatedCfdPrice > 0.0)
            {
                CreateOrderElement(doc, orderElement, "EstimatedCFDPrice", FormatEstimatedCfdPrice(orderTradeInfo.EstimatedCfdPrice, orderTradeInfo.IsDma), false, false);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "EstimatedCFDPrice", "", false, false);
            }

            CreateOrderElement(doc, orderElement, "OrderDuration", StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate), false, false);

            // A side of None writes no BuySell element at all, unlike the empty placeholders used
            // for other fields.
            if (orderParameters.BuySell != BuySellType.None)
            {
                CreateOrderElement(doc, orderElement, "BuySell", StringHelper.GetString(orderParameters.BuySell), false, true);
            }

            if (_useOpenClose)
            {
                CreateOrderElement(doc, orderElement, "OpenClose", FormatOpenClose(orderParameters.OpenClose), false, true);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OpenClose", "", false, true);
            }

            CreateOrderElement(doc, orderElement, "OrderType", StringHelper.GetString(orderParameters.OrderType, Instrument), false, false);

            // A new order has no id yet, so an empty cell is written under the order id or link id
            // label.
            if (_useOrderId || _useLinkId)
            {
                CreateOrderElement(doc, orderElement, "OrderId", "", false, false);
            }

            if (_useStopLimit)
            {
                // A stop-limit column can be on because of another order, so an order without its
                // own second level writes an empty cell.
                if (orderParameters.PriceLevel2 > 0)
                {
                    CreateOrderElement(doc, orderElement, "PriceLevel2", FormatOrderPrice(orderParameters.PriceLevel2), false, false);
                }
                else
                {
                    CreateOrderElement(doc, orderElement, "PriceLevel2", "", false, false);
                }
            }

            if (_useTrailingStop)
            {
                CreateTrailingElements(doc, orderTradeData, orderElement);
            }

            // Cost is reported only in row 1; rows 2 and 3 show empty cost cells. A negative cost
            // is also left empty.
            if (_useCost)
            {
                // A cost of exactly 0 passes the >= check, so it is formatted and shown.
                if (rowPosition == 1 && orderTradeInfo != null && orderTradeInfo.Cost >= 0d)
                {
                    CreateOrderElement(doc, orderElement, "CostIfFilled", FormatCost(orderTradeInfo.Cost), false, false);
                }
                else
                {
                    CreateOrderElement(doc, orderElement, "CostIfFilled", "", false, false);
                }
            }
            else
            {
                CreateOrderElement(doc, orderElement, "CostIfFilled", "", false, false);
            }

            if (_useAaopDetail)
            {
                CreateOrderElement(doc, orderElement, "YearlyExpensePercent", FormatAaopDetail(Instrument.AaopInfo.YearlyExpensePercent), false, false);
                CreateOrderElement(doc, orderElement, "TrailingCommission", FormatAaopDetail(Instrument.AaopInfo.TrailingCommission), false, false);
            }

            // Algorithmic rows are always read from the Order1 property, whichever row is being
            // written; when Order1 is null nothing is added.
            InsertAlgorithmicOrderInXML(doc, orderElement, order: Order1);
        }

        /// <summary>
        /// Writes an amended order's cells. Each field compares the original value with the new
        /// parameter; a difference shows the new value with updated set, and equal values show the
        /// original.
        /// </summary>
        private void CreateExisitngOrderElements(XmlDocument doc, OrderTradeData orderTradeData, int rowPosition, XmlElement orderElement)
        {
            // The relation comes from the new parameters, so OrderParameters must be set for an
            // amend.
            CreateOrderElement(doc, orderElement, "Relation", StringHelper.GetString(orderTradeData.OrderParameters.OrderRelation), false, false);
            // For example, an original amount of 1000 amended to 1500 shows 1500 marked updated,
            // while 1000 against 1000 shows 1000 unmarked.
            if (orderTradeData.OriginalOrder.Amount != orderTradeData.OrderParameters.Amount)
            {
                CreateOrderElement(doc, orderElement, "Amount", Formatting.FormatAmount(orderTradeData.OrderParameters.Amount, 0, 16), true, true);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "Amount", Formatting.FormatAmount(orderTradeData.OriginalOrder.Amount, 0, 16), false, true);
            }

            CreateOrderElement(doc, orderElement, "AmountFilled", Formatting.FormatAmount(orderTradeData.OriginalOrder.AmountFilled, 0, 16), false, false);

            // The price comparison uses exact double equality, so any difference in stored value
            // counts as an update.
            if (_showPrice)
            {
                if (_useOrderPrice)
                {
                    if (orderTradeData.OriginalOrder.Price != orderTradeData.OrderParameters.OrderPrice)
                    {
                        CreateOrderElement(doc, orderElement, "OrderPrice", FormatOrderPrice(orderTradeData.OrderParameters.OrderPrice), true, true);
                    }
                    else
                    {
                        CreateOrderElement(doc, orderElement, "OrderPrice", FormatOrderPrice(orderTradeData.OriginalOrder.Price), false, true);
                    }
                }

                if (_useSharePrice)
                {
                    if (orderTradeData.OriginalOrder.Price != orderTradeData.OrderParameters.OrderPrice)
                    {
                        CreateOrderElement(doc, orderElement, "SharePrice", FormatOrderPrice(orderTradeData.OrderParameters.OrderPrice), true, true);
                    }
                    else
                    {
                        CreateOrderElement(doc, orderElement, "SharePrice", FormatOrderPrice(orderTradeData.OriginalOrder.Price), false, true);
                    }
                }
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OrderPrice", "", false, false);
                CreateOrderElement(doc, orderElement, "SharePrice", "", false, false);
            }

            // The estimated CFD price is never marked updated, since there is no original value to
            // compare it with.
            if (_useEstimatedCFDPrice && orderTradeData.TradeInfo != null && orderTradeData.TradeInfo.EstimatedCfdPrice > 0.0)
            {
                CreateOrderElement(doc, orderElement, "EstimatedCFDPrice", FormatEstimatedCfdPrice(orderTradeData.TradeInfo.EstimatedCfdPrice, orderTradeData.TradeInfo.IsDma), false, false);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "EstimatedCFDPrice", "", false, false);
            }

            // Only an original order with a stop-limit price gets a PriceLevel2 cell; otherwise an
            // empty StopLimitPrice element is written.
            if (_useStopLimit)
            {
                if (orderTradeData.OriginalOrder.StopLimitPrice > 0)
                {
                    // Here the new second level is compared with the original stop-limit price.
                    if (orderTradeData.OriginalOrder.StopLimitPrice != orderTradeData.OrderParameters.PriceLevel2)
                    {
                        CreateOrderElement(doc, orderElement, "PriceLevel2", FormatOrderPrice(orderTradeData.OrderParameters.PriceLevel2), true, false);
                    }
                    else
                    {
                        CreateOrderElement(doc, orderElement, "PriceLevel2", FormatOrderPrice(orderTradeData.OriginalOrder.StopLimitPrice), false, false);
                    }
                }
                else
                {
                    // This covers an amend whose original order had no stop-limit while the column
                    // is on because of another order.
                    CreateOrderElement(doc, orderElement, "StopLimitPrice", "", false, false);
                }
            }

            CreateOrderElement(doc, orderElement, "BuySell", StringHelper.GetString(orderTradeData.OriginalOrder.BuySell), false, true);

            if (_useOpenClose)
            {
                CreateOrderElement(doc, orderElement, "OpenClose", FormatOpenClose(orderTradeData.OrderParameters.OpenClose), false, true);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OpenClose", "", false, true);
            }

            // Durations are compared with the != operator on the duration objects, and the new
            // duration and expiry are shown when they differ.
            if (orderTradeData.OriginalOrder.OrderDuration != orderTradeData.OrderParameters.OrderDuration)
            {
                CreateOrderElement(doc, orderElement, "OrderDuration", StringHelper.GetString(orderTradeData.OrderParameters.OrderDuration.Duration, orderTradeData.OrderParameters.OrderDuration.ExpiryDate), true, false);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OrderDuration", StringHelper.GetString(orderTradeData.OriginalOrder.OrderDuration.Duration, orderTradeData.OriginalOrder.OrderDuration.ExpiryDate), false, false);
            }

            if (orderTradeData.OriginalOrder.OrderType != orderTradeData.OrderParameters.OrderType)
            {
                CreateOrderElement(doc, orderElement, "OrderType", StringHelper.GetString(orderTradeData.OrderParameters.OrderType, Instrument), true, false);
            }
            else
            {
                CreateOrderElement(doc, orderElement, "OrderType", StringHelper.GetString(orderTradeData.OriginalOrder.OrderType, Instrument), false, false);
            }

            if (_useTrailingStop)
            {
                CreateTrailingElements(doc, orderTradeData, orderElement);
            }

            // The order id comes from the original order, while the link id comes from the same
            // original order's LinkId field.
            if (_useOrderId)
            {
                CreateOrderElement(doc, orderElement, "OrderId", FormatOrderId(orderTradeData.OriginalOrder.OrderId), false, false);
            }
            else if (_useLinkId)
            {
                CreateOrderElement(doc, orderElement, "OrderId", FormatOrderId(orderTradeData.OriginalOrder.LinkId), false, false);
            }

            // The cost rules match new orders: only row 1 shows a non-negative cost.
            if (_useCost)
            {
                if (rowPosition == 1 && orderTradeData.TradeInfo != null && orderTradeData.TradeInfo.Cost >= 0d)
                {
                    CreateOrderElement(doc, orderElement, "CostIfFilled", FormatCost(orderTradeData.TradeInfo.Cost), false, false);
                }
                else
                {
                    CreateOrderElement(doc, orderElement, "CostIfFilled", "", false, false);
                }
            }
            else
            {
                CreateOrderElement(doc, orderElement, "CostIfFilled", "", false, false);
            }

            if (_useAaopDetail)
            {
                CreateOrderElement(doc, orderElement, "YearlyExpensePercent", FormatAaopDetail(Instrument.AaopInfo.YearlyExpensePercent), false, false);
                CreateOrderElement(doc, orderElement, "TrailingCommission", FormatAaopDetail(Instrument.AaopInfo.TrailingCommission), false, false);
            }
        }

        /// <summary>
        /// Writes the threshold and distance cells. Each is marked updated only for an amend whose
        /// value changed, and each is left blank for orders that are not trailing stops.
        /// </summary>
        private void CreateTrailingElements(XmlDocument doc, OrderTradeData orderTradeData, XmlElement orderElement)
        {
            // For a new order OriginalOrder is null, so the cell is never marked updated.
            var update = orderTradeData.OriginalOrder != null && orderTradeData.OriginalOrder.TrailingStopPriceChangeThreshold != orderTradeData.OrderParameters.TrailingStopPriceChangeThreshold;
            string thresholdValueFormatted;
            // A non-trailing order sits in a table whose trailing columns are on because of
            // another order, so its cells stay blank.
            if (!TradeHelper.IsTrailingStopOrder(orderTradeData.OrderParameters.OrderType))
            {
                thresholdValueFormatted = "";
            }
            else if (orderTradeData.OrderParameters.TrailingStopPriceChangeThreshold > 0.0)
            {
                thresholdValueFormatted = FormatOrderPrice(orderTradeData.OrderParameters.TrailingStopPriceChangeThreshold);
            }
            else
            {
                // A zero or negative threshold on a trailing order is shown as the system default
                // text.
                thresholdValueFormatted = ClientStation.Strings.OrderApproveSystemDefaultValue;
            }
            CreateOrderElement(doc, orderElement, "TrailingStopPriceChangeThreshold", thresholdValueFormatted, update, false);

            // The original difference field is compared with the new distance parameter.
            update = orderTradeData.OriginalOrder != null && orderTradeData.OriginalOrder.TrailingStopPriceDifference != orderTradeData.OrderParameters.TrailingStopPriceDistance;
            if (!TradeHelper.IsTrailingStopOrder(orderTradeData.OrderParameters.OrderType))
            {
                thresholdValueFormatted = "";
            }
            else if (orderTradeData.OrderParameters.TrailingStopPriceDistance > 0.0)
            {
                thresholdValueFormatted = FormatOrderPrice(orderTradeData.OrderParameters.TrailingStopPriceDistance);
            }
            else
            {
                // A zero or negative distance is left blank, unlike the threshold, which falls
                // back to the default text.
                thresholdValueFormatted = "";
            }
            CreateOrderElement(doc, orderElement, "TrailingStopPriceDistance", thresholdValueFormatted, update, false);
        }

        /// <summary>
        /// Appends one cell per algorithmic parameter of the given order, converting each stored
        /// value into display text. It returns immediately for a null order.
        /// </summary>
        private void InsertAlgorithmicOrderInXML(XmlDocument doc, XmlElement orderElement, OrderTradeData order)
        {
            if (order == null)
            {
                return;
            }

            // The strategy description row is written only when there is text, although the label
            // row was enabled by the strategy id.
            if (!string.IsNullOrEmpty(order.OrderParameters.AlgorithmicOrderStrategyDescription))
            {
                CreateOrderElement(doc, orderElement, "AlgorithmicOrderDescription", order.OrderParameters.AlgorithmicOrderStrategyDescription, false, false);
            }

            // Parameters whose meta id is not handled in the switch add no cell, matching the
            // label flags set in SetXSLTParameters.
            if (order.OrderParameters.AlgorithmicOrderParameterList != null)
            {
                foreach (IAlgorithmicOrderParameter p in order.OrderParameters.AlgorithmicOrderParameterList)
                {
                    // Values are handled as text first and then parsed per parameter, so a number,
                    // a character and a list can all be read from the same object field.
                    var valueAsString = p.ValueAsObject.ToString();

                    // The meta parameter info supplies the DataType that FormatPercentage uses;
                    // when it is null, percentages are formatted without scaling.
                    AlgorithmicOrderMetaParameterInfo parameterInfo = GetMetaParameterInfo((AlgorithmicOrderMetaParameter)p.MetaParameterId);

                    switch ((AlgorithmicOrderMetaParameter)p.MetaParameterId)
                    {
                        case AlgorithmicOrderMetaParameter.Urgency:
                            string urgency = GetAlgoParameterValueName(valueAsString, p.MetaParameterId, order.OrderParameters.AlgorithmicOrderStrategyId);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderUrgency", urgency, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.MinVolume:
                            double minVolumeValue;
                            // A failed parse leaves the value at 0, which is then formatted as a 0
                            // percent value rather than being skipped.
                            double.TryParse(valueAsString, out minVolumeValue);
                            // The DataType decides scaling; for example, an INT value of 25
                            // becomes 0.25 before it is formatted.
                            string minVolume = FormatPercentage(minVolumeValue, parameterInfo?.DataType);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderMinVolume", minVolume, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.LimitPrice:
                            double priceValue;
                            double.TryParse(valueAsString, out priceValue);
                            var limitPrice = FormatOrderPrice(priceValue);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderLimitPrice", limitPrice, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.MinQuantity:
                            double quantity;
                            double.TryParse(valueAsString, out quantity);
                            var minQuantity = Formatting.FormatAmount(quantity, false);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderMinQuantity", minQuantity, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.VolumeLimit:
                            double value;
                            double.TryParse(valueAsString, out value);
                            string volumeLimitDisplay = FormatPercentage(value, parameterInfo?.DataType);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderVolumeLimit", volumeLimitDisplay, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.VolumeReference:
                            string reference = GetAlgoParameterValueName(valueAsString, p.MetaParameterId, order.OrderParameters.AlgorithmicOrderStrategyId);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderVolumeReference", reference, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.IWouldLevels:
                            double iwould;
                            double.TryParse(valueAsString, out iwould);
                            var iwouldLevel = FormatOrderPrice(iwould);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderIWouldLevel", iwouldLevel, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.DarkPosting:
                            var darkPosting = ClientStation.Strings.XmlAlgorithmicOrderNone;
                            char charValue;
                            char.TryParse(valueAsString, out charValue);
                            // 'W' maps to the I-would text and 'P' to the passive text. Any other
                            // character, or a string longer than one character that char.TryParse
                            // rejects, shows the none text.
                            if (charValue == 'W')
                            {
                                darkPosting = ClientStation.Strings.XmlAlgorithmicOrderIWould;
                            }
                            else if (charValue == 'P')
                            {
                                darkPosting = ClientStation.Strings.XmlAlgorithmicOrderPassive;
                            }
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderDarkPosting", darkPosting, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.StartTime:
                            double startTimeValue;
                            double.TryParse(valueAsString, out startTimeValue);
                            // Start and end times are stored as OLE Automation dates in UTC and
                            // shown in the instrument's market time.
                            var startTime = FormatAlgorithmicStartEndTradeTime(startTimeValue, Instrument);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderStartTime", startTime, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.EndTime:
                            double endTimeValue;
                            double.TryParse(valueAsString, out endTimeValue);
                            var endTime = FormatAlgorithmicStartEndTradeTime(endTimeValue, Instrument);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderEndTime", endTime, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.Excluded:
                            string auctionList = "";
                            // Split with no arguments splits on whitespace; for example, "A B"
                            // becomes two tokens whose descriptions are joined as "desc A, desc
                            // B".
                            var tokenizedExcluded = valueAsString.Split();
                            foreach (var token in tokenizedExcluded)
                            {
                                var value2 = GetAlgoParameterValueName(token, p.MetaParameterId, order.OrderParameters.AlgorithmicOrderStrategyId);
                                // The separator is added only once a previous name has been
                                // appended, so the list has no leading comma.
                                if (auctionList != "")
                                {
                                    auctionList += ", ";
                                }
                                auctionList += value2;
                            }
                            // An empty value, or tokens that all resolve to empty text, shows the
                            // none text.
                            if (auctionList == "")
                            {
                                auctionList = ClientStation.Strings.XmlAlgorithmicOrderNone;
                            }
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderExcludedAuctions", auctionList, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.TargetSchedule:
                            int integerValue;
                            int.TryParse(valueAsString, out integerValue);
                            string target;
                            // Only the value 100 means yes; 0, other numbers and unparsable text
                            // all show no.
                            if (integerValue == 100)
                            {
                                target = ClientStation.Strings.XmlAlgorithmicOrderYes;
                            }
                            else
                            {
                                target = ClientStation.Strings.XmlAlgorithmicOrderNo;
                            }
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderTargetSchedule", target, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.DisplayQuantityShares:
                            double quantityValue;
                            double.TryParse(valueAsString, out quantityValue);
                            var disply = Formatting.FormatAmount(quantityValue, false, null);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderDisplayQuantityShares", disply, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.DisplayQuantityDepth:
                            double displayValue;
                            double.TryParse(valueAsString, out displayValue);
                            var depth = FormatPercentage(displayValue, parameterInfo?.DataType);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderDisplayQuantityDepth", depth, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.DarkBlockCross:
                            char crossValue;
                            char.TryParse(valueAsString, out crossValue);
                            var allow = ClientStation.Strings.XmlAlgorithmicOrderNone;
                            // 'A' maps to no and 'B' to yes; any other value shows the none text.
                            if (crossValue == 'A')
                            {
                                allow = ClientStation.Strings.XmlAlgorithmicOrderNo;
                            }
                            else if (crossValue == 'B')
                            {
                                allow = ClientStation.Strings.XmlAlgorithmicOrderYes;
                            }
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderDarkBlockCross", allow, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.DarkBlockLimitPrice:
                            double limitPriceValue;
                            double.TryParse(valueAsString, out limitPriceValue);
                            var lpvalue = FormatOrderPrice(limitPriceValue);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderDarkBlockLimitPrice", lpvalue, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.NighthawkAllocationRate:
                            double nighthawkValue;
                            double.TryParse(valueAsString, out nighthawkValue);
                            var ratevalue = FormatPercentage(nighthawkValue, parameterInfo?.DataType);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderNighthawkAllocationRate", ratevalue, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.IncludeAuctions:
                            // Urgency, volume reference, included auctions and execution style all
                            // show the description of the strategy's valid value, or the raw value
                            // when no description is found.
                            string includeAuctionValue = GetAlgoParameterValueName(valueAsString, p.MetaParameterId, order.OrderParameters.AlgorithmicOrderStrategyId);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderIncludeAuctions", includeAuctionValue, false, false);
                            break;

                        case AlgorithmicOrderMetaParameter.ExecutionStyle:
                            string style = GetAlgoParameterValueName(valueAsString, p.MetaParameterId, order.OrderParameters.AlgorithmicOrderStrategyId);
                            CreateOrderElement(doc, orderElement, "AlgorithmicOrderExecutionStyle", style, false, false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a valid value matching the token, strategy and meta parameter, then returns the
        /// description of the value key it refers to. When the cache is missing or nothing matches,
        /// the token itself is returned.
        /// </summary>
        private string GetAlgoParameterValueName(string token, int metaParameterId, int strategyId)
        {
            if (Cache != null)
            {
                foreach (AlgorithmicOrderValidMetaParameterValueInfo valid in Cache.OrderValidMetaParameterValues)
                {
                    // The token comparison is exact and case-sensitive string equality.
                    if (token == valid.Value && valid.AlgorithmicOrderStrategyId == strategyId &&
                        valid.MetaParametersId == metaParameterId)
                    {
                        // A matching valid value whose key has no description entry does not stop
                        // the search; the outer loop goes on to the next valid value.
                        foreach (AlgorithmicOrderMetaParameterValueKeyInfo key in Cache.OrderMetaParameterValueKeys)
                        {
                            if (key.KeyId == valid.ValueKeyId && key.MetaParameterId == metaParameterId)
                            {
                                return key.Description;
                            }
                        }
                    }
                }
            }
            // Falling back to the raw token means an unknown value is still shown rather than
            // blanked.
            return token;
        }

        /// <summary>
        /// Writes the exercise as an Order1 element holding an optional position id and the amount,
        /// both marked important.
        /// </summary>
        private void InsertExerciseInXML(XmlDocument doc, OrderTradeData orderTradeData)
        {
            XmlElement orderElement = doc.CreateElement("Order1");
            // The position id comes from ClosePositionId, which SetXSLTParameters already checked
            // is positive.
            if (_isPositionExercise)
            {
                CreateOrderElement(doc, orderElement, "ExercisePositionId", FormatPositionId(orderTradeData.OrderParameters.ClosePositionId), false, true);
            }

            CreateOrderElement(doc, orderElement, "Amount", Formatting.FormatAmount(orderTradeData.OrderParameters.Amount, 0, 16), false, true);
            if (doc.DocumentElement != null)
            {
                doc.DocumentElement.AppendChild(orderElement);
            }
        }

        /// <summary>
        /// Creates an order element.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="orderElement"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="update"></param>
        /// <param name="important"></param>
        private void CreateOrderElement(XmlDocument doc, XmlElement orderElement, string field, string value, bool update, bool important)
        {
            // Creates a child named after the field, with "updated" and "important" attributes set
            // to "True" or "False", which the stylesheet can read.
            XmlElement element = doc.CreateElement(field);
            if (update)
            {
                element.SetAttribute("updated", "True");
            }
            else
            {
                element.SetAttribute("updated", "False");
            }

            if (important)
            {
                element.SetAttribute("important", "True");
            }
            else
            {
                element.SetAttribute("important", "False");
            }

            // InnerText escapes the value, so prices or descriptions containing XML characters are
            // written safely as text.
            element.InnerText = value;
            orderElement.AppendChild(element);
        }

        /// <summary>
        /// Same as CreateOrderElement but also sets a label attribute, because position rows carry
        /// their own labels instead of using the OrderLabel list.
        /// </summary>
        private void CreatePositionElement(XmlDocument doc, XmlElement orderElement, string field, string label, string value, bool update, bool important)
        {
            XmlElement element = doc.CreateElement(field);
            if (update)
            {
                element.SetAttribute("updated", "True");
            }
            else
            {
                element.SetAttribute("updated", "False");
            }

            if (important)
            {
                element.SetAttribute("important", "True");
            }
            else
            {
                element.SetAttribute("important", "False");
            }

            // The label attribute is set after the flags so that each position row carries its own
            // localized caption.
            element.SetAttribute("label", label);
            element.InnerText = value;
            orderElement.AppendChild(element);
        }

        /// <summary>
        /// Creates a child with text and an optional label. When toggleHighLight is true, it also
        /// gives the element the next alternating highlight class.
        /// </summary>
        private void CreateSubElement(XmlDocument doc, XmlElement parentElement, string field, string value, bool toggleHighLight = false, string label = null)
        {
            XmlElement element = doc.CreateElement(field);
            element.InnerText = value;
            // A null label writes no attribute; an empty label still writes an empty attribute.
            if (label != null)
            {
                element.SetAttribute("label", label);
            }

            parentElement.AppendChild(element);
            // Highlighting is applied after the append; each highlighted call flips the shared
            // toggle.
            if (toggleHighLight)
            {
                SetHighLight(element);
            }
        }

        /// <summary>
        /// Alternates between the rowHighlight and rowNoLight classes. For example, three
        /// consecutive label rows get highlight, none, highlight.
        /// </summary>
        private void SetHighLight(XmlElement element)
        {
            if (_highLightToggle)
                element.SetAttribute("class", "rowHighlight");
            else
                element.SetAttribute("class", "rowNoLight");
            // The flip affects the next highlighted element anywhere in the document, so skipping
            // an optional row shifts the pattern for the rows that follow.
            _highLightToggle = !_highLightToggle;
        }

        private string GetAmountLabel()
        {
            // Uses the instrument's unit text as a title, so the amount label reads, for example,
            // as shares for stocks.
            return UIHelper.GetUnitText(Instrument, string.Empty, LabelFormat.Title, false);
        }

        /// <summary>
        /// Returns the header for the order(s).
        /// </summary>
        /// <returns></returns>
        private string GetTopTitle()
        {
            // An exercise always uses the exercise title, whatever orders are present.
            if (_isExercise)
            {
                return ClientStation.Strings.XmlLabelExercisePosition;
            }

            // Counts amends (orders with an original order) separately from new orders, so that a
            // change title can take precedence over an add title.
            int countRecords = 0;
            int countAmends = 0;

            // An order with both an original order and parameters counts once, as an amend.
            if (Order1 != null && Order1.OriginalOrder != null)
            {
                countAmends += 1;
            }
            else if (Order1 != null && Order1.OrderParameters != null)
            {
                countRecords += 1;
            }

            if (Order2 != null && Order2.OriginalOrder != null)
            {
                countAmends += 1;
            }
            else if (Order2 != null && Order2.OrderParameters != null)
            {
                countRecords += 1;
            }

            if (Order3 != null && Order3.OriginalOrder != null)
            {
                countAmends += 1;
            }
            else if (Order3 != null && Order3.OrderParameters != null)
            {
                countRecords += 1;
            }

            if (MultiLegOrder != null && MultiLegOrder.Order != null && MultiLegOrder.Order.OriginalOrder != null)
            {
                countAmends += 1;
            }
            else if (MultiLegOrder != null && MultiLegOrder.Order != null && MultiLegOrder.Order.OrderParameters != null)
            {
                countRecords += 1;
            }

            // Any amend wins; for example, one amend plus two new orders gives the singular change
            // title, because only amends are counted here.
            if (countAmends > 0)
            {
                if (countAmends == 1)
                {
                    return ClientStation.Strings.XmlLabelChangeOrder;
                }

                return ClientStation.Strings.XmlLabelChangeOrders;
            }

            if (countRecords > 0)
            {
                if (countRecords == 1)
                {
                    return ClientStation.Strings.XmlLabelAddOrder;
                }

                return ClientStation.Strings.XmlLabelAddOrders;
            }

            // With no orders at all, the title text is empty.
            return "";
        }

        /// <summary>
        /// Returns the long short label.
        /// </summary>
        /// <param name="buySell"></param>
        /// <returns></returns>
        private string GetLongShort(BuySellType buySell)
        {
            // Only Buy maps to long; every other value, including None, maps to short.
            if (buySell == BuySellType.Buy)
            {
                return ClientStation.Strings.XmlLabelLong;
            }

            return ClientStation.Strings.XmlLabelShort;
        }

        /// <summary>
        /// Returns the first parameter info for the strategy and meta parameter whose IsActive is
        /// not false, or null when the cache is missing or nothing matches.
        /// </summary>
        private AlgorithmicOrderParameterInfo GetParameterInfo(int strategyId, AlgorithmicOrderMetaParameter parameterId)
        {
            if (Cache != null)
            {
                foreach (AlgorithmicOrderParameterInfo info in Cache.OrderParameters)
                {
                    // IsActive != false treats an unset value as active, and a null
                    // MetaParameterId never matches.
                    if (info.AlgorithmicOrderStrategyId == strategyId && info.IsActive != false && info.MetaParameterId != null && info.MetaParameterId == (int)parameterId)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first meta parameter info with the given id, or null; callers use
        /// null-conditional access on the result.
        /// </summary>
        private AlgorithmicOrderMetaParameterInfo GetMetaParameterInfo(AlgorithmicOrderMetaParameter parameterId)
        {
            if (Cache != null)
            {
                foreach (AlgorithmicOrderMetaParameterInfo info in Cache.OrderMetaParameters)
                {
                    if (info.MetaParameterId == (int)parameterId)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a leg's instrument by Uic and type and falls back to a lookup by symbol. The
        /// result can still be null or NoInstrument when both lookups fail.
        /// </summary>
        private static InstrumentData GetLegInstrument(IStrategyLeg leg)
        {
            InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(leg.Uic, leg.InstrumentType);
            // The NoInstrument placeholder is treated like null, so the symbol lookup is tried for
            // both.
            if (instrument == null || instrument == InstrumentData.NoInstrument)
            {
                // Without a symbol there is no fallback, and the first result is returned as it
                // is.
                if (!string.IsNullOrEmpty(leg.Symbol))
                {
                    return ClientStation.Shell.Instruments.GetInstrument(leg.Symbol, leg.InstrumentType);
                }
            }
            return instrument;
        }

        /// <summary>
        /// Ids are formatted with invariant culture, so no group separators are added; 123456 stays
        /// "123456".
        /// </summary>
        private string FormatPositionId(int positionId)
        {
            return positionId.ToString(CultureInfo.InvariantCulture);
        }

        private string FormatOrderId(int orderId)
        {
            return orderId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// bool.ToString returns "True" or "False", the values passed to the stylesheet and written
        /// into attributes.
        /// </summary>
        private string FormatBool(bool value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Cost is shown in the instrument's currency, so Instrument must be set whenever a cost
        /// cell is written.
        /// </summary>
        private string FormatCost(double cost)
        {
            return Formatting.FormatCurrency(cost, Instrument.Currency);
        }

        /// <summary>
        /// Only Open and Close have text; None or any other value gives an empty cell.
        /// </summary>
        private string FormatOpenClose(OpenCloseType openCloseType)
        {
            switch (openCloseType)
            {
                case OpenCloseType.Open:
                    return ClientStation.Strings.ToOpen;
                case OpenCloseType.Close:
                    return ClientStation.Strings.ToClose;
                default:
                    return "";
            }
        }

        private string FormatEstimatedCfdPrice(double price, bool isDmaPrice)
        {
            // Returns an empty string without an instrument, because the market price format
            // depends on the instrument.
            if (Instrument == null)
            {
                return "";
            }

            return Formatting.FormatMarketPrice(price, Instrument, isDmaPrice);
        }

        /// <summary>
        /// The order price format depends on the instrument, so a null instrument yields an empty
        /// cell instead of a number.
        /// </summary>
        private string FormatOrderPrice(double price)
        {
            if (Instrument == null)
            {
                return "";
            }

            return Formatting.FormatOrderPrice(price, Instrument);
        }

        /// <summary>
        /// Normalizes a value by its data type and then formats it as a percent with 0 decimals.
        /// </summary>
        private string FormatPercentage(double value, string dataType)
        {
            switch (dataType)
            {
                // INT values are stored as whole percents and divided by 100; for example, 25
                // becomes 0.25. PERCENTAGE, null and any other type pass through unchanged.
                case "INT":
                    value /= 100;
                    break;
                case "PERCENTAGE":
                    break;
            }

            return Formatting.FormatPercent(value, 0, true);
        }

        /// <summary>
        /// Converts an OLE Automation date, treated as UTC, into the instrument's exchange time,
        /// and appends the market-local-time text and the time zone description.
        /// </summary>
        private string FormatAlgorithmicStartEndTradeTime(double oaDate, InstrumentData instrument)
        {
            var marketDateTime = TimeZoneHelper.GetMarketTimeFromUtcTime(instrument, DateTime.FromOADate(oaDate));
            // The result follows the pattern "date time, local time label (zone)", with seconds
            // omitted.
            return string.Format("{0}, {1} ({2})", Formatting.FormatDateTimeWithoutSeconds(marketDateTime), ClientStation.Strings.MarketLocalTime, TimeZoneHelper.GetTimezoneDescription(TimeZoneHelper.GetExchangeTimeZoneInfo(instrument)));
        }

        private string FormatAaopDetail(double value)
        {
            // Non-zero values use the formatter's default precision, while zero is shown with 0
            // decimals.
            if (value != 0.0)
                return Formatting.FormatPercent(value, true);
            else
                return Formatting.FormatPercent(value, 0, true);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OrderApprovalForm));
            buttonApprove = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // panelBrowser
            // 
            resources.ApplyResources(panelBrowser, "panelBrowser");
            // 
            // buttonApprove
            // 
            resources.ApplyResources(buttonApprove, "buttonApprove");
            buttonApprove.Name = "buttonApprove";
            buttonApprove.UseVisualStyleBackColor = true;
            buttonApprove.Click += buttonApprove_Click;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // OrderApprovalForm
            // 
            AcceptButton = buttonApprove;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(buttonCancel);
            Controls.Add(buttonApprove);
            Name = "OrderApprovalForm";
            Controls.SetChildIndex(buttonApprove, 0);
            Controls.SetChildIndex(buttonCancel, 0);
            Controls.SetChildIndex(panelBrowser, 0);
            ResumeLayout(false);
        }
        #endregion
    }
}
