using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
	/// <summary>
	/// View model for trade maker on the ticket.
	/// </summary>
	public class TradeMakerViewModel : ViewModelBase, ITradeMakerViewModel
	{
		private const string TradeMakerIdProperty = "TradeMakerId";

		private readonly ITradeMakerModel _model;
		private bool _isVisible;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="model">Model object.</param>
		public TradeMakerViewModel(ITradeMakerModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			_model = model;
			_model.PropertyChanged += ModelPropertyChanged;

			// Visibility is taken from the model's current id before any change event arrives.
			UpdateVisibility();
		}

		/// <summary>
		/// Gets a value indicating whether the Trade Maker control is visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			protected set
			{
				if (_isVisible != value)
				{
					_isVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}
		}

		private void UpdateVisibility()
		{
			// Zero means no trade maker. Any other id, negative included, shows the control.
			IsVisible = _model.TradeMakerId != 0;
		}

		private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Only TradeMakerId affects this view model; all other changes are ignored.
				case TradeMakerIdProperty:
					UpdateVisibility();
					break;
			}
		}

		/// <summary>
		/// Disposable
		/// </summary>
		public void Dispose()
		{
			if (_model != null)
			{
				_model.PropertyChanged -= ModelPropertyChanged;
			}
		}
	}
}
