/*
 * A Windows Forms user control that shows an order's nominal value, cost and net position in a
 * collapsible summary panel, with every text and alignment bound to an OrderSummaryViewModel.
 * InitializeViewModels must be called after construction: it moves the PropertyChanged
 * subscription to the new view model and rebuilds the bindings that the handlers depend on. The
 * collapsed state is kept in step both ways. The panel's CollapsedChanged writes it into the view
 * model, and the view model's notification sets the panel and raises this control's
 * CollapsedChanged for the host. A double-click on the net position and a click on the cost link
 * are passed on to view model methods.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Shows nominal value, cost and net position. All texts come from OrderSummaryViewModel
    /// through data bindings.
    /// </summary>
    public class OrderSummary : UserControl
    {
        /// <summary>
        /// Raised after the panel takes its collapsed state from the view model. The args carry the
        /// new state and a signed height change, so a host can resize its own layout by that
        /// amount.
        /// </summary>
        public event EventHandler<CollapsedEventArgs> CollapsedChanged;

        private OrderSummaryViewModel _viewModel;

        private IContainer components;
        private SummaryPanel panelOrderSummary;
        private Label labelOrderTotal;
        private TextBox textBoxOrderNominalValue;
        private LinkLabel labelOrderCost;
        private TextBox textBoxOrderCost;
        private Label labelNetPos;
        private TextBox textBoxNetPosition;
        private ColorProvider colorProvider;

        public OrderSummary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the read-only net position box itself, as a plain Control, rather than its text.
        /// </summary>
        public Control TextBoxNetPosition
        {
            get { return textBoxNetPosition; }
        }

        /// <summary>
        /// Passes straight through to the summary panel. This control keeps no color of its own.
        /// </summary>
        public System.Drawing.Color SummaryBackColor
        {
            get { return panelOrderSummary.SummaryBackColor; }
            set { panelOrderSummary.SummaryBackColor = value; }
        }

        /// <summary>
        /// Must be called before any handler below runs, since they all dereference _viewModel. The
        /// previous view model is unhooked first so its events no longer reach this control.
        /// </summary>
        public void InitializeViewModels(OrderSummaryViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }
            _viewModel = viewModel;
            // viewModel must not be null. A null argument fails here, after the old subscription
            // has already been removed.
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            // Rebuilds the bindings against the new view model. Without this, the controls would
            // keep showing the old view model's values.
            InitializeBindings();
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two names are handled here. The text and alignment properties reach the
            // controls through the data bindings instead.
            switch (e.PropertyName)
            {
                case "OrderSummaryCollapsed":
                    {
                        // The panel is updated first so the event reports its new state. The
                        // height delta is signed: with an ExpandHeight of 60, collapsing reports
                        // -60 and expanding reports +60.
                        panelOrderSummary.Collapsed = _viewModel.OrderSummaryCollapsed;
                        if (CollapsedChanged != null)
                        {
                            CollapsedChanged(this, new CollapsedEventArgs(panelOrderSummary.Collapsed,
                                                                          panelOrderSummary.Collapsed
                                                                              ? -panelOrderSummary.ExpandHeight
                                                                              : panelOrderSummary.ExpandHeight));
                        }
                    }
                    break;
                case "CostLabelEnabled":
                    // The link starts disabled in InitializeComponent and is enabled only through
                    // the view model.
                    labelOrderCost.Enabled = _viewModel.CostLabelEnabled;
                    break;
            }
        }

        private void InitializeBindings()
        {
            // The bindings are cleared before they are added again. Adding a second binding for
            // the same property of a control throws, so a repeated InitializeViewModels call would
            // otherwise fail.
            textBoxOrderNominalValue.DataBindings.Clear();
            textBoxOrderCost.DataBindings.Clear();
            panelOrderSummary.DataBindings.Clear();
            textBoxNetPosition.DataBindings.Clear();
            textBoxOrderNominalValue.DataBindings.Add("Text", _viewModel, "NominalValue");
            textBoxOrderNominalValue.DataBindings.Add("TextAlign", _viewModel, "NominalValueAlign");
            textBoxOrderCost.DataBindings.Add("Text", _viewModel, "Cost");
            textBoxOrderCost.DataBindings.Add("TextAlign", _viewModel, "CostAlign");
            // The panel's Text shows the combined Summary line, which the view model builds from
            // the nominal value and the cost.
            panelOrderSummary.DataBindings.Add("Text", _viewModel, "Summary");
            textBoxNetPosition.DataBindings.Add("Text", _viewModel, "NetPosition");
        }

        /// <summary>
        /// The view model's setter ignores an unchanged value, so the round trip back to the panel
        /// through ViewModelPropertyChanged ends there.
        /// </summary>
        private void PanelOrderSummaryCollapsedChanged(object sender, EventArgs e)
        {
            _viewModel.OrderSummaryCollapsed = panelOrderSummary.Collapsed;
        }

        /// <summary>
        /// Copies the absolute size of the net position into the order amount.
        /// </summary>
        private void TextBoxNetPositionDoubleClick(object sender, EventArgs e)
        {
            _viewModel.SetAmountToNetPosition();
        }

        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The view model decides which module opens. This control only forwards the click.
            _viewModel.CostLinkClicked();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel with its three label and box pairs and applies the localized layout
        /// from resources. It also wires up the panel's CollapsedChanged, the net position
        /// double-click and the cost link click. The three value boxes are read-only and left out
        /// of the tab order, and the cost link starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OrderSummary));
            this.panelOrderSummary = new SummaryPanel();
            this.labelNetPos = new Label();
            this.textBoxNetPosition = new TextBox();
            this.labelOrderTotal = new Label();
            this.textBoxOrderNominalValue = new TextBox();
            this.labelOrderCost = new LinkLabel();
            this.textBoxOrderCost = new TextBox();
            this.colorProvider = new ColorProvider(this.components);
            this.panelOrderSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOrderSummary
            // 
            this.panelOrderSummary.Controls.Add(this.labelNetPos);
            this.panelOrderSummary.Controls.Add(this.textBoxNetPosition);
            this.panelOrderSummary.Controls.Add(this.labelOrderTotal);
            this.panelOrderSummary.Controls.Add(this.textBoxOrderNominalValue);
            this.panelOrderSummary.Controls.Add(this.labelOrderCost);
            this.panelOrderSummary.Controls.Add(this.textBoxOrderCost);
            resources.ApplyResources(this.panelOrderSummary, "panelOrderSummary");
            this.panelOrderSummary.MinimumWidth = 384;
            this.panelOrderSummary.Name = "panelOrderSummary";
            this.panelOrderSummary.CollapsedChanged += new EventHandler(this.PanelOrderSummaryCollapsedChanged);
            // 
            // labelNetPos
            // 
            resources.ApplyResources(this.labelNetPos, "labelNetPos");
            this.labelNetPos.Name = "labelNetPos";
            // 
            // textBoxNetPosition
            // 
            this.textBoxNetPosition.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.textBoxNetPosition, ColorType.ReadOnlyBackground);
            this.textBoxNetPosition.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNetPosition, "textBoxNetPosition");
            this.textBoxNetPosition.Name = "textBoxNetPosition";
            this.textBoxNetPosition.ReadOnly = true;
            this.textBoxNetPosition.TabStop = false;
            this.textBoxNetPosition.DoubleClick += new EventHandler(this.TextBoxNetPositionDoubleClick);
            // 
            // labelOrderTotal
            // 
            resources.ApplyResources(this.labelOrderTotal, "labelOrderTotal");
            this.labelOrderTotal.Name = "labelOrderTotal";
            // 
            // textBoxOrderNominalValue
            // 
            this.textBoxOrderNominalValue.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.textBoxOrderNominalValue, ColorType.ReadOnlyBackground);
            this.textBoxOrderNominalValue.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderNominalValue, "textBoxOrderNominalValue");
            this.textBoxOrderNominalValue.Name = "textBoxOrderNominalValue";
            this.textBoxOrderNominalValue.ReadOnly = true;
            this.textBoxOrderNominalValue.TabStop = false;
            // 
            // labelOrderCost
            // 
            resources.ApplyResources(this.labelOrderCost, "labelOrderCost");
            this.labelOrderCost.Name = "labelOrderCost";
            this.labelOrderCost.Enabled = false;
            this.labelOrderCost.LinkClicked += new LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // textBoxOrderCost
            // 
            this.textBoxOrderCost.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.textBoxOrderCost, ColorType.ReadOnlyBackground);
            this.textBoxOrderCost.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderCost, "textBoxOrderCost");
            this.textBoxOrderCost.Name = "textBoxOrderCost";
            this.textBoxOrderCost.ReadOnly = true;
            this.textBoxOrderCost.TabStop = false;
            // 
            // OrderSummary
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelOrderSummary);
            this.MinimumSize = new System.Drawing.Size(400, 0);
            this.Name = "OrderSummary";
            this.panelOrderSummary.ResumeLayout(false);
            this.panelOrderSummary.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
