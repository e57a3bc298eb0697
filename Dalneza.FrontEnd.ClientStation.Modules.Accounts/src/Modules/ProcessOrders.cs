/*
 * A WinForms module base that lists orders by id, runs a batch operation on them when the user
 * presses Start, and shows the status of each order and the overall progress. A subclass supplies
 * the OrderProcessor through CreateOrderProcessor. ModuleInitialize imports the parameters,
 * creates the processor, subscribes to its events and passes it the order ids. The processor then
 * reports back through OrdersLoaded, which fills the list, shows warnings and can start the run
 * automatically; OrderStatusChanged, which updates a row and the progress bar; and
 * StartAllowedChanged, which enables Start. Trade confirmations in the shell are suspended while a
 * run is active and resumed on completion or close.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public abstract class ProcessOrders : ModulePlugIn
    {
        #region		Fields (4)

        /// <summary>
        /// The module owns this processor and disposes of it in Dispose.
        /// </summary>
        private OrderProcessor _orderProcessor;

        private readonly ProcessOrdersModuleProperties _moduleProperties;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Panel panelOrders;
        private System.Windows.Forms.Panel panelButtons;

        #endregion		Fields

        #region		Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessOrders"/> class.
        /// </summary>
        protected ProcessOrders()
        {
            InitializeComponent();
            // This relies on ModuleCreateProperties returning a ProcessOrdersModuleProperties;
            // otherwise the cast gives null and ModuleInitialize would throw when it imports
            // parameters.
            _moduleProperties = Properties as ProcessOrdersModuleProperties;
        }

        #endregion		Constructors

        #region		Properties (4)

        private OrderProcessor OrderProcessor
        {
            get { return _orderProcessor; }
            // Setting the processor subscribes the module to its three events; in this class it is
            // set only once, in ModuleInitialize.
            set
            {
                _orderProcessor = value;
                _orderProcessor.OrderStatusChanged += OrderProcessor_OrderStatusChanged;
                _orderProcessor.OrdersLoaded += OrderProcessor_OrdersLoaded;
                _orderProcessor.StartAllowedChanged += OrderProcessor_StartAllowedChanged;
            }
        }

        private bool StartButtonEnabled
        {
            get
            {
                return btnStart.Enabled;
            }
            set
            {
                btnStart.Enabled = value;
            }
        }

        #endregion		Properties

        #region		Event Handler Implementations (9)

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Resumes the confirmations that btnStart_Click suspended, in case the window is
            // closed before all orders have been processed.
            Shell.SuspendTradeConfirmations(false);
            ShellKillMe();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // Confirmations stay suspended for the whole batch and are resumed in
            // OrderStatusChanged once the processed count reaches the total.
            Shell.SuspendTradeConfirmations(true);
            ShellHideMessage(false);
            _orderProcessor.StartProcessOrders();
        }

        private void OrderProcessor_OrderStatusChanged(object sender, OrderStatusChangedEventArgs e)
        {
            StartButtonEnabled = e.AllowToStartProcessOfOrder;
                    
            // A positive OrderId refers to a specific order. Otherwise only the Start button and
            // the progress bar change. Rows are matched through the OrderInfo stored in each
            // item's Tag.
            if (e.OrderId > 0)
            {
                foreach (ListViewItem item in listView.Items)
                {
                    OrderInfo orderInfo = (OrderInfo)item.Tag;
                    if (orderInfo != null && orderInfo.OrderId == e.OrderId)
                    {
                        switch (e.OrderStatus)
                        {
                            case OrderProcessorStatus.Rejected:
                                // For rejections the status column shows the server's reject text,
                                // derived from RejectStatus, instead of a fixed string.
                                UpdateListViewItem(item, ServerConnection.GetRejectReasonText(e.RejectStatus));
                                break;
                            case OrderProcessorStatus.OK:
                                UpdateListViewItem(item, Strings.OK);
                                break;
                            case OrderProcessorStatus.Processing:
                                UpdateListViewItem(item, Strings.Processing);
                                break;
                            case OrderProcessorStatus.SkippedOK:
                                UpdateListViewItem(item, Strings.SkippedOK);
                                break;
                            case OrderProcessorStatus.Error:
                                UpdateListViewItem(item, Strings.Error);
                                break;
                            case OrderProcessorStatus.ErrorNotSupported:
                                UpdateListViewItem(item, Strings.ErrorNotSupported);
                                break;
                            case OrderProcessorStatus.ErrorWrongMarketOrder:
                                UpdateListViewItem(item, Strings.ErrorWrongMarketOrder);
                                break;
                            case OrderProcessorStatus.ErrorAlreadyAllocated:
                                UpdateListViewItem(item, Strings.ErrorAlreadyAllocated);
                                break;
                            case OrderProcessorStatus.ErrorDmaOrdersNotSupported:
                                UpdateListViewItem(item, Strings.ErrorDmaOrdersNotSupported);
                                break;
                        }
                    }
                }
            }

            // For example, 5 total orders with 3 processed sets the bar's maximum to 5 and its
            // value to 3.
            UpdateProgressBar(e.TotalOrders, e.AmountOfProcessedOrders);

            // When the processed count equals the total, for example 5 of 5, the batch is over and
            // trade confirmations are resumed.
            if (e.AmountOfProcessedOrders == e.TotalOrders)
                Shell.SuspendTradeConfirmations(false);
        }

        private void OrderProcessor_OrdersLoaded(object sender, OrdersLoadedEventArgs e)
        {
            bool foundTradeMakerOrder = false;

            // The list is rebuilt from scratch on every load, so stale rows never remain.
            listView.Items.Clear();
            foreach (OrderInfo order in e.Orders)
            {
                listView.Items.Add(CreateListViewItem(order));
                // A non-zero TradeMakerId marks an order that triggers the trade-maker warning
                // further down.
                if (order.TradeMakerId != 0)
                    foundTradeMakerOrder = true;
            }
            StartButtonEnabled = _orderProcessor.StartProcessIsAllowed;

            // Trigger warning only if a limit order is present too, otherwise we warn multiple times for the same relation
            if (Parameters.ExtendedParameters.Contains(new KeyValuePair<string,string>("RelatedOrderWarnings", "true")))
            {
                if (e.Orders.Any(o => TradeHelper.IsStopOrder(o.OrderType)))
                {
                    if (e.Orders.Any(o => o.OrderType == OrderType.Limit))
                    {
                        ShellShowMessage(Strings.RelatedOrderWarningsText, UserMessageType.Warning);
                    }
                }
            }
            
            // The progress bar is shown only when more than one order is loaded; a single order
            // relies on its row status alone.
            if (e.Orders.Count > 1)
            {
                progressBar.Enabled = true;
                progressBar.Visible = true;
            }
            else
            {
                progressBar.Enabled = false;
                progressBar.Visible = false;
            }

            // Auto start requires the parameter to be the exact string "true"; any other value
            // leaves the run to the Start button.
            if (Parameters["autoStartProcess"] == "true")
                _orderProcessor.StartProcessOrders();

            if (foundTradeMakerOrder && !(Parameters["autoStartProcess"] == "true"))
            {
                // The cancel wording is used when the concrete class name is a substring of
                // "Trade.All.CancelOrders", for example a class named CancelOrders. Any other
                // subclass gets the modify wording.
                if ("Trade.All.CancelOrders".Contains(GetType().Name))
                {
                    ShellShowMessage(ClientStation.Strings.TradeMakerOrderCancelWarning, UserMessageType.Warning);
                }
                else
                {
                    ShellShowMessage(ClientStation.Strings.TradeMakerOrderModifyWarning, UserMessageType.Warning);
                }
            }

            // Restores the cursor that ModuleInitialize set to the wait cursor while the orders
            // were loading.
            Cursor = Cursors.Default;
        }

        private ListViewItem CreateListViewItem(OrderInfo orderInfo)
        {
            var item = new ListViewItem();
            item.Text = GetOrderText(orderInfo);
            item.ImageIndex = UIHelper.GetInstrumentIconIndex(orderInfo.Instrument);
            // The Tag keeps the OrderInfo so that OrderStatusChanged can find the row by order id.
            item.Tag = orderInfo;
            // Sub-item index 1 is the status column that UpdateListViewItem writes to.
            item.SubItems.Add(String.Empty); // Add subitem for status
            return item;
        }

        private void UpdateListViewItem(ListViewItem item, String status)
        {
            if (item.SubItems.Count > 0)
                item.SubItems[1].Text = status;
        }

        private void OrderProcessor_StartAllowedChanged(object sender, StartAllowedChangedEventArgs e)
        {
            StartButtonEnabled = e.StartIsAllowed;
        }

        private void UpdateProgressBar(Int32 total, Int32 current)
        {
            try
            {
                progressBar.Minimum = 0;
                // A negative total, or a current value above the total, makes ProgressBar throw an
                // ArgumentException subtype; the update is then skipped and the bar keeps its last
                // state.
                progressBar.Maximum = total;
                progressBar.Value = current;
            }
            catch (ArgumentException)
            {
                // Just ignore it
            }
        }

        private string GetOrderText(OrderInfo order)
        {
            string buySell = StringHelper.GetString(order.BuySell);

            InstrumentData instrumentData = null;
            // A failed instrument lookup is logged and leaves instrumentData null, so the text
            // uses the fallback price format. Critical exceptions are rethrown.
            try
            {
                if (order.Instrument != null)
                    instrumentData = ClientStation.Shell.Instruments.GetInstrument(order.Instrument);
            }
            catch (ArgumentException e)
            {
                instrumentData = null;
                ClientStation.Log.Error("ProcessOrder.GetOrderText", e);
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
            }
            
            

            string orderType = StringHelper.GetString(order.OrderType, instrumentData);
            string orderPrice = GetFormatedOrderPrice(instrumentData, order.Price);
            string orderId = order.OrderId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            
            InstrumentTypes instrumentType = order.Instrument != null ? order.Instrument.Type : InstrumentTypes.None;

            // Precious metal amounts are displayed in their fractional form.
            var isFractional = instrumentType == InstrumentTypes.PreciousMetal && Math.Abs(order.Amount - Math.Truncate(order.Amount)) > double.Epsilon;
            // A precious metal amount with a fraction, such as 1.5, uses 2 and 2 as the decimal
            // arguments. Whole amounts and all other instruments use 0 and 16.
            string amount = Formatting.FormatAmount(order.Amount, isFractional ? 2 : 0, isFractional ? 2 : 16, null);
            string duration = StringHelper.GetString(order.DurationType, order.OrderExpiryDate, true);
            string instrumentCategory = StringHelper.GetString(InstrumentData.GetInstrumentCategory(instrumentType));
            string instrumentName = order.Instrument != null ? order.Instrument.Symbol : String.Empty;
            string algoName = order.AlgorithmicOrderStrategy != null ? order.AlgorithmicOrderStrategy.ShortName : string.Empty;

            // For futures, the category shows the instrument type followed by the contract's
            // forward date.
            if (order.Instrument != null && order.Instrument.Type == InstrumentTypes.FutureContract)
                instrumentCategory = String.Format("{0} {1}", StringHelper.GetString(order.Instrument.Type), Formatting.FormatDate(order.Contract.ForwardDate.Date));

            //no Algo info
            if (String.IsNullOrEmpty(algoName))
            {
                // The format is chosen as follows: without an algorithm, market orders use the
                // seven-value format without a price and other orders use the eight-value format
                // with a price; algorithmic orders always use the nine-value format with price and
                // strategy name.
                return TradeHelper.IsMarketOrder(order.OrderType)
                            ? String.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.ProcessOrderFormat7, orderId, buySell, amount, instrumentName, instrumentCategory, orderType, duration)
                : String.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.ProcessOrderFormat8, orderId, buySell, amount, instrumentName, instrumentCategory, orderPrice, orderType, duration);
            }
            
            //Algo
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.ProcessOrderFormat9, orderId, buySell, amount, instrumentName, instrumentCategory, orderPrice, orderType, algoName, duration);
            
        }

        private string GetFormatedOrderPrice(InstrumentData instrumentData, double price)
        {
            // Without a valid instrument there are no price decimals to apply, so the price is
            // formatted generically with the market-order flag.
            if (instrumentData == null || !instrumentData.IsValid)
                return Formatting.FormatPrice(price, 0, 0, PriceFormatFlags.MarketOrder); //arguments exact=0,maxdecs=0 due to min,max args not being used
            return Formatting.FormatOrderPrice(price, instrumentData);
        }

        #endregion		Event Handler Implementations

        #region		Methods (8)

        // "Protected" methods (4)

        protected abstract OrderProcessor CreateOrderProcessor();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The image list is the shared icon resource from ModuleInitialize, so it is
                // detached here rather than disposed together with the list view.
                listView.SmallImageList = null;
                if (_orderProcessor != null)
                {
                    _orderProcessor.Dispose();
                    _orderProcessor = null;
                }
            }
            
            base.Dispose(disposing);
        }

        protected override void ModuleInitialize()
        {
            btnStart.Text = ClientStation.Strings.ActionStart;
            // Making Close the form's cancel button lets Escape close the module through
            // btnClose_Click.
            if (ParentForm != null)
                ParentForm.CancelButton = btnClose;
            Cursor = Cursors.WaitCursor;
            listView.SmallImageList = ClientStation.Resources.Icons;
            // Parameters are imported before the processor is created, so OrderIds is filled when
            // it is handed over.
            _moduleProperties.ImportParameters(Parameters);
            OrderProcessor = CreateOrderProcessor();
            // The ids are assigned after the setter has subscribed, so the module already listens
            // when the processor reports loaded orders.
            OrderProcessor.OrderIdsToProcess = _moduleProperties.OrderIds;
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ProcessOrdersModuleProperties(this);
        }

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Connection and trading-capability changes are passed to the processor, which
            // receives the same flags in its constructor.
            switch (e.EventType)
            {
                case ClientStationEvent.ConnectionClosed:
                    _orderProcessor.ClientIsConnected = false;
                    break;
                case ClientStationEvent.ConnectionSucceeded:
                    _orderProcessor.ClientIsConnected = true;
                    break;
                case ClientStationEvent.TradingCapabilityChanged:
                    _orderProcessor.TradingIsEnabled = Shell.IsTradingEnabled;
                    break;
            }
        }

        /// <summary>
        /// Designer-generated layout: the order list fills one panel, and the progress bar and
        /// buttons sit in another. Texts and positions come from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessOrders));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.panelOrders = new System.Windows.Forms.Panel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelOrders.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // panelOrders
            // 
            this.panelOrders.Controls.Add(this.listView);
            resources.ApplyResources(this.panelOrders, "panelOrders");
            this.panelOrders.Name = "panelOrders";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.progressBar);
            this.panelButtons.Controls.Add(this.btnClose);
            this.panelButtons.Controls.Add(this.btnStart);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // ProcessOrders
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panelOrders);
            this.Controls.Add(this.panelButtons);
            resources.ApplyResources(this, "$this");
            this.Name = "ProcessOrders";
            this.panelOrders.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            
        }

        #endregion		Methods

        #region Nested type: ProcessOrdersModuleProperties

        /// <summary>
        /// Properties for the module that hold only the ids of the orders to process. The state
        /// export and import methods do nothing, so the ids come from the module parameters alone.
        /// </summary>
        private class ProcessOrdersModuleProperties : ModulePropertiesBase
        {
            #region		Constructors (1)

            public ProcessOrdersModuleProperties(ModulePlugIn module)
                : base(module)
            {
            }

            #endregion		Constructors

            #region		Properties (1)

            public IList<Int32> OrderIds { get; private set; }

            #endregion		Properties

            #region		Methods (4)

            // "Protected" methods (4)

            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                var p = properties as ProcessOrdersModuleProperties;
                // Two property sets are equal when their order id lists are equivalent according
                // to AreEquivalent.
                return OrderIds.AreEquivalent(p.OrderIds);
            }

            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
            }

            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
            }

            protected override void DoImportParameters(ModuleParameters parameters)
            {
                OrderIds = parameters.OrderIds;
            }

            protected override void DoResetParameters()
            {
                // Resetting gives an empty id list instead of null.
                OrderIds = new List<Int32>();
            }

            #endregion		Methods
        }

        #endregion
    }
}
