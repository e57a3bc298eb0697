/*
 * Exposes an always-on-top info model's visibility, collapsed state and instrument to a view and
 * forwards the model's change notifications. Forwarding starts only after Initialize subscribes to
 * the model, and Dispose removes that same handler. The collapsed state is kept only in the model.
 */
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
	/// <summary>
	/// View model for always on top info
	/// </summary>
	public class AaopInfoViewModel : ViewModelBase, IAaopInfoViewModel
	{
		private readonly IAaopInfoModel _model;

		/// <summary>
		/// IsVisible
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _model.IsVisible;
			}
		}

		/// <summary>
		/// Is Collapsed
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				return _model.IsCollapsed;
			}
			set
			{
				_model.IsCollapsed = value;
			}
		}

		/// <summary>
		/// Instrument
		/// </summary>
		public InstrumentData Instrument
		{
			get
			{
				// Returns null when the constructor was given no model, instead of reading from
				// it.
				if (_model == null)
				{
					return null;
				}

				return _model.Instrument;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AaopInfoViewModel(IAaopInfoModel model)
		{
			_model = model;
		}

		/// <summary>
		/// Initializes _model
		/// </summary>
		public void Initialize()
		{
			_model.PropertyChanged += ModelPropertyChanged;
		}

		private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Matching names are raised again under the same name, so bindings to this view
				// model refresh. Any other model property change is ignored.
				case "Locale":
				case "IsCollapsed":
				case "IsVisible":
				case "Instrument":
				case "ValidationProvider":
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}

		/// <summary>
		/// Disposable
		/// </summary>
		public void Dispose()
		{
			_model.PropertyChanged -= ModelPropertyChanged;
		}
	}
}
