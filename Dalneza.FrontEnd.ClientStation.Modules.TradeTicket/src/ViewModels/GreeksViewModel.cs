using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
	/// <summary>
	/// View model for greeks view and greeks panel
	/// </summary>
	public class GreeksViewModel : ViewModelBase, IGreeksViewModel
	{
		/// <summary>
		/// GreeksVolatilityBid property name
		/// </summary>
		public const string GreeksVolatilityBidProperty = "GreeksVolatilityBid";

		/// <summary>
		/// GreeksVolatilityAsk property name
		/// </summary>
		public const string GreeksVolatilityAskProperty = "GreeksVolatilityAsk";

		/// <summary>
		/// GreeksVolatilityMid property name
		/// </summary>
		public const string GreeksVolatilityMidProperty = "GreeksVolatilityMid";

		/// <summary>
		/// GreeksDeltaMid property name
		/// </summary>
		public const string GreeksDeltaMidProperty = "GreeksDeltaMid";

		/// <summary>
		/// GreeksGammaMid property name
		/// </summary>
		public const string GreeksGammaMidProperty = "GreeksGammaMid";

		/// <summary>
		/// GreeksRhoMid property name
		/// </summary>
		public const string GreeksRhoMidProperty = "GreeksRhoMid";

		/// <summary>
		/// GreeksThetaMid property name
		/// </summary>
		public const string GreeksThetaMidProperty = "GreeksThetaMid";

		/// <summary>
		/// GreeksVegaMid property name
		/// </summary>
		public const string GreeksVegaMidProperty = "GreeksVegaMid";

		/// <summary>
		/// Name of property specifying all except above.
		/// </summary>
		internal const string AllProperties = "AllProperties";

		private readonly IGreeksModel _model;
		private readonly IFormatting _formatting;

		private bool _isVisible;
		private bool _isCollapsed;

		private string _greeksVolatilityBid;
		private string _greeksVolatilityAsk;
		private string _greeksVolatilityMid;
		private string _greeksDeltaMid;
		private string _greeksGammaMid;
		private string _greeksRhoMid;
		private string _greeksThetaMid;
		private string _greeksVegaMid;

		/// <summary>
		/// Constructor.
		/// </summary>
		public GreeksViewModel(IGreeksModel model)
			: this(model, new FormattingMonoState())
		{
		}

		/// <summary>
		/// Constructor. Injectable formatting.
		/// </summary>
		public GreeksViewModel(IGreeksModel model, IFormatting formatting)
		{
			// Both dependencies are required; a null for either fails at construction.
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			if (formatting == null)
			{
				throw new ArgumentNullException("formatting");
			}

			_formatting = formatting;

			_model = model;
			_model.PropertyChanged += ModelPropertyChanged;
			_model.LocaleChanged += ModelLocaleChanged;

			// This runs after subscribing. It pushes IsVisible into the model's RequireTradeFeed
			// and writes IsCollapsed back to GreeksPanelCollapsed. The formatted strings stay null
			// until an Instrument, PriceData or locale event arrives.
			SetVisibility();
		}

		/// <summary>
		/// Gets a value indicating whether the greeks panel is visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			protected set
			{
				// The body also runs when the value is unchanged but _isVisible disagrees with
				// RequireTradeFeed, so a visible panel sets the feed flag again. IsVisible is
				// raised in that case too.
				if (_isVisible != value || _isVisible != _model.RequireTradeFeed)
				{
					_isVisible = value;
					// This only ever turns RequireTradeFeed on. Hiding the panel leaves the flag
					// as it was.
					_model.RequireTradeFeed = _model.RequireTradeFeed || _isVisible; // IITSS-4855: Needed for AddToFeed;
					OnPropertyChanged("IsVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view is collapsed.
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				return _isCollapsed;
			}
			set
			{
				if (_isCollapsed != value)
				{
					_isCollapsed = value;
					// The state is mirrored into the model. If the model answers with
					// "GreeksPanelCollapsed", the handler refreshes the field and raises IsCollapsed
					// without calling this setter, so there is no loop.
					_model.GreeksPanelCollapsed = value;
					OnPropertyChanged("IsCollapsed");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the bid volatility.
		/// </summary>
		public string GreeksVolatilityBid
		{
			get
			{
				return _greeksVolatilityBid;
			}
			private set
			{
				// The comparison is on the formatted text. A numeric change that formats the same
				// raises nothing; for example 0.12341 and 0.12344 both show 0.1234 at four
				// decimals.
				if (_greeksVolatilityBid != value)
				{
					_greeksVolatilityBid = value;
					OnPropertyChanged("GreeksVolatilityBid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the ask volatility.
		/// </summary>
		public string GreeksVolatilityAsk
		{
			get
			{
				return _greeksVolatilityAsk;
			}
			private set
			{
				if (_greeksVolatilityAsk != value)
				{
					_greeksVolatilityAsk = value;
					OnPropertyChanged("GreeksVolatilityAsk");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid volatility.
		/// </summary>
		public string GreeksVolatilityMid
		{
			get
			{
				return _greeksVolatilityMid;
			}
			private set
			{
				if (_greeksVolatilityMid != value)
				{
					_greeksVolatilityMid = value;
					OnPropertyChanged("GreeksVolatilityMid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid Delta.
		/// </summary>
		public string GreeksDeltaMid
		{
			get
			{
				return _greeksDeltaMid;
			}
			private set
			{
				if (_greeksDeltaMid != value)
				{
					_greeksDeltaMid = value;
					OnPropertyChanged("GreeksDeltaMid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid Gamma.
		/// </summary>
		public string GreeksGammaMid
		{
			get
			{
				return _greeksGammaMid;
			}
			private set
			{
				if (_greeksGammaMid != value)
				{
					_greeksGammaMid = value;
					OnPropertyChanged("GreeksGammaMid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid Rho.
		/// </summary>
		public string GreeksRhoMid
		{
			get
			{
				return _greeksRhoMid;
			}
			private set
			{
				if (_greeksRhoMid != value)
				{
					_greeksRhoMid = value;
					OnPropertyChanged("GreeksRhoMid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid Theta.
		/// </summary>
		public string GreeksThetaMid
		{
			get
			{
				return _greeksThetaMid;
			}
			private set
			{
				if (_greeksThetaMid != value)
				{
					_greeksThetaMid = value;
					OnPropertyChanged("GreeksThetaMid");
				}
			}
		}

		/// <summary>
		/// Gets a string value indicating the mid Vega.
		/// </summary>
		public string GreeksVegaMid
		{
			get
			{
				return _greeksVegaMid;
			}
			private set
			{
				if (_greeksVegaMid != value)
				{
					_greeksVegaMid = value;
					OnPropertyChanged("GreeksVegaMid");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksVolatilityBid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksVolatilityAsk
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksVolatilityMid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksDeltaMid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksGammaMid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksRhoMid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksThetaMid
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the price volatility is supported.
		/// </summary>
		public bool ShowGreeksVegaMid
		{
			get;
			private set;
		}

		private void SetVisibility()
		{
			IsVisible = _model.GreeksPanelEnabledFromState;
			IsCollapsed = _model.GreeksPanelCollapsed;
		}

		private void UpdateGreeksVolatilityBid()
		{
			// All three volatilities are formatted as percentages with two decimals.
			GreeksVolatilityBid = _formatting.FormatPercent(_model.GreeksVolatilityBid, 2, true);
		}

		private void UpdateGreeksVolatilityAsk()
		{
			GreeksVolatilityAsk = _formatting.FormatPercent(_model.GreeksVolatilityAsk, 2, true);
		}

		private void UpdateGreeksVolatilityMid()
		{
			GreeksVolatilityMid = _formatting.FormatPercent(_model.GreeksVolatilityMid, 2, true);
		}

		private void UpdateGreeksDeltaMid()
		{
			// Delta uses two decimals; gamma, rho, theta and vega use four.
			GreeksDeltaMid = _formatting.FormatPrice(_model.GreeksDeltaMid, 2);
		}

		private void UpdateGreeksGammaMid()
		{
			GreeksGammaMid = _formatting.FormatPrice(_model.GreeksGammaMid, 4);
		}

		private void UpdateGreeksRhoMid()
		{
			GreeksRhoMid = _formatting.FormatPrice(_model.GreeksRhoMid, 4);
		}

		private void UpdateGreeksThetaMid()
		{
			GreeksThetaMid = _formatting.FormatPrice(_model.GreeksThetaMid, 4);
		}

		private void UpdateGreeksVegaMid()
		{
			GreeksVegaMid = _formatting.FormatPrice(_model.GreeksVegaMid, 4);
		}

		/// <summary>
		/// All eight flags follow one model switch. Their setters raise nothing: after "Instrument"
		/// the AllProperties event covers them, and after "PriceData" no change is raised for them.
		/// </summary>
		private void UpdateVisibilityProperties()
		{
			ShowGreeksVolatilityBid = _model.ShowVolatilityAndGreeks;
			ShowGreeksVolatilityAsk = _model.ShowVolatilityAndGreeks;
			ShowGreeksVolatilityMid = _model.ShowVolatilityAndGreeks;
			ShowGreeksDeltaMid = _model.ShowVolatilityAndGreeks;
			ShowGreeksGammaMid = _model.ShowVolatilityAndGreeks;
			ShowGreeksRhoMid = _model.ShowVolatilityAndGreeks;
			ShowGreeksThetaMid = _model.ShowVolatilityAndGreeks;
			ShowGreeksVegaMid = _model.ShowVolatilityAndGreeks;
		}

		private void PopulateAll()
		{
			UpdateGreeksVolatilityBid();
			UpdateGreeksVolatilityAsk();
			UpdateGreeksVolatilityMid();
			UpdateGreeksDeltaMid();
			UpdateGreeksGammaMid();
			UpdateGreeksRhoMid();
			UpdateGreeksThetaMid();
			UpdateGreeksVegaMid();
		}

		private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Values and visibility are settled first and AllProperties is raised last, so
				// anything refreshing on it sees the finished state.
				case "Instrument":
					PopulateAll();
					SetVisibility();
					UpdateVisibilityProperties();
					// AllProperties is one name standing for every property that has no constant
					// of its own.
					OnPropertyChanged(AllProperties);
					break;
				case "PriceData":
					PopulateAll();
					UpdateVisibilityProperties();
					break;
				// The model uses the same names as this view model for each greek, so the public
				// constants serve as both the case labels and the raised names.
				case GreeksVolatilityBidProperty:
					UpdateGreeksVolatilityBid();
					break;
				case GreeksVolatilityAskProperty:
					UpdateGreeksVolatilityAsk();
					break;
				case GreeksVolatilityMidProperty:
					UpdateGreeksVolatilityMid();
					break;
				case GreeksDeltaMidProperty:
					UpdateGreeksDeltaMid();
					break;
				case GreeksGammaMidProperty:
					UpdateGreeksGammaMid();
					break;
				case GreeksRhoMidProperty:
					UpdateGreeksRhoMid();
					break;
				case GreeksThetaMidProperty:
					UpdateGreeksThetaMid();
					break;
				case GreeksVegaMidProperty:
					UpdateGreeksVegaMid();
					break;
				case "GreeksPanelCollapsed":
				case "VisualState":
					_isCollapsed = _model.GreeksPanelCollapsed;
					OnPropertyChanged("IsCollapsed");
					break;
			}
		}

		private void ModelLocaleChanged(object sender, EventArgs e)
		{
			// The numbers are unchanged, but their text depends on the locale, so every string is
			// formatted again.
			PopulateAll();
		}

		/// <summary>
		/// Disposable
		/// </summary>
		public void Dispose()
		{
			if (_model != null)
			{
				_model.PropertyChanged -= ModelPropertyChanged;
				_model.LocaleChanged -= ModelLocaleChanged;
			}
		}
	}
}
