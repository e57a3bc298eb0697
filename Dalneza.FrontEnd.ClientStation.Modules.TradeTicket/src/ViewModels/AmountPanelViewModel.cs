using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
	/// <summary>
	/// View model for AmountPanel control.
	/// </summary>
	public class AmountPanelViewModel : NotifyPropertyChangedBase, IAmountPanelViewModel
	{
		// Model
		private IInformationModel _model;

		// View variables
		private AdvancedAmountSelectorMode _advancedAmountSelectorMode;
		/// <summary>
		/// Only FX qualifies for the advanced selector. The check in GetAmountFormatMode needs
		/// every bit of the instrument type to lie inside this mask, so a type with only the Fx bit
		/// passes and a type with any other bit set fails.
		/// </summary>
		private const InstrumentTypes AdvancedModeInstrumentTypes = InstrumentTypes.Fx;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AmountPanelViewModel(IInformationModel model)
		{
			_model = model;
			// Dispose removes this handler and sets _model to null. After that, every getter that
			// dereferences _model throws, so nothing may read this view model after disposal.
			_model.PropertyChanged += Model_PropertyChanged;
			// The mode is set here and worked out again only when the model reports "Instrument".
			AdvancedAmountSelectorMode = GetAmountFormatMode(_model.Instrument, _model.ConfigMode);
		}

		/// <summary>
		/// Amount property.
		/// </summary>
		public double Amount
		{
			get
			{
				return _model.Amount;
			}
		}

		/// <summary>
		/// AmountValue property.
		/// </summary>
		public double AmountValue
		{
			get
			{
				return _model.AmountValue;
			}
			set
			{
				_model.AmountValue = value;
			}
		}

		/// <summary>
		/// AmountValueFormat property.
		/// </summary>
		public AmountInputFormat AmountValueFormat
		{
			get
			{
				return _model.AmountValueFormat;
			}
			set
			{
				_model.AmountValueFormat = value;
			}
		}

		/// <summary>
		/// SupportedAmountValueFormats property.
		/// </summary>
		public AmountInputFormat[] SupportedAmountValueFormats
		{
			get
			{
				return _model.SupportedAmountValueFormats;
			}
		}

		/// <summary>
		/// OrderNominalValue property.
		/// </summary>
		public double OrderNominalValue
		{
			get
			{
				return _model.OrderNominalValue;
			}
		}

		/// <summary>
		/// NominalValueBuy property.
		/// </summary>
		public double NominalValueBuy
		{
			get
			{
				return _model.NominalValueBuy;
			}
		}

		/// <summary>
		/// NominalValueSell property.
		/// </summary>
		public double NominalValueSell
		{
			get
			{
				return _model.NominalValueSell;
			}
		}

		/// <summary>
		/// Price value for one tick.
		/// </summary>
		public double CurrencyPerTickValue
		{
			get
			{
				return _model.CurrencyPerTickValue;
			}
		}

		/// <summary>
		/// Instrument property.
		/// </summary>
		public InstrumentData Instrument
		{
			get
			{
				return _model.Instrument;
			}
		}

		/// <summary>
		/// TradeSubType property.
		/// </summary>
		public TradeSubTypes TradeSubType
		{
			get
			{
				return _model.TradeSubType;
			}
		}

		/// <summary>
		/// Tells whether the specified order type is supported.
		/// </summary>
		public bool IsSupportedOrderType(OrderType orderType)
		{
			return _model.IsSupportedOrderType(orderType);
		}

        /// <summary>
        /// Indicates whether to show NominalValueBuy and NominalValueSell
        /// </summary>
        public bool ShowBidAskNominalValues { get; set; }

		/// <summary>
		/// Net position.
		/// </summary>
		public double NetPosition
		{
			get
			{
				// NaN rather than 0 marks missing data, so a genuinely flat position of 0 can
				// still be told apart from no data.
				if (_model.NetPosition == null || _model.NetPosition == null)
				{
					return Double.NaN;
				}
				return _model.NetPosition.Overall;
			}
		}

		/// <summary>
		/// Value indicating amount to cover.
		/// </summary>
		public double ToCover
		{
			get
			{
				double toCover;
				// If the net orders info, its NetOrders or the net position is missing, the result
				// is NaN.
				if (_model.NetOrdersInfo == null || _model.NetOrdersInfo.NetOrders == null || _model.NetPosition == null)
				{
					toCover = Double.NaN;
				}
				else
				{
					// Example: NetOrders.ToCover of -300 and an overall position of 1000 give 700.
					toCover = _model.NetOrdersInfo.NetOrders.ToCover + _model.NetPosition.Overall;
				}
				return toCover;
			}
		}

		/// <summary>
		/// Value indicating whether amount summary should be shown.
		/// </summary>
		public bool IsVisibleSummary
		{
			get
			{
				// This is true only in Mode2, which needs the advanced config flag and an FX-only
				// instrument type.
				return AdvancedAmountSelectorMode == AdvancedAmountSelectorMode.Mode2;
			}
		}

		/// <summary>
		/// Amount selector mode.
		/// </summary>
		public AdvancedAmountSelectorMode AdvancedAmountSelectorMode
		{
			get
			{
				return _advancedAmountSelectorMode;
			}
			set
			{
				// Setting the same mode again raises nothing.
				if (_advancedAmountSelectorMode != value)
				{
					_advancedAmountSelectorMode = value;
					OnPropertyChanged("AmountSelectorMode");
				}
			}
		}

		/// <summary>
		/// Disposable
		/// </summary>
		public void Dispose()
		{
			// The null check makes a second Dispose a no-op.
			if (_model != null)
			{
				_model.PropertyChanged -= Model_PropertyChanged;
				_model = null;
			}
		}

		/// <summary>
		/// Gets AmountFormatMode corresponding to instrument
		/// </summary>
		private static AdvancedAmountSelectorMode GetAmountFormatMode(InstrumentData instrument, int configMode)
		{
			// A null instrument always gives Mode1. The config flag must be fully set in
			// configMode, and the instrument type must be a subset of the FX mask.
			if (instrument != null && (configMode & (int)ModuleConfigMode.Advanced) == (int)ModuleConfigMode.Advanced && (instrument.Type & AdvancedModeInstrumentTypes) == instrument.Type)
			{
				return AdvancedAmountSelectorMode.Mode2;
			}
			else
			{
				return AdvancedAmountSelectorMode.Mode1;
			}
		}

		/// <summary>
		/// Listens to the model's change and raises event
		/// </summary>
		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the names listed here are forwarded, each under the model's own name; any other
			// model change is dropped.
			switch (e.PropertyName)
			{
				case "Amount":
				case "AmountValue":
				case "AmountValueFormat":
				case "SupportedAmountValueFormats":
				case "PriceData":
				case "NetPosition":
				case "NetOrders":
					OnPropertyChanged(e.PropertyName);
					break;
				case "Instrument":
					// The mode is updated, raising its own event, before "Instrument" is raised,
					// so handlers of "Instrument" already read the new mode.
					AdvancedAmountSelectorMode = GetAmountFormatMode(_model.Instrument, _model.ConfigMode);
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}
	}
}
