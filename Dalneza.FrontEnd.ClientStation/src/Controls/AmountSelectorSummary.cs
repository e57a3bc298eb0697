/*
 * A user control that summarises an order amount for an instrument. It shows a bold prefix of unit
 * name and base-unit amount, then a suffix with currency per tick and tick size. For
 * ValueInInstrumentCurrency a second label adds the nominal value. Each setter stores its value
 * and, only on change, calls UpdateView, which rebuilds every text, so properties can be set in
 * any order. Nothing is updated while Instrument is null or NoInstrument. A currency amount that
 * is not exact at two decimals is shown after ≈ instead of =.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public partial class AmountSelectorSummary : UserControl
	{
		InstrumentData _instrument;
		AmountInputFormat _amountValueFormat;
		double _amountBaseUnits;
		double _amountCurrencyPerTick;
		double _amountOrderNominalValue;
		double _amountNominalValueBuy;
		double _amountNominalValueSell;

		static readonly string SummaryPrefixFormatString = "{0} {1}";
		/// <summary>
		/// {0} is the currency-per-tick text and {1} the tick size in parentheses.
		/// </summary>
		static readonly string BaseUnitsAndCurrencyPerTickEqualsSuffixFormatString = "= {0} ({1})";
		static readonly string BaseUnitsAndCurrencyPerTickApproximatelyEqualsSuffixFormatString = "≈ {0} ({1})";
		static readonly string NominalValueEqualsSuffixFormatString = "= {0}";
		static readonly string NominalValueApproximatelyEqualsSuffixString = "≈ {0}";

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AmountInputFormat AmountValueFormat
		{
			get { return _amountValueFormat; }
			set
			{
				if (_amountValueFormat != value)
				{
					_amountValueFormat = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InstrumentData Instrument
		{
			get { return _instrument; }
			set
			{
				if (_instrument != value)
				{
					_instrument = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double AmountBaseUnits
		{
			get { return _amountBaseUnits; }
			set
			{
				if (_amountBaseUnits != value)
				{
					_amountBaseUnits = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double AmountCurrencyPerTick
		{
			get { return _amountCurrencyPerTick; }
			set
			{
				if (_amountCurrencyPerTick != value)
				{
					_amountCurrencyPerTick = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double AmountOrderNominalValue
		{
			get { return _amountOrderNominalValue; }
			set
			{
				if (_amountOrderNominalValue != value)
				{
					_amountOrderNominalValue = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double AmountNominalValueBuy
		{
			get { return _amountNominalValueBuy; }
			set
			{
				if (_amountNominalValueBuy != value)
				{
					_amountNominalValueBuy = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double AmountNominalValueSell
		{
			get { return _amountNominalValueSell; }
			set
			{
				if (_amountNominalValueSell != value)
				{
					_amountNominalValueSell = value;
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowBidAskNominalValues { get; set; }

		public AmountSelectorSummary()
		{
			InitializeComponent();

			// Assigns the fields directly, bypassing the setters, so no UpdateView runs before an
			// instrument exists.
			ResetAmounts();
		}

		string GetSummaryTooltip()
		{
			// Only the two tick-based formats get a tooltip; every other format gets an empty
			// string.
			if (AmountValueFormat != AmountInputFormat.QtyInTicks && AmountValueFormat != AmountInputFormat.ValueInTicks)
				return string.Empty;

			return String.Format(ClientStation.Strings.TickSize1, GetTickSizeText());
		}

		string GetNominalValueSuffix()
		{
			// Dereferences Instrument; UpdateView calls this only with a real instrument.
			var currency = this.Instrument.Currency;
			if (!ShowBidAskNominalValues)
			{
				var useApproximately = DisplayCurrencyWillBeRounded(AmountOrderNominalValue);
				var formatString = useApproximately ? NominalValueApproximatelyEqualsSuffixString : NominalValueEqualsSuffixFormatString;
				return String.Format(formatString, Formatting.FormatCurrency(AmountOrderNominalValue, currency));
			}
			else
			{
				// If either side needs rounding, both are shown after ≈, sell first, then buy, as
				// "sell / buy".
				var useApproximately = DisplayCurrencyWillBeRounded(AmountNominalValueSell) || DisplayCurrencyWillBeRounded(AmountNominalValueBuy);
				var formatString = useApproximately ? NominalValueApproximatelyEqualsSuffixString : NominalValueEqualsSuffixFormatString;
				return String.Format(formatString, String.Format("{0} / {1}", Formatting.FormatCurrency(AmountNominalValueSell, currency), Formatting.FormatCurrency(AmountNominalValueBuy, currency)));
			}
		}

		string GetBaseUnitsAndCurrencyPerTickSuffix()
		{
			var amountCurrencyPerTickText = String.Format(ClientStation.Strings.AmountCurrencyPerTick1, Formatting.FormatCurrency(AmountCurrencyPerTick, Instrument.Currency));
			var useApproximately = DisplayCurrencyWillBeRounded(AmountCurrencyPerTick);
			var formatString = useApproximately ? BaseUnitsAndCurrencyPerTickApproximatelyEqualsSuffixFormatString : BaseUnitsAndCurrencyPerTickEqualsSuffixFormatString;
			return string.Format(formatString, amountCurrencyPerTickText, GetTickSizeText());
		}

		string GetTickSizeText()
		{
			var tickSize = GetTickSize();
			var decimals = Instrument == null ? 0 : Instrument.Decimals;

			var result = Formatting.FormatPrice(tickSize, decimals, 0);

			return result;
		}

		double GetTickSize()
		{
			var figureSize = Instrument.FigureSize;
			// Takes the outright tick size at price 0 and scales it by FigureSize; for example, a
			// tick of 0.0001 with a figure size of 100 gives 0.01.
			var tickSize = Instrument.GetTickSize(0, TickSizeType.ForceOutright) * figureSize;
			return tickSize;
		}

		/// <summary>
		/// Example: 12.5 rounds to 12.5 and compares equal, so false and "=" is used; 0.125 rounds
		/// to a two-decimal value that differs from it, so true and "≈" is used.
		/// </summary>
		bool DisplayCurrencyWillBeRounded(double value)
		{
			double roundedTo2Decimals = Rounding.RoundToDecimals(value, 2);
			// Compared within AlmostEqual2's tolerance rather than exactly, so tiny binary
			// differences are not treated as rounding.
			var floatingPointComparesEqual = MathHelper.AlmostEqual2(roundedTo2Decimals, value);
			return !floatingPointComparesEqual;
		}

		void ResetAmounts()
		{
			_amountBaseUnits = 0;
			_amountCurrencyPerTick = 0;
			_amountOrderNominalValue = 0;
			_amountNominalValueBuy = 0;
			_amountNominalValueSell = 0;
		}

		void UpdateView()
		{
			// When the instrument is cleared or set to NoInstrument, the labels keep their
			// previous texts.
			if (Instrument != null && Instrument != InstrumentData.NoInstrument)
			{
				var unitsText = UIHelper.GetUnitText(Instrument, string.Empty, LabelFormat.StrippedLabel, false);
				var amountBaseUnitsSummary = String.Format(SummaryPrefixFormatString, unitsText, Formatting.FormatAmount(AmountBaseUnits));
				var baseUnitsAndCurrencyPerTickSummary = GetBaseUnitsAndCurrencyPerTickSuffix();
				// An empty nominal text hides the second label below, so the control shrinks to
				// one line through GrowAndShrink autosizing.
				var nominalValueSummary = _amountValueFormat == AmountInputFormat.ValueInInstrumentCurrency ? GetNominalValueSuffix() : string.Empty;

				// Texts are computed first and layout is suspended, so the autosizing labels
				// reflow once for both changes.
				SuspendLayout();

				labelSummary.Prefix = amountBaseUnitsSummary;
				labelSummary.Suffix = baseUnitsAndCurrencyPerTickSummary;
				
				labelNominalValue.Text = nominalValueSummary;
				labelNominalValue.Visible = !String.IsNullOrEmpty(nominalValueSummary);

				ResumeLayout();
			}
		}
	}
}
