/*
 * Wraps the priceUpDown control as a WPF control and exposes its price, minimum, rounding,
 * increment and instrument as dependency properties. Values set from WPF reach priceUpDown through
 * property callbacks. priceUpDown's PriceChanged event copies its price back into Price, so the
 * two stay in step in both directions. Setting Price also recomputes IsNegative, and changing
 * Instrument or Increment rebuilds the tick setup. Dispose must be called to detach the event
 * handlers and to release priceUpDown and host.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Mvvm;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for PriceSelector.xaml
	/// </summary>
	public partial class PriceSelector : IDisposable
	{
		#region Constructors

		public PriceSelector()
		{
			// InitializeComponent has to run first because it creates priceUpDown and host from
			// the XAML; before it they are null.
			this.InitializeComponent();

			// hook onto the price events. This is the only way we can really bind to anything
			priceUpDown.PriceChanged += PriceUpDown_PriceChanged;
			priceUpDown.PriceSelected += PriceUpDown_PriceSelected;

			priceUpDown.WpfHost = host;


		}

		#endregion Constructors

		#region IDisposable Members

		public void Dispose()
		{
			// The guard lets Dispose run more than once without detaching or disposing priceUpDown
			// twice. host is disposed on every call.
			if (!priceUpDown.IsDisposed)
			{
				priceUpDown.PriceChanged -= PriceUpDown_PriceChanged;
				priceUpDown.PriceSelected -= PriceUpDown_PriceSelected;
				priceUpDown.Dispose();
			}

			host.Dispose();
		}

		#endregion IDisposable Members

		#region Dependency Properties

		/// <summary>
		/// Uses a coerce callback rather than a changed callback. It binds two-way by default, so a
		/// binding receives prices typed into priceUpDown.
		/// </summary>
		public static readonly DependencyProperty PriceProperty = DependencyProperty.Register(
			"Price",
			typeof(double),
			typeof(PriceSelector),
			new FrameworkPropertyMetadata
			{
				CoerceValueCallback = OnCoerceValue,
				BindsTwoWayByDefault = true,
			});

		// *****************************************************************
		/// <summary>
		/// Get/Set the price
		/// </summary>

		public double Price
		{
			get
			{
				return (double)GetValue(PriceProperty);
			}
			set
			{
				SetValue(PriceProperty, value);
			}
		}

		// *****************************************************************

		private static object OnCoerceValue(DependencyObject d, object baseValue)
		{
			var priceSelector = d as PriceSelector;
			if (priceSelector != null)
			{
				var price = (double)baseValue;
				priceSelector.SetPrice(price);
			}
			return baseValue;
		}

		// *****************************************************************

		private void SetPrice(double price)
		{
			priceUpDown.Price = price;
			// Reads the price back from priceUpDown instead of using the argument, so the value
			// the control holds decides the sign. NaN, the auto-suggest value and zero give null;
			// any other value gives its sign, e.g. -1.5 gives true and 2.0 gives false.
			IsNegative = PriceHelper.IsNaNOrAutoSuggestPriceValue(priceUpDown.Price) || priceUpDown.Price == 0 ? (bool?)null : priceUpDown.Price < 0;
		}

		// *****************************************************************

		private void PriceUpDown_PriceChanged(object sender, EventArgs e)
		{
			// Round trip: this assignment runs OnCoerceValue, which writes the same price back
			// into priceUpDown and refreshes IsNegative.
			Price = priceUpDown.Price;
		}

		private void PriceUpDown_PriceSelected(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Registered under the name "Instrument", which is the name XAML bindings use, not the
		/// field's name.
		/// </summary>
		public static readonly DependencyProperty SelectedInstrumentProperty = DependencyProperty.Register(
			"Instrument",
			typeof(InstrumentData),
			typeof(PriceSelector),
			new FrameworkPropertyMetadata
			{
				PropertyChangedCallback = OnInstrumentChanged,
				BindsTwoWayByDefault = true
			});

		// *****************************************************************
		/// <summary>
		/// Get/Set the selected instrument
		/// </summary>

		public InstrumentData Instrument
		{
			get
			{
				return (InstrumentData)GetValue(SelectedInstrumentProperty);
			}
			set
			{
				SetValue(SelectedInstrumentProperty, value);
			}
		}

		// *****************************************************************

		private static void OnInstrumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var priceSelector = d as PriceSelector;
			// The values are compared by reference on the boxed objects. A change to null does not
			// rebuild the tick setup, so the previous instrument's settings stay on priceUpDown.
			if (priceSelector != null && e.NewValue != e.OldValue && e.NewValue as InstrumentData != null)
			{
				priceSelector.SetupTicksAndTricks();
			}
		}

		/// <summary>
		/// Registered without metadata, so it is null until a price is set. In this class only
		/// SetPrice writes it.
		/// </summary>
		public static readonly DependencyProperty IsNegativeProperty = DependencyProperty.Register(
			"IsNegative",
			typeof(bool?),
			typeof(PriceSelector));

		public bool? IsNegative { get { return (bool?)GetValue(IsNegativeProperty); } set { SetValue(IsNegativeProperty, value); } }

		#region Minimum

		/// <summary>
		/// One-way by default with a default of 0; each change is forwarded to priceUpDown.Minimum.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
			"Minimum",
			typeof(double),
			typeof(PriceSelector),
			new FrameworkPropertyMetadata
			{
				BindsTwoWayByDefault = false,
				DefaultValue = 0d,
				PropertyChangedCallback = OnMinimumChanged
			});

		public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }

		private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var priceSelector = d as PriceSelector;
			if (priceSelector != null && e.NewValue != e.OldValue)
			{
				priceSelector.SetMinimum((double)e.NewValue);
			}
		}

		private void SetMinimum(double minimum)
		{
			priceUpDown.Minimum = minimum;
		}

		#endregion

		#region Use Rounding

		/// <summary>
		/// The default of true is not pushed into priceUpDown by this class, because the callback
		/// fires only when the value changes from it.
		/// </summary>
		public static readonly DependencyProperty UseRoundingProperty = DependencyProperty.Register(
			"UseRounding",
			typeof(bool),
			typeof(PriceSelector),
			new FrameworkPropertyMetadata
			{
				DefaultValue = true,
				PropertyChangedCallback = OnUseRoundingChanged,
				BindsTwoWayByDefault = true
			});

		/// <summary>
		/// Get/Set whether rounding is used
		/// </summary>
		public bool UseRounding { get { return (bool)GetValue(UseRoundingProperty); } set { SetValue(UseRoundingProperty, value); } }

		private static void OnUseRoundingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var priceSelector = dependencyObject as PriceSelector;
			if (priceSelector != null && e.NewValue != e.OldValue)
			{
				// The as cast gives null for anything that is not a boxed bool, and in that case
				// priceUpDown is left as it was.
				var useRounding = e.NewValue as bool?;
				if (useRounding != null)
				{
					priceSelector.SetUseRounding((bool)useRounding);
				}
			}
		}

		private void SetUseRounding(bool value)
		{
			priceUpDown.UseRounding = value;
		}

		#endregion

		#region Increment

		/// <summary>
		/// Null by default. In that case SetupTicksAndTricks leaves priceUpDown's increment as
		/// UIHelper set it.
		/// </summary>
		public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
			"Increment",
			typeof(double?),
			typeof(PriceSelector),
			new FrameworkPropertyMetadata
			{
				BindsTwoWayByDefault = false,
				DefaultValue = null,
				PropertyChangedCallback = OnIncrementChanged
			});


		/// <summary>
		/// Get/Set Increment
		/// </summary>
		public double? Increment { get { return (double?)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }

		private static void OnIncrementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var priceSelector = d as PriceSelector;
			if (priceSelector != null && e.NewValue != e.OldValue)
			{
				priceSelector.SetupTicksAndTricks();
			}
		}

		/// <summary>
		/// Runs on both Instrument and Increment changes. When it is called from an Increment
		/// change, Instrument may still be null.
		/// </summary>
		private void SetupTicksAndTricks()
		{
			UIHelper.SetupPriceUpDownData(priceUpDown, Instrument, true);

			// This runs after UIHelper's setup so that an explicit increment wins: Increment 0.25
			// clears TickSizeScheme and sets priceUpDown.Increment to 0.25. A null or NaN
			// increment keeps whatever UIHelper configured.
			if (Increment != null && !double.IsNaN(Increment.Value))
			{
				priceUpDown.TickSizeScheme = null;
				priceUpDown.Increment = Increment.Value;
			}
		}

		#endregion

		#endregion


	}
}
