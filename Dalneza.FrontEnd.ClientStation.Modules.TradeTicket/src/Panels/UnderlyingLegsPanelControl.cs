/*
 * Hosts the legs grid inside a collapsible panel and keeps this control's height matched to the
 * grid's bottom edge. Initialize builds the view model through the factory and passes its grid
 * view model to the grid. It then hooks the grid's size and drag events and applies the view
 * model's visibility. Size changes are re-raised so the parent layout can react.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class UnderlyingLegsPanelControl : UserControl, IControlVisibility
    {
        private IUnderlyingLegsViewModel _viewModel;

        public UnderlyingLegsPanelControl()
        {
            InitializeComponent();
        }

        public void Initialize(IInstrumentHandler instrumentHandler, IUnderlyingLegsModel model, IViewModelFactory factory)
        {
            if (instrumentHandler == null)
            {
                throw new ArgumentNullException("instrumentHandler");
            }
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            _viewModel = factory.CreateUnderlyingLegsViewModel(instrumentHandler, model);
            underlyingLegsGridView.Initialize(_viewModel.GridViewModel);
            underlyingLegsGridView.SizeChanged += PanelSizeChanged;
            underlyingLegsGridView.DragEnter += (sender, e) => OnDragEnter(e);
            underlyingLegsGridView.DragDrop += (sender, e) => OnDragDrop(e);

            UpdateVisualState();
        }

	    public override Size GetPreferredSize(Size proposedSize)
	    {
		    var preferredSize = base.GetPreferredSize(proposedSize);
		    var height = panelUnderlyingLegs.MinimumHeight;

		    // The preferred height is the larger of the collapsible panel's minimum height and the
		    // grid's bottom edge plus its margin; the width comes from the base result.
		    height = Math.Max(height, underlyingLegsGridView.Location.Y + underlyingLegsGridView.Height + underlyingLegsGridView.Margin.Bottom);

		    return new Size(preferredSize.Width, height);
	    }

		public bool IsControlVisible
		{
			get
			{
				// Returns false before Initialize has created the view model.
				return _viewModel != null && _viewModel.IsVisible;
			}
		}

		private void PanelSizeChanged(object sender, EventArgs e)
		{
			// Height tracks the grid's bottom edge. SizeChanged is raised explicitly, so listeners
			// are notified even when the height is unchanged.
			Height = underlyingLegsGridView.Location.Y + underlyingLegsGridView.Height + underlyingLegsGridView.Margin.Bottom;
            OnSizeChanged(EventArgs.Empty);
		}

        private void UpdateVisualState()
        {
            // Visibility comes from the view model when Initialize runs, and a size notification
            // follows so the parent can lay out again.
            Visible = _viewModel.IsVisible;
            OnSizeChanged(EventArgs.Empty);
        }

    }
}
