/*
 * Shows option greek and volatility values as labelled rows inside a collapsible panel and keeps
 * the panel in step with an OptionGreeksAreaViewModel. InitializeViewModel has to run after
 * construction and before ShowPanel or any collapse toggle, because both read the view model
 * field. Row values flow one way: the view model raises PropertyChanged and
 * ViewModelPropertyChanged copies the named string into the row with the same key. The collapse
 * flag flows both ways, and the view model's equality check ends the round trip.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;

    internal class OptionGreeksArea : Controls.CollapsiblePanel
    {
        /// <summary>
        /// Null until InitializeViewModel assigns it; ShowPanel and PanelGreeksCollapsedChanged
        /// read it without a check.
        /// </summary>
        private OptionGreeksAreaViewModel _viewModel;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its row keys are the same strings as the view model's property names, which lets
        /// ViewModelPropertyChanged use one string for both.
        /// </summary>
        private InformationDetailsControl infoDetails;

        public OptionGreeksArea()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Can be called again with another view model; the old one is detached first so its
        /// notifications stop reaching this panel. Rows are added here without values; each row is
        /// filled only when the view model next raises a change for its property.
        /// </summary>
        public void InitializeViewModel(OptionGreeksAreaViewModel viewModel)
        {
            if (this._viewModel != null)
            {
                this._viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }

            this._viewModel = viewModel;
            this._viewModel.PropertyChanged += this.ViewModelPropertyChanged;
            this.infoDetails.SizeChanged += this.InfomationDetailsSizeChanged;
            this.SetupInfoFields();

            // Both flags are read through the view model from the module properties, so the panel
            // opens in the stored state.
            this.Collapsed = this._viewModel.PanelGreeksCollapsed;
            this.Visible = this._viewModel.PanelGreeksVisible;
        }

        /// <summary>
        /// Collapsed panels keep only MinimumHeight; expanded ones add the rows' height and the
        /// vertical margin. For example, MinimumHeight 25, GetHeight 120 and margins of 3 above and
        /// 3 below give 25 + 120 + 6 = 151, while collapsed gives 25.
        /// </summary>
        private void InfomationDetailsSizeChanged(object sender, EventArgs e)
        {
            int height = this.MinimumHeight;
            if (!this.Collapsed)
            {
                height += this.infoDetails.GetHeight();
                height += this.infoDetails.Margin.Vertical;
            }

            Height = height;
        }

        private void SetupInfoFields()
        {
            // The finally block ends the batch of changes even if adding a row throws.
            try
            {
                this.infoDetails.BeginChanges();

                // Each key added here needs a matching case in ViewModelPropertyChanged, or the
                // row never receives a value.
                this.infoDetails.AddItem("GreeksVolatilityBid", ClientStation.Strings.InformationItemGreeksVolatilityBid, false);
                this.infoDetails.SetVisibility("GreeksVolatilityBid", true);
                this.infoDetails.AddItem("GreeksVolatilityAsk", ClientStation.Strings.InformationItemGreeksVolatilityAsk, false);
                this.infoDetails.SetVisibility("GreeksVolatilityAsk", true);
                this.infoDetails.AddItem("GreeksVolatilityMid", ClientStation.Strings.InformationItemGreeksVolatilityMid, false);
                this.infoDetails.SetVisibility("GreeksVolatilityMid", true);
                this.infoDetails.AddItem("GreeksDeltaMid", ClientStation.Strings.InformationItemGreeksDeltaMid, false);
                this.infoDetails.SetVisibility("GreeksDeltaMid", true);
                this.infoDetails.AddItem("GreeksGammaMid", ClientStation.Strings.InformationItemGreeksGammaMid, false);
                this.infoDetails.SetVisibility("GreeksGammaMid", true);
                this.infoDetails.AddItem("GreeksRhoMid", ClientStation.Strings.InformationItemGreeksRhoMid, false);
                this.infoDetails.SetVisibility("GreeksRhoMid", true);
                this.infoDetails.AddItem("GreeksThetaMid", ClientStation.Strings.InformationItemGreeksThetaMid, false);
                this.infoDetails.SetVisibility("GreeksThetaMid", true);
                this.infoDetails.AddItem("GreeksVegaMid", ClientStation.Strings.InformationItemGreeksVegaMid, false);
                this.infoDetails.SetVisibility("GreeksVegaMid", true);
            }
            finally
            {
                this.infoDetails.EndChanges();
            }
        }

        /// <summary>
        /// Visible is not set here: the view model stores the flag and raises PropertyChanged, and
        /// ViewModelPropertyChanged applies it. Passing the current value changes nothing because
        /// the setter returns early.
        /// </summary>
        public void ShowPanel(bool visible)
        {
            this._viewModel.PanelGreeksVisible = visible;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PanelGreeksCollapsed":
                    this.Collapsed = this._viewModel.PanelGreeksCollapsed;
                    break;
                case "PanelGreeksVisible":
                    this.Visible = this._viewModel.PanelGreeksVisible;
                    break;

                // Property names with no case here are ignored.
                case "GreeksDeltaMid":
                    this.infoDetails.SetValue("GreeksDeltaMid", this._viewModel.GreeksDeltaMid);
                    break;
                case "GreeksGammaMid":
                    this.infoDetails.SetValue("GreeksGammaMid", this._viewModel.GreeksGammaMid);
                    break;
                case "GreeksRhoMid":
                    this.infoDetails.SetValue("GreeksRhoMid", this._viewModel.GreeksRhoMid);
                    break;
                case "GreeksThetaMid":
                    this.infoDetails.SetValue("GreeksThetaMid", this._viewModel.GreeksThetaMid);
                    break;
                case "GreeksVegaMid":
                    this.infoDetails.SetValue("GreeksVegaMid", this._viewModel.GreeksVegaMid);
                    break;
                case "GreeksVolatilityBid":
                    this.infoDetails.SetValue("GreeksVolatilityBid", this._viewModel.GreeksVolatilityBid);
                    break;
                case "GreeksVolatilityAsk":
                    this.infoDetails.SetValue("GreeksVolatilityAsk", this._viewModel.GreeksVolatilityAsk);
                    break;
                case "GreeksVolatilityMid":
                    this.infoDetails.SetValue("GreeksVolatilityMid", this._viewModel.GreeksVolatilityMid);
                    break;
            }
        }

        /// <summary>
        /// Wired to CollapsedChanged in InitializeComponent. The view model then raises
        /// PropertyChanged and the switch sets Collapsed to the value it already has; the view
        /// model's equality check stops any further round.
        /// </summary>
        private void PanelGreeksCollapsedChanged(object sender, EventArgs e)
        {
            this._viewModel.PanelGreeksCollapsed = this.Collapsed;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionGreeksArea));
            this.infoDetails = new InformationDetailsControl();
            this.SuspendLayout();

            resources.ApplyResources(this.infoDetails, "infoDetails");
            this.infoDetails.BackColor = System.Drawing.SystemColors.Window;
            this.infoDetails.Name = "infoDetails";
            this.Controls.Add(this.infoDetails);
            this.MinimumSize = new System.Drawing.Size(400, 0);
            this.CollapsedChanged += new System.EventHandler(this.PanelGreeksCollapsedChanged);
            this.Collapsed = false;

            this.Name = "OptionGreeksArea";
            resources.ApplyResources(this, "$this");

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
