/*
 * A WinForms user control that shows option market rates and greeks (mid spot, forward,
 * volatility, delta, gamma, theta, vega) in a collapsible panel fed by a view model. Initialize
 * builds the view model from the factory, subscribes to its PropertyChanged and to the panel's
 * CollapsedChanged, adds seven rows keyed by view-model property names, then applies the collapsed
 * and visible state. After that each value change writes only its own row, and the collapsed state
 * flows both ways. GetPreferredSize reports a height from the header plus the rows when expanded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class MarketRatesAndGreeksPanelControl : UserControl, IControlVisibility
    {
        /// <summary>
        /// Created in Initialize and disposed by this control; null before Initialize and after
        /// Dispose.
        /// </summary>
        private IMarketRatesAndGreeksViewModel _viewModel;

        public MarketRatesAndGreeksPanelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws ArgumentNullException for a null model or factory; the model is handed to the
        /// factory and not kept, so it is not disposed here.
        /// </summary>
        public void Initialize(IMarketRatesAndGreeksModel model,
                               IViewModelFactory factory)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this._viewModel = factory.CreateMarketRatesAndGreeksViewModel(model);
            this._viewModel.PropertyChanged += this.ViewModelPropertyChanged;

            this.optionPanelMarketRates.CollapsedChanged += RatesPanelCollapsedChanged;
            // Subscribed here, not in the constructor, so a size change reaches the container only
            // after Initialize.
            greeksInformation.SizeChanged += PanelSizeChanged;

            // Rows start without values; SetValue is called only from ViewModelPropertyChanged
            // when a value changes.
            this.InitializeGreeksPanel();

            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            this.optionPanelMarketRates.Collapsed = this._viewModel.IsCollapsed;
            this.Visible = this._viewModel.IsVisible;
            // Rows take no keyboard focus while the panel is collapsed.
            greeksInformation.TabStop = !(optionPanelMarketRates.Collapsed);
            this.OnSizeChanged(EventArgs.Empty);
        }

        public ToolTip ToolTipProvider { get; set; }

        /// <summary>
        /// Layout of this control is suspended around the row adds; EndChanges sits in finally so
        /// the batch is closed even if an add throws.
        /// </summary>
        private void InitializeGreeksPanel()
        {
            this.SuspendLayout();

            try
            {
                greeksInformation.BeginChanges();

                greeksInformation.AddItem(nameof(this._viewModel.MidSpot), Strings.ForexOptionsMidSpot);
                greeksInformation.AddItem(nameof(this._viewModel.MidForward), Strings.ForexOptionsMidForward);
                greeksInformation.AddItem(nameof(this._viewModel.MidVolatility), Strings.ForexOptionsMidVolatility);
                greeksInformation.AddItem(nameof(this._viewModel.Delta), Strings.ForexOptionsDelta);
                greeksInformation.AddItem(nameof(this._viewModel.Gamma), Strings.ForexOptionsGamma);
                greeksInformation.AddItem(nameof(this._viewModel.Theta), Strings.ForexOptionsTheta);
                greeksInformation.AddItem(nameof(this._viewModel.Vega), Strings.ForexOptionsVega);
            }
            finally
            {
                greeksInformation.EndChanges();
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Example: header MinimumHeight 24, rows 140, vertical margin 6 gives 170 when expanded
        /// and 24 when collapsed; the width comes from the base.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var baseSize = base.GetPreferredSize(proposedSize);
            int sizeHeight = this.optionPanelMarketRates.MinimumHeight;

            if (!optionPanelMarketRates.Collapsed)
            {
                sizeHeight += this.greeksInformation.GetHeight();
                sizeHeight += this.greeksInformation.Margin.Vertical;
            }

            return new Size(baseSize.Width, sizeHeight);
        }

        private void PanelSizeChanged(object sender, EventArgs e)
        {
            this.OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Reads _viewModel with no null check; the handler is attached only in Initialize after
        /// the view model is set.
        /// </summary>
        private void RatesPanelCollapsedChanged(object sender, EventArgs e)
        {
            this._viewModel.IsCollapsed = this.optionPanelMarketRates.Collapsed;
            greeksInformation.TabStop = !(optionPanelMarketRates.Collapsed);
        }

        /// <summary>
        /// Each value name updates only its matching row; names not listed are ignored.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IMarketRatesAndGreeksViewModel.IsCollapsed):
                case nameof(IMarketRatesAndGreeksViewModel.IsVisible):
                    this.UpdateVisualState();
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.MidSpot):
                    this.greeksInformation.SetValue(nameof(this._viewModel.MidSpot), this._viewModel.MidSpot);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.MidForward):
                    this.greeksInformation.SetValue(nameof(this._viewModel.MidForward), this._viewModel.MidForward);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.MidVolatility):
                    this.greeksInformation.SetValue(nameof(this._viewModel.MidVolatility), this._viewModel.MidVolatility);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.Delta):
                    this.greeksInformation.SetValue(nameof(this._viewModel.Delta), this._viewModel.Delta);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.Gamma):
                    this.greeksInformation.SetValue(nameof(this._viewModel.Gamma), this._viewModel.Gamma);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.Theta):
                    this.greeksInformation.SetValue(nameof(this._viewModel.Theta), this._viewModel.Theta);
                    break;

                case nameof(IMarketRatesAndGreeksViewModel.Vega):
                    this.greeksInformation.SetValue(nameof(this._viewModel.Vega), this._viewModel.Vega);
                    break;
            }
        }

        public bool IsControlVisible
        {
            get
            {
                // Reads the view model, so this is valid only between Initialize and Dispose.
                return this._viewModel.IsVisible;
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Unsubscribes before disposing the view model, and detaches the panel handlers before
        /// disposing the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._viewModel != null)
                {
                    this._viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    this._viewModel.Dispose();
                    this._viewModel = null;
                }

                this.greeksInformation.SizeChanged -= PanelSizeChanged;
                this.optionPanelMarketRates.CollapsedChanged -= this.RatesPanelCollapsedChanged;
                this.optionPanelMarketRates.Dispose();

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
