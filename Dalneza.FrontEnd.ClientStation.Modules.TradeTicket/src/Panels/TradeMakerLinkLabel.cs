/*
 * A small panel with a link label and an arrow picture. Clicking either one raises
 * TradeMakerLinkClicked with the model's trade maker id. The panel's Visible flag follows the view
 * model's IsVisible property. Initialize must run before IsControlVisible is read or a click
 * arrives, because both use fields that only Initialize sets. The view model comes from the
 * factory in Initialize, and Dispose disposes it.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	/// <summary>
	/// Carries the id of the trade maker whose link was clicked to handlers of
	/// TradeMakerLinkClicked.
	/// </summary>
	public class TradeMakerLinkClickedEventArgs : EventArgs
	{
		public int TradeMakerId { get; private set; }

		public TradeMakerLinkClickedEventArgs(int tradeMakerId)
		{
			TradeMakerId = tradeMakerId;
		}

	}

	public partial class TradeMakerPanelControl : UserControl, IControlVisibility
	{
		public event EventHandler<TradeMakerLinkClickedEventArgs> TradeMakerLinkClicked;

		private ITradeMakerModel _model;
		private ITradeMakerViewModel _viewModel;

		public TradeMakerPanelControl()
		{
			InitializeComponent();

			// Looks up the index of the double right arrow in the shared icon list and shows that
			// image beside the link.
			var images = ClientStation.Resources.Icons;
			var arrowIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ArrowRightDouble);
			pictureBoxTradeMaker.Image = images.Images[arrowIndex];
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view model is created in Initialize and owned by this control, so it is
                // disposed here; it is null if Initialize never ran.
                if (_viewModel != null)
                {
                    _viewModel.Dispose();
                }
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void Initialize(ITradeMakerModel model, IViewModelFactory factory)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			_model = model;
			_viewModel = factory.CreateTradeMakerViewModel(model);
			// The view model is subscribed before UpdateVisibility runs, so its initial IsVisible
			// is applied and later changes are followed.
			_viewModel.PropertyChanged += ViewModelPropertyChanged;
			UpdateVisibility();
		}

		public bool IsControlVisible
		{
			get
			{
				return _viewModel.IsVisible;
			}
		}

        private System.Windows.Forms.ToolTip _tooltip;
        public System.Windows.Forms.ToolTip ToolTipProvider
        {
            get
            {
                return _tooltip;
            }
            set
            {
                // Setting the provider attaches the same strategy tooltip to both the link and the
                // picture, so they behave as one clickable target.
                _tooltip = value;
                UIHelper.SetToolTip(_tooltip, this.linkLabelTradeMaker, Strings.TradeMakerViewStrategy);
                UIHelper.SetToolTip(_tooltip, this.pictureBoxTradeMaker, Strings.TradeMakerViewStrategy);
            }
        }

		private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only IsVisible changes are acted on; other property names are ignored.
			switch(e.PropertyName)
			{
				case "IsVisible":
					UpdateVisibility();
					break;
			}
		}

		private void LinkLabelTradeMaker_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OnTradeMakerLinkClicked();
		}

		private void PictureBoxTradeMaker_Click(object sender, EventArgs e)
		{
			OnTradeMakerLinkClicked();			
		}

		private void OnTradeMakerLinkClicked()
		{
			// The id is read from the model when the click happens, not cached when Initialize
			// runs.
			TradeMakerLinkClicked.SafeInvoke(this, new TradeMakerLinkClickedEventArgs(_model.TradeMakerId));
		}

		private void UpdateVisibility()
		{
			Visible = IsControlVisible;
		}
	}
}
