/*
 * Shows option greeks for one instrument as named rows inside a collapsible panel. Initialize
 * builds the view model through the factory, subscribes to its changes and to the panel's collapse
 * and size events, adds a row for each greek the view model says to show, then applies visibility
 * and collapsed state. An "AllProperties" change rebuilds the rows, while a change to one greek
 * rewrites only its value. Collapsing or expanding is written back to the view model, and
 * GetPreferredSize reports the header height plus, when expanded, the height of the rows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class GreeksPanelControl : UserControl, IControlVisibility
    {
        /// <summary>
        /// Created in Initialize and disposed by this control.
        /// </summary>
        private IGreeksViewModel _viewModel;

        public GreeksPanelControl()
        {
            InitializeComponent();
            // Syncs the details control's tab stop with the designer's collapsed state before any
            // view model exists.
            UpdateCollapsedState();
        }

        public void Initialize(IGreeksModel model, IViewModelFactory factory)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            _viewModel = factory.CreateGreeksViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            panelInformation.CollapsedChanged += InformationPanelCollapsedChanged;
            instrumentInformation.SizeChanged += PanelSizeChanged;

            // Layout is suspended and changes batched so that adding rows and values does not
            // relayout once per row.
            instrumentInformation.SuspendLayout();
            try
            {
                instrumentInformation.BeginChanges();
                ConfigureInformationPanel(); //MUST come before UpdateVisualState
            }
            finally
            {
                instrumentInformation.EndChanges();
            }
            instrumentInformation.ResumeLayout();


            // Raises SizeChanged only after the rows exist, so GetPreferredSize, which measures
            // the details control, sees their height.
            UpdateVisualState();
        }

		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
		{
			var size = base.GetPreferredSize(proposedSize);

			// Width comes from the base class; height is the panel's minimum height alone when
			// collapsed, plus the details height and vertical margin when expanded. With minimum
			// 20, details 80 and margin 3 top and bottom, expanded gives 106 and collapsed gives
			// 20.
			var containersHeight = panelInformation.MinimumHeight;

			if (!panelInformation.Collapsed)
			{
				containersHeight += instrumentInformation.GetHeight();
				containersHeight += instrumentInformation.Margin.Vertical;
			}

			return new System.Drawing.Size(size.Width, containersHeight);
		}

        public bool IsControlVisible
        {
            // False until Initialize has created the view model.
            get { return _viewModel != null && _viewModel.IsVisible; }
        }

        void PanelSizeChanged(object sender, EventArgs e)
        {
            // Forwards the details control's size changes so this control's listeners can
            // re-measure it.
            OnSizeChanged(EventArgs.Empty);
        }

        void InformationPanelCollapsedChanged(object sender, EventArgs e)
        {
            // Writes the user's collapse back to the view model, so a later UpdateVisualState
            // keeps it.
            _viewModel.IsCollapsed = panelInformation.Collapsed;
            UpdateCollapsedState();
        }

        void UpdateCollapsedState()
        {
            // Rows of a collapsed panel leave the tab order.
            instrumentInformation.TabStop = !panelInformation.Collapsed;
        }

        private void UpdateVisualState()
        {
            Visible = _viewModel.IsVisible;
            panelInformation.Collapsed = _viewModel.IsCollapsed;

            OnSizeChanged(EventArgs.Empty);
        }

        void ConfigureInformationPanel()
        {
            // Rows are cleared first, so calling this again on "AllProperties" replaces rather
            // than duplicates them; each row key must match the key used in its Populate method.
            instrumentInformation.RemoveAllItems();

            if (_viewModel.ShowGreeksVolatilityBid)
                instrumentInformation.AddItem("GreeksVolatilityBid", ClientStation.Strings.InformationItemGreeksVolatilityBid, false);
            if (_viewModel.ShowGreeksVolatilityAsk)
                instrumentInformation.AddItem("GreeksVolatilityAsk", ClientStation.Strings.InformationItemGreeksVolatilityAsk, false);
            if (_viewModel.ShowGreeksVolatilityMid)
                instrumentInformation.AddItem("GreeksVolatilityMid", ClientStation.Strings.InformationItemGreeksVolatilityMid, false);
            if (_viewModel.ShowGreeksDeltaMid)
                instrumentInformation.AddItem("GreeksDeltaMid", ClientStation.Strings.InformationItemGreeksDeltaMid, false);
            if (_viewModel.ShowGreeksGammaMid)
                instrumentInformation.AddItem("GreeksGammaMid", ClientStation.Strings.InformationItemGreeksGammaMid, false);
            if (_viewModel.ShowGreeksRhoMid)
                instrumentInformation.AddItem("GreeksRhoMid", ClientStation.Strings.InformationItemGreeksRhoMid, false);
            if (_viewModel.ShowGreeksThetaMid)
                instrumentInformation.AddItem("GreeksThetaMid", ClientStation.Strings.InformationItemGreeksThetaMid, false);
            if (_viewModel.ShowGreeksVegaMid)
                instrumentInformation.AddItem("GreeksVegaMid", ClientStation.Strings.InformationItemGreeksVegaMid, false);


            // Values are pushed for all eight keys, whether or not their rows were added above.
            PopulateGreeksVolatilityBid();
            PopulateGreeksVolatilityAsk();
            PopulateGreeksVolatilityMid();
            PopulateGreeksDeltaMid();
            PopulateGreeksGammaMid();
            PopulateGreeksRhoMid();
            PopulateGreeksThetaMid();
            PopulateGreeksVegaMid();
        }

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names double as row keys; names not listed are ignored.
            switch (e.PropertyName)
            {
                case "AllProperties":
                    // Show flags may have changed, so the row set is rebuilt inside the same
                    // batching used by Initialize.
                    instrumentInformation.SuspendLayout();
                    try
                    {
                        instrumentInformation.BeginChanges();
                        ConfigureInformationPanel(); 
                    }
                    finally
                    {
                        instrumentInformation.EndChanges();
                    }
                    instrumentInformation.ResumeLayout();
                    break;
                case "GreeksVolatilityBid":
                    PopulateGreeksVolatilityBid();
                    break;
                case "GreeksVolatilityAsk":
                    PopulateGreeksVolatilityAsk();
                    break;
                case "GreeksVolatilityMid":
                    PopulateGreeksVolatilityMid();
                    break;
                case "GreeksDeltaMid":
                    PopulateGreeksDeltaMid();
                    break;
                case "GreeksGammaMid":
                    PopulateGreeksGammaMid();
                    break;
                case "GreeksRhoMid":
                    PopulateGreeksRhoMid();
                    break;
                case "GreeksThetaMid":
                    PopulateGreeksThetaMid();
                    break;
                case "GreeksVegaMid":
                    PopulateGreeksVegaMid();
                    break;
            }
        }

        /// <summary>
        /// Each Populate method copies one view-model value into the row with the same key.
        /// </summary>
        void PopulateGreeksVolatilityBid()
        {
            instrumentInformation.SetValue("GreeksVolatilityBid", _viewModel.GreeksVolatilityBid);
        }

        void PopulateGreeksVolatilityAsk()
        {
            instrumentInformation.SetValue("GreeksVolatilityAsk", _viewModel.GreeksVolatilityAsk);
        }

        void PopulateGreeksVolatilityMid()
        {
            instrumentInformation.SetValue("GreeksVolatilityMid", _viewModel.GreeksVolatilityMid);
        }

        void PopulateGreeksDeltaMid()
        {
            instrumentInformation.SetValue("GreeksDeltaMid", _viewModel.GreeksDeltaMid);
        }

        void PopulateGreeksGammaMid()
        {
            instrumentInformation.SetValue("GreeksGammaMid", _viewModel.GreeksGammaMid);
        }

        void PopulateGreeksRhoMid()
        {
            instrumentInformation.SetValue("GreeksRhoMid", _viewModel.GreeksRhoMid);
        }

        void PopulateGreeksThetaMid()
        {
            instrumentInformation.SetValue("GreeksThetaMid", _viewModel.GreeksThetaMid);
        }

        void PopulateGreeksVegaMid()
        {
            instrumentInformation.SetValue("GreeksVegaMid", _viewModel.GreeksVegaMid);
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached from the view model and the child controls, and the owned view
            // model is disposed, before base disposal.
            if (disposing)
            {
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                panelInformation.CollapsedChanged -= InformationPanelCollapsedChanged;
                panelInformation.Dispose();

                instrumentInformation.SizeChanged -= PanelSizeChanged;

                panelInformation.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
