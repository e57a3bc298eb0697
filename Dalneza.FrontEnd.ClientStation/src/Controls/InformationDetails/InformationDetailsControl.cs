using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.InformationDetails
{
    /// <content>
    ///     Contains a collection of RowDetailsControls.  Provides grouped functions to set labels and values simultaneously.
    ///     Primarily written to cater for the CFD and DMA details panels on the deal ticket, so some functions may seem highly
    ///     customised for that situation.
    /// </content>
    public class InformationDetailsControl : UserControl
    {
        #region XML InfoItems

        /// <summary>
        /// These are row keys for AddItem and the other key-based methods. A key is matched exactly
        /// against the dictionary, so a misspelt key silently updates nothing.
        /// </summary>
        public const string InformationItemBidAsk = "BidAsk";
        public const string InformationItemLastTraded = "LastTraded";
        public const string InformationItemDayHighBid = "DayHighBid";
        public const string InformationItemDayLowAsk = "DayLowAsk";
        public const string InformationItemPercentChange = "PercentChange";
        public const string InformationItemValueDate = "ValueDate";
        public const string InformationItemEstimatedCfdPrice = "EstCfdPrice";
        public const string InformationItemEtoBoxPrice = "EtoBoxPrice";
        public const string InformationItemLastTradingDate = "LastTradingDate";
        public const string InformationItemExpiryAndLastTradingDate = "ExpiryAndLastTradingDate";
        public const string InformationItemExpiryDate = "ExpiryDate";
        public const string InformationItemNetPosition = "NetPosition";
        public const string InformationItemNetOrders = "NetOrders";
        public const string InformationItemNoticeDate = "NoticeDate";
        public const string InformationItemLotSize = "LotSize";
        public const string InformationItemOpenInterest = "OpenInterest";
        public const string InformationItemExerciseStyle = "ExerciseStyle";
        public const string InformationItemSettlementStyle = "SettlementStyle";
        public const string InformationItemUnderlyingInstrument = "UnderlyingInstrument";
        public const string InformationItemContractSize = "ContractSize";
        public const string InformationItemCostIfFilled = "CostIfFilled";
        public const string InformationItemEstimatedNominalValue = "EstimatedNominalValue";
        public const string InformationItemEstimatedTotal = "EstimatedTotal";
        public const string InformationItemGreeksVolatilityBid = "GreeksVolatilityBid";
        public const string InformationItemGreeksVolatilityAsk = "GreeksVolatilityAsk";
        public const string InformationItemGreeksVolatilityMid = "GreeksVolatilityMid";
        public const string InformationItemGreeksDeltaMid = "GreeksDeltaMid";
        public const string InformationItemGreeksGammaMid = "GreeksGammaMid";
        public const string InformationItemGreeksVegaMid = "GreeksVegaMid";
        public const string InformationItemGreeksRhoMid = "GreeksRhoMid";
        public const string InformationItemGreeksThetaMid = "GreeksThetaMid";

        #endregion

        #region Private Fields

        private ToolTip _tooltip;
        /// <summary>
        /// This maps each row key to its row control. Lookups use ordinal, case-sensitive
        /// comparison. A null key throws in ContainsKey and TryGetValue.
        /// </summary>
        private readonly Dictionary<string, RowDetailsControl> _allItems = new Dictionary<string, RowDetailsControl>();

        #endregion

        /// <summary>
        ///     The default text if no label has been specified.  ie blank entry
        /// </summary>
        internal const string DefaultText = "-";

        #region Constructor and Dispose

        public InformationDetailsControl()
        {
            InitializeComponent();
            // The panel auto-sizes to its docked rows, so a change in its size is passed on as
            // this control's own SizeChanged. That lets the host resize itself to fit.
            panelRowDetails.SizeChanged += PanelSizeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This runs before the panel handler is unhooked, so removing rows during disposal
                // can still raise SizeChanged unless BeginChanges is active.
                RemoveAllItems();
                panelRowDetails.SizeChanged -= PanelSizeChanged;
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion


        public event EventHandler<RowDoubleClickedEventArgs> RowDoubleClicked;

        public event EventHandler<RowDoubleClickedEventArgs> RowLinkClicked;

        #region Private Fields

        /// <summary>
        /// While this is true, size changes of the inner panel are not forwarded. EndChanges raises
        /// a single SizeChanged instead.
        /// </summary>
        private bool _isChanging;

        #endregion


        #region Events

        private void PanelSizeChanged(object sender, EventArgs e)
        {
            if (!_isChanging)
            {
                // This raises SizeChanged on this control even when its own size is unchanged, so
                // listeners should re-read GetHeight rather than rely on old and new sizes.
                OnSizeChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     To be used when changing multiple elements/labels/data on the panel.
        /// </summary>
        public void BeginChanges()
        {
            // If BeginChanges is called twice, one EndChanges clears the flag, because this is a
            // plain flag and not a counter.
            _isChanging = true;
        }

        /// <summary>
        ///     Ends a change started with <see cref="BeginChanges" />.  Immediately calls <see cref="OnSizeChanged" />.
        /// </summary>
        public void EndChanges()
        {
            _isChanging = false;
            // SizeChanged is raised unconditionally, even if nothing changed while the flag was
            // set.
            OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        ///     Add an item to display.
        /// </summary>
        /// <param name="key">A key.  This must be unique.</param>
        /// <param name="label">A label.  This is what will be displayed to the left.</param>
        public void AddItem(string key, string label = DefaultText, bool makeLabelALinkLabel = false)
        {
            // A duplicate key is ignored without error. The existing row keeps its label and link
            // mode, and the new arguments are dropped.
            if (_allItems.ContainsKey(key))
            {
                return;
            }

            var ctrl = new RowDetailsControl
            {
                Name = key,
                Dock = DockStyle.Bottom
            };
            _allItems.Add(key, ctrl);
            panelRowDetails.Controls.Add(ctrl);

            // The label is set after the row is added to the panel, so the layout pass measures
            // against the docked width rather than the designer default.
            ctrl.SetLabel(label);
            // An empty value would also show "-", because RowDetailsControl substitutes "-" for
            // empty text.
            ctrl.SetValue(DefaultText);

            if (makeLabelALinkLabel)
            {
                ctrl.MakeLabelALinkLabel();
                // The row raises Click only from its link label, so this handler fires for link
                // clicks alone.
                ctrl.Click += ItemLinkClicked;
            }

            // Rows added before SetToolTipProvider get a null provider here and are updated later
            // when the provider is set.
            ctrl.SetToolTipProvider(_tooltip);
            ctrl.DoubleClick += ItemDoubleClicked;
        }

        public void AddItem(string key, string label, InstrumentData instrument, bool usePriceCurrency = false, bool makeLabelALinkLabel = false)
        {
            string curCode;
            if(usePriceCurrency)
            {
                // The label is a composite format string whose {0} receives the currency suffix.
                // For example, "Cost{0}" with currency GBP gives "Cost (GBP)", and with no
                // currency it gives "Cost". A label containing literal braces must escape them.
                curCode = instrument != null && !string.IsNullOrEmpty(instrument.CurrencyDisplayString) ? $" ({instrument.CurrencyDisplayString})" : string.Empty;
            }
            else
            {
                curCode = instrument != null && !string.IsNullOrEmpty(instrument.Currency) ? $" ({instrument.Currency})" : string.Empty;
            }
            AddItem(key, string.Format(label, curCode), makeLabelALinkLabel);
        }

        /// <summary>
        ///     Update the label of a row identified by key.
        ///     If cannot find the key, nothing happens.
        /// </summary>
        /// <param name="key">The key of the row to update.</param>
        /// <param name="label">A label.  This is what will be displayed to the left.</param>
        public void SetLabel(string key, string label)
        {
            if (_allItems != null && _allItems.TryGetValue(key, out var ctrl))
            {
                ctrl.SetLabel(label);
            }
        }

        /// <summary>
        /// This uses the same currency suffix rule as the instrument overload of AddItem, applied
        /// to an existing row.
        /// </summary>
        public void SetLabel(string key, string label, InstrumentData instrument, bool usePriceCurrency = false)
        {
            string curCode;
            if (usePriceCurrency)
            {
                curCode = instrument != null && !string.IsNullOrEmpty(instrument.CurrencyDisplayString) ? $" ({instrument.CurrencyDisplayString})" : string.Empty;
            }
            else
            {
                curCode = instrument != null && !string.IsNullOrEmpty(instrument.Currency) ? $" ({instrument.Currency})" : string.Empty;
            }
            SetLabel(key, string.Format(label, curCode));
        }

        /// <summary>
        ///     Update the value of a row identified by key.
        ///     If cannot find the key, nothing happens.
        /// </summary>
        /// <param name="key">The key of the row to update.</param>
        /// <param name="value">A value.</param>
        public void SetValue(string key, string value)
        {
            RowDetailsControl ctrl;
            if (_allItems != null && _allItems.TryGetValue(key, out ctrl))
            {
                ctrl.SetValue(value);
            }
        }

        /// <summary>
        /// After this the row shows "-" because of the empty-value substitution, and its tooltip is
        /// removed.
        /// </summary>
        public void ClearItem(string key)
        {
            SetValue(key, string.Empty);
            SetToolTip(key, null);
        }

        /// <summary>
        ///     Sets the visibility of a RowDetail.
        /// </summary>
        /// <remarks>
        ///     Some values are only shown on the screen when they are available - for example an instrument may not have Greeks
        ///     or Nominal Value, thus they should not appear in the details panel of the DMA deal ticket.
        ///     Using the visible param of the base control hides/shows the row without resizing the panel!
        ///     This method does not reset the dimensions of the parent, so this is intentional, and left to the external objects
        ///     to call <see cref="OnSizeChanged" />.
        /// </remarks>
        /// <param name="key">The key of the row to update.</param>
        /// <param name="visible">The required visibility of the item.</param>
        public void SetVisibility(string key, bool visible)
        {
            if (_allItems != null && _allItems.TryGetValue(key, out var ctrl))
            {
                // The panel's height is not recalculated here. Callers must raise a size change
                // themselves, for example by using BeginChanges and EndChanges around the
                // visibility changes.
                ctrl.Visible = visible;
                ctrl.RefreshLayout();
            }
        }

        /// <summary>
        ///     Sets the tooltip provider so that all child rowdetails can access the instance.
        /// </summary>
        /// <param name="value">An instance.</param>
        public void SetToolTipProvider(ToolTip value)
        {
            // The provider is stored so that rows added later receive it, and it is pushed to
            // every existing row now.
            _tooltip = value;
            if (_allItems != null)
            {
                foreach (var ctrl in _allItems)
                {
                    ctrl.Value.SetToolTipProvider(_tooltip);
                }
            }
        }

        public void SetToolTip(string key, string value)
        {
            if (_allItems != null && _allItems.TryGetValue(key, out var ctrl))
            {
                ctrl.SetToolTip(value);
            }
        }

        /// <summary>
        ///     Removes all row detail items from control and release memory.
        /// </summary>
        public void RemoveAllItems()
        {
            if (_allItems != null)
            {
                // The Click handler attached for link rows is not detached here; disposing the row
                // ends its use.
                foreach (var ctrl in _allItems.Values)
                {
                    panelRowDetails.Controls.Remove(ctrl);
                    ctrl.DoubleClick -= ItemDoubleClicked;
                    ctrl.Dispose();
                }
                // The keys are cleared so they can be added again after this call.
                _allItems.Clear();
            }
        }

        /// <summary>
        ///     Returns the height of the form, according to how many rows are in it.
        /// </summary>
        /// <returns></returns>
        public int GetHeight()
        {
            // This is the inner panel's auto-sized height, which covers visible rows only, plus
            // the panel border.
            return panelRowDetails.Height;
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Row double click event handler.
        /// </summary>
        private void ItemDoubleClicked(object sender, EventArgs e)
        {
            var control = sender as RowDetailsControl;
            if (control != null && _allItems != null)
            {
                // This is a linear search by reference, since the dictionary is keyed by name and
                // not by control. That is fine for the small row counts here.
                foreach (var ctrl in _allItems)
                {
                    if (ctrl.Value == control)
                    {
                        OnRowDoubleClicked(ctrl.Key);
                        return;
                    }
                }
            }
        }

        private void OnRowDoubleClicked(string clicked)
        {
            RowDoubleClicked.SafeInvoke(this, new RowDoubleClickedEventArgs(clicked));
        }

        /// <summary>
        ///     Link label click event handler.
        /// </summary>
        private void ItemLinkClicked(object sender, EventArgs e)
        {
            var control = sender as RowDetailsControl;
            if (control != null && _allItems != null)
            {
                foreach (var ctrl in _allItems)
                {
                    if (ctrl.Value == control)
                    {
                        OnRowLinkClicked(ctrl.Key);
                        return;
                    }
                }
            }
        }

        private void OnRowLinkClicked(string clicked)
        {
            // Link clicks reuse the double-click argument type. ClickedRow holds the row key.
            RowLinkClicked.SafeInvoke(this, new RowDoubleClickedEventArgs(clicked));
        }
        #endregion

        /// <summary>
        ///     Sets the value of a price in its correct state.  ie crossed or not, number format and if it's a DMA price.
        /// </summary>
        /// <param name="price"></param>
        /// <param name="isDmaPrice"></param>
        /// <param name="validity"></param>
        public void SetMarketPriceText(string key, double price, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Live)
        {
            SetValue(key, Formatting.FormatMarketPrice(price, instrument, isDmaPrice, validity));
        }

        public void SetBidAskMarketPriceText(string key, InstrumentData instrument, double bidPrice, PriceValidity bidValidity, double askPrice, PriceValidity askValidity, bool isDmaPrice = false)
        {
            // Bid and ask are formatted separately so each can show its own validity state, giving
            // text like "bid / ask".
            var text = $"{Formatting.FormatMarketPrice(bidPrice, instrument, isDmaPrice, bidValidity)} / {Formatting.FormatMarketPrice(askPrice, instrument, isDmaPrice, askValidity)}";
            SetValue(key, text);
        }

        public void SetExchangeLocalDateTimeTextAndTooltip(string key, DateTime dateTime, DateTimeFormatType dateTimeFormatType, string emptyDateText = "")
        {
            string text = emptyDateText;
            string tooltip = "";
            // An empty date shows emptyDateText, and the empty tooltip string is passed to
            // SetToolTip.
            if (!dateTime.IsEmpty())
            {
                text = Formatting.FormatDateTime(dateTime, dateTimeFormatType, DateTimeFormatFlags.LocalTime);
                tooltip = UIHelper.FormatDateTimeToolTip(dateTime, dateTimeFormatType, DateTimeToolTipType.Local);
            }

            SetValue(key, text);
            SetToolTip(key, tooltip);
        }

        public void SetUtcDateTimeTextAndTooltip(string key, DateTime dateTime, DateTimeFormatType dateTimeFormatType, string emptyDateText = "")
        {
            string text = emptyDateText;
            string tooltip = "";
            if (!dateTime.IsEmpty())
            {
                text = Formatting.FormatDateTime(dateTime, dateTimeFormatType, DateTimeFormatFlags.Utc);
                tooltip = UIHelper.FormatDateTimeToolTip(dateTime, dateTimeFormatType, DateTimeToolTipType.Utc);
            }

            SetValue(key, text);
            SetToolTip(key, tooltip);
        }

        public void SetNetPositionText(string key, Netting.NetPositionDetails netPosition, bool isDma)
        {
            // Any missing part of the details, whether the wrapper, the position or the
            // instrument, produces empty text, which the row displays as "-".
            var text = netPosition != null && netPosition.NetPosition != null && netPosition.Instrument != null ? UIHelper.GetNetPositionText(netPosition.NetPosition, netPosition.Instrument, false, false, isDma) : string.Empty;
            SetValue(key, text);
        }

        public void SetNetOrdersText(string key, Netting.NetOrdersDetails netOrders, bool impactsLongNet)
        {
            var text = netOrders != null && netOrders.NetOrders != null && netOrders.Instrument != null ? UIHelper.GetNetOrdersText(netOrders.NetOrders, netOrders.Instrument, impactsLongNet) : string.Empty;
            SetValue(key, text);
        }

        public void SetCurrency(string key, double value, int minDecimals = 2, int maxDecimals = 2)
        {
            string text;
            // NaN means no amount is available. It shows as "-" through the empty-value
            // substitution instead of as "NaN".
            if (!double.IsNaN(value))
            {
                text = Formatting.FormatAmount(value, minDecimals, maxDecimals);
            }
            else
            {
                text = string.Empty;
            }
            SetValue(key, text);
        }

        private System.ComponentModel.IContainer components = null;

        private Panel panelRowDetails;

        private void InitializeComponent()
        {
            this.panelRowDetails = new System.Windows.Forms.Panel();
            this.SuspendLayout();

            this.panelRowDetails.AutoSize = true;
            this.panelRowDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelRowDetails.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRowDetails.Location = new System.Drawing.Point(0, 0);
            this.panelRowDetails.Name = "panelRowDetails";
            this.panelRowDetails.Size = new System.Drawing.Size(254, 2);
            this.panelRowDetails.TabIndex = 0;

            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panelRowDetails);
            this.Name = "InformationDetailsControl";
            this.Size = new System.Drawing.Size(254, 43);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
