/*
 * Exposes the stop and limit orders attached to a trade ticket as bindable properties, mostly by
 * forwarding reads and writes to the injected model. Initialize subscribes ModelPropertyChanged to
 * the model, which rebuilds the affected order's summary texts and then re-raises change
 * notifications so bindings refresh. The four summary strings are the only state held here, and
 * they are rebuilt by UpdateStopDetailsPanelValues or UpdateLimitDetailsPanelValues from the
 * model's price, base price, percentage and points values. Dispose removes the handler that
 * Initialize added, so the two calls belong together.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
public class RelatedOrdersViewModel : ViewModelBase, IRelatedOrdersViewModel, IDisposable, INotifyPropertyChanged
{
	private readonly IRelatedOrdersModel _model;

	private readonly IFormatting _formatting;

	private const string Placeholder = "-";

	/// <summary>
	/// Cached summary texts are written only through the private property setters, so each change
	/// raises PropertyChanged. They stay null until the first update runs.
	/// </summary>
	private string _stopOrderSummaryPrefix;

	private string _stopOrderSummarySuffix;

	private string _limitOrderSummaryPrefix;

	private string _limitOrderSummarySuffix;

	public const string StopOrderSummaryPrefixProperty = "StopOrderSummaryPrefix";

	public const string StopOrderSummarySuffixProperty = "StopOrderSummarySuffix";

	public const string LimitOrderSummaryPrefixProperty = "LimitOrderSummaryPrefix";

	public const string LimitOrderSummarySuffixProperty = "LimitOrderSummarySuffix";

	public const string CanModifyLimitOrderProperty = "CanModifyLimitOrder";

	public const string CanModifyStopOrderProperty = "CanModifyStopOrder";

	public bool IsVisible => _model.IsVisible;

    public IValidator? StopValidator => _model.StopValidator;

    public IValidator? LimitValidator => _model.LimitValidator;

    /// <summary>
    /// True only when an instrument is present and its Type value shares at least one bit with the
    /// 0x40050 mask.
    /// </summary>
    public bool ShouldMapAmountValidation => Instrument != (InstrumentData)null && ((int)Instrument.Type & 0x40050) != 0;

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

	public InstrumentData Instrument
	{
		get
		{
			if (_model == null)
			{
				return null;
			}
			return _model.Instrument;
		}
	}

	public OrderType[] SupportedStopOrderTypes => _model.SupportedStopOrderTypes;

	public bool LimitOrderActive
	{
		get
		{
			return _model.LimitOrderActive;
		}
		set
		{
			_model.LimitOrderActive = value;
		}
	}

	public bool StopOrderActive
	{
		get
		{
			return _model.StopOrderActive;
		}
		set
		{
			_model.StopOrderActive = value;
		}
	}

	public OrderType StopOrderType
	{
		get
		{
			return _model.StopOrderType;
		}
		set
		{
			_model.StopOrderType = value;
		}
	}

	public double TrailingStep
	{
		get
		{
			double trailingStep = _model.TrailingStep;
			// Both NaN and the auto-suggest marker value are returned as NaN, so the view sees a
			// single "no value" state. The setter forwards values unchanged.
			if (PriceHelper.IsNaNOrAutoSuggestPriceValue(trailingStep))
			{
				return double.NaN;
			}
			return trailingStep;
		}
		set
		{
			_model.TrailingStep = value;
		}
	}

	/// <summary>
	/// Trailing steps are measured against the model's stop price, so this returns StopPrice rather
	/// than a separate value.
	/// </summary>
	public double TrailingStepBasePrice
	{
		get
		{
			if (_model == null)
			{
				return double.NaN;
			}
			return _model.StopPrice;
		}
	}

	public bool TrailingStepEnabled => TradeHelper.IsTrailingStopOrder(StopOrderType);

	public double StopLimit
	{
		get
		{
			return _model.StopLimitPrice;
		}
		set
		{
			_model.StopLimitPrice = value;
		}
	}

	public bool StopLimitEnabled => StopOrderType == OrderType.StopLimit;

	public double LimitPriceValue => _model.LimitPriceValue;

	public double LimitPriceValueMaximum => _model.LimitPriceValueMaximum;

	public double StopPriceValueMaximum => _model.StopPriceValueMaximum;

	/// <summary>
	/// Format flags apply only when the value is entered as a plain price. Percentage or points
	/// formats get None, as GetPriceFormatFlags shows.
	/// </summary>
	public PriceFormatFlags LimitPriceFormatFlags => GetPriceFormatFlags(LimitPriceValueFormat);

	public int LimitDecimals => PriceValueFormatHelper.GetDecimals(Instrument, LimitPriceValueFormat);

	public int LimitDisplayDecimals => PriceValueFormatHelper.GetDisplayDecimals(Instrument, LimitPriceValueFormat);

	public double StopPriceValue => _model.StopPriceValue;

	public PriceFormatFlags StopPriceFormatFlags => GetPriceFormatFlags(StopPriceValueFormat);

	public string StopOrderSummaryPrefix
	{
		get
		{
			return _stopOrderSummaryPrefix;
		}
		private set
		{
			_stopOrderSummaryPrefix = value;
			OnPropertyChanged("StopOrderSummaryPrefix");
		}
	}

	public string StopOrderSummarySuffix
	{
		get
		{
			return _stopOrderSummarySuffix;
		}
		private set
		{
			_stopOrderSummarySuffix = value;
			OnPropertyChanged("StopOrderSummarySuffix");
		}
	}

	public string LimitOrderSummaryPrefix
	{
		get
		{
			return _limitOrderSummaryPrefix;
		}
		private set
		{
			_limitOrderSummaryPrefix = value;
			OnPropertyChanged("LimitOrderSummaryPrefix");
		}
	}

	public string LimitOrderSummarySuffix
	{
		get
		{
			return _limitOrderSummarySuffix;
		}
		private set
		{
			_limitOrderSummarySuffix = value;
			OnPropertyChanged("LimitOrderSummarySuffix");
		}
	}

	public PriceValueFormat StopPriceValueFormat
	{
		get
		{
			return _model.StopPriceValueFormat;
		}
		set
		{
			_model.StopPriceValueFormat = value;
		}
	}

	public PriceValueFormat PreferredStopPriceValueFormat => _model.PreferredStopPriceValueFormat;

	public ITickSizeScheme StopTickSizeScheme => _model.StopTickSizeScheme;

	public ITickSizeScheme LimitTickSizeScheme => _model.LimitTickSizeScheme;

	public int StopDecimals => PriceValueFormatHelper.GetDecimals(Instrument, StopPriceValueFormat);

	public int StopDisplayDecimals => PriceValueFormatHelper.GetDisplayDecimals(Instrument, StopPriceValueFormat);

	public double StopPriceIncrement => _model.StopPriceIncrement;

	public double LimitPriceIncrement => _model.LimitPriceIncrement;

	public PriceValueFormat LimitPriceValueFormat
	{
		get
		{
			return _model.LimitPriceValueFormat;
		}
		set
		{
			_model.LimitPriceValueFormat = value;
		}
	}

	/// <summary>
	/// The panel is shown only when the limit order is active and can be modified, and at least one
	/// summary text is non-empty. For example, an empty prefix with a null suffix gives false.
	/// </summary>
	public bool LimitDetailsPanelVisible
	{
		get
		{
			if (LimitOrderActive && CanModifyLimitOrder)
			{
				if (string.IsNullOrEmpty(LimitOrderSummaryPrefix))
				{
					return !string.IsNullOrEmpty(LimitOrderSummarySuffix);
				}
				return true;
			}
			return false;
		}
	}

	public bool StopDetailsPanelVisible
	{
		get
		{
			if (StopOrderActive && CanModifyStopOrder)
			{
				if (string.IsNullOrEmpty(StopOrderSummaryPrefix))
				{
					return !string.IsNullOrEmpty(StopOrderSummarySuffix);
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Enabled stop orders can always be modified. When they are disabled, an existing stop order
	/// that is being edited can still be modified.
	/// </summary>
	public bool CanModifyStopOrder
	{
		get
		{
			if (!_model.StopOrdersEnabled)
			{
				return _model.IsEditingStopOrder;
			}
			return true;
		}
	}

	public bool CanModifyLimitOrder
	{
		get
		{
			if (!_model.LimitOrdersEnabled)
			{
				return _model.IsEditingLimitOrder;
			}
			return true;
		}
	}

	/// <summary>
	/// These panels use the same active-and-modifiable rule as the details panels, and also require
	/// the matching stop order type.
	/// </summary>
	public bool TrailingStepPanelVisible => TrailingStepEnabled && StopOrderActive && CanModifyStopOrder;

	public bool StopLimitPanelVisible => StopLimitEnabled && StopOrderActive && CanModifyStopOrder;

	public PriceValueFormat[] SupportedStopPriceValueFormats => _model.SupportedStopPriceValueFormats;

	public PriceValueFormat[] SupportedLimitPriceValueFormats => _model.SupportedLimitPriceValueFormats;

    /// <summary>
    /// Only stores the dependencies. Nothing reacts to model changes until Initialize is called.
    /// </summary>
    public RelatedOrdersViewModel(IRelatedOrdersModel model, IFormatting formatting)
	{
		if (model == null)
		{
			throw new ArgumentNullException("model");
		}
		if (formatting == null)
		{
			throw new ArgumentNullException("formatting");
		}
		_model = model;
		_formatting = formatting;
	}

	public void Initialize()
	{
		_model.PropertyChanged += ModelPropertyChanged;
	}

	/// <summary>
	/// Drops a zero that arrives while no current price exists. For example, (0.0, NaN) is ignored,
	/// while (0.0, 1.25) and (1.3, NaN) are passed on.
	/// </summary>
	private bool ShouldIgnorePriceUpdate(double newValue, double currentValue)
	{
		if (newValue == 0.0)
		{
			return double.IsNaN(currentValue);
		}
		return false;
	}

	/// <summary>
	/// The check is made against the model's LimitPrice, not LimitPriceValue, before the value and
	/// the user flag are forwarded.
	/// </summary>
	public void SetLimitPriceValue(double value, bool priceSetByUser)
	{
		if (!ShouldIgnorePriceUpdate(value, _model.LimitPrice))
		{
			_model.SetLimitPriceValue(value, priceSetByUser);
		}
	}

	private string GetOrderSummaryPrefix(double value)
	{
		// Uses "-" when there is no instrument or the value is negative. A NaN value is not
		// negative, so it still goes to FormatOrderPrice.
		string text = ((_model.Instrument == (InstrumentData)null || value < 0.0) ? "-" : _formatting.FormatOrderPrice(value, _model.Instrument));
		return _formatting.Format(Strings.OrderSummaryPrice1, text);
	}

	private string GetOrderSummarySuffix(double value, double displayPercent, double displayPipsOrTicks, OrderType orderType, bool pipsOrTicksAreExactMatch)
	{
		// Returns null unless an instrument exists, the value is not negative, the base price is
		// non-zero, and both display numbers are finite. A NaN order price fails the value >= 0.0
		// test, so it also yields null.
		if (_model.Instrument != (InstrumentData)null && value >= 0.0 && _model.GetBasePrice() != 0.0 && !double.IsNaN(displayPipsOrTicks) && !double.IsInfinity(displayPipsOrTicks) && !double.IsNaN(displayPercent) && !double.IsInfinity(displayPercent))
		{
			string text = _formatting.FormatPercent(displayPercent, false);
			// Pips or ticks wording is used when the instrument type shares a bit with the 0x3E007
			// mask or the order is trailing. Otherwise only the percentage is shown, and the exact
			// or approximate template is chosen by pipsOrTicksAreExactMatch.
			if (((int)_model.Instrument.Type & 0x3E007) != 0 || TradeHelper.IsTrailingStopOrder(orderType))
			{
				string pipsOrTicksLabelText = StringHelper.GetPipsOrTicksLabelText(_model.Instrument);
				if (pipsOrTicksAreExactMatch)
				{
					return _formatting.Format(Strings.OrderSummarySuffixPercentagePips3, displayPipsOrTicks, pipsOrTicksLabelText, text);
				}
				return _formatting.Format(Strings.OrderSummarySuffixPercentageApproxPips3, displayPipsOrTicks, pipsOrTicksLabelText, text);
			}
			return _formatting.Format(Strings.OrderSummarySuffixPercentage1, text);
		}
		return null;
	}

	public void SetStopPriceValue(double value, bool priceSetByUser)
	{
		if (!ShouldIgnorePriceUpdate(value, _model.StopPrice))
		{
			_model.SetStopPriceValue(value, priceSetByUser);
		}
	}

	private PriceFormatFlags GetPriceFormatFlags(PriceValueFormat format)
	{
		if (format != PriceValueFormat.Price)
		{
			return PriceFormatFlags.None;
		}
		return _model.PriceFormatFlags;
	}

	/// <summary>
	/// Price, format and enabled changes rebuild the summaries before notifying, so a binding that
	/// reacts to the notification reads the new text. Enabled changes are re-raised under the
	/// CanModify names that this view model exposes. Names in the last group pass through
	/// unchanged, and any other name is ignored.
	/// </summary>
	private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
		case "LimitPriceValue":
			UpdateLimitDetailsPanelValues();
			OnPropertyChanged(e.PropertyName);
			break;
		case "LimitPriceValueFormat":
			UpdateLimitDetailsPanelValues();
			OnPropertyChanged(e.PropertyName);
			break;
		case "LimitOrdersEnabled":
			UpdateLimitDetailsPanelValues();
			OnPropertyChanged("CanModifyLimitOrder");
			break;
		case "StopPriceValue":
			UpdateStopDetailsPanelValues();
			OnPropertyChanged(e.PropertyName);
			break;
		case "StopPriceValueFormat":
			UpdateStopDetailsPanelValues();
			OnPropertyChanged(e.PropertyName);
			break;
		case "StopOrdersEnabled":
			UpdateStopDetailsPanelValues();
			OnPropertyChanged("CanModifyStopOrder");
			break;
		// The primary price moves the base price, so both summaries are rebuilt. No notification
		// is raised under this name.
		case "PrimaryPrice":
			UpdateStopDetailsPanelValues();
			UpdateLimitDetailsPanelValues();
			break;
		case "Locale":
		case "IsCollapsed":
		case "IsVisible":
		case "ValidationProvider":
		case "SupportedStopPriceValueFormats":
		case "SupportedLimitPriceValueFormats":
		case "SupportedStopOrderTypes":
		case "LimitActive":
		case "StopActive":
		case "StopIncrement":
		case "LimitIncrement":
		case "StopOrderType":
		case "StopLimit":
		case "TrailingStep":
		case "ShouldMapAmountValidation":
			OnPropertyChanged(e.PropertyName);
			break;
		}
	}

	private void UpdateStopDetailsPanelValues()
	{
		// Summaries are rebuilt when a stop price exists, or when the base price is also NaN. Only
		// a NaN stop price combined with a real base price clears both texts to empty.
		if (!double.IsNaN(_model.StopPrice) || double.IsNaN(_model.GetBasePrice()))
		{
			double stopPriceValue = _model.GetStopPriceValue(PriceValueFormat.Percentage);
			double stopPriceValue2 = _model.GetStopPriceValue(PriceValueFormat.Points);
			StopOrderSummaryPrefix = GetOrderSummaryPrefix(_model.StopPrice);
			double basePrice = _model.GetBasePrice();
			double tickSize = PriceValueFormatHelper.GetTickSize(_model.Instrument, basePrice);
			// Checks whether stop + points × tick reproduces the base price within AlmostEqual2's
			// tolerance. For example, with base 1.1050, stop 1.1000, tick 0.0001 and points 50,
			// the result is 1.1050, a match, so the exact template is used. A rounded points value
			// fails the check and selects the approximate template.
			bool pipsOrTicksAreExactMatch = MathHelper.AlmostEqual2(basePrice, _model.StopPrice + stopPriceValue2 * tickSize, 1000);
			StopOrderSummarySuffix = GetOrderSummarySuffix(_model.StopPrice, stopPriceValue, stopPriceValue2, StopOrderType, pipsOrTicksAreExactMatch);
		}
		else
		{
			StopOrderSummaryPrefix = string.Empty;
			StopOrderSummarySuffix = string.Empty;
		}
	}

	private void UpdateLimitDetailsPanelValues()
	{
		// Uses the same NaN rule as the stop summary, applied to LimitPrice.
		if (!double.IsNaN(_model.LimitPrice) || double.IsNaN(_model.GetBasePrice()))
		{
			double limitPriceValue = _model.GetLimitPriceValue(PriceValueFormat.Percentage);
			double limitPriceValue2 = _model.GetLimitPriceValue(PriceValueFormat.Points);
			LimitOrderSummaryPrefix = GetOrderSummaryPrefix(_model.LimitPrice);
			double basePrice = _model.GetBasePrice();
			double tickSize = PriceValueFormatHelper.GetTickSize(_model.Instrument, basePrice);
			// The limit check subtracts, so the base price must equal limit − points × tick. For
			// example, with limit 1.1050, tick 0.0001 and points 50, the result is 1.1000.
			bool pipsOrTicksAreExactMatch = MathHelper.AlmostEqual2(basePrice, _model.LimitPrice - limitPriceValue2 * tickSize, 1000);
			// Passes OrderType.Limit, which is never trailing. For limits, pips wording therefore
			// depends only on the instrument mask.
			LimitOrderSummarySuffix = GetOrderSummarySuffix(_model.LimitPrice, limitPriceValue, limitPriceValue2, OrderType.Limit, pipsOrTicksAreExactMatch);
		}
		else
		{
			LimitOrderSummaryPrefix = string.Empty;
			LimitOrderSummarySuffix = string.Empty;
		}
	}

	/// <summary>
	/// Removes the handler added by Initialize, which stops summary rebuilding and re-raised
	/// notifications.
	/// </summary>
	public void Dispose()
	{
		_model.PropertyChanged -= ModelPropertyChanged;
	}
}
