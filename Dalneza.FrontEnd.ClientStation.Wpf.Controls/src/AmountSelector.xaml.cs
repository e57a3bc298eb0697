/*
 * Wraps a hosted amount selector (amountSelector) behind dependency properties for amount,
 * maximum, net position amount, instrument and order type filter. Each property's change callback
 * pushes the new value into the hosted control. Only Amount also flows back: the hosted
 * AmountChanged event writes its value into Amount, which is two-way by default. Handlers are
 * attached in the constructor and removed in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Interop;
using System.Windows.Forms.Integration;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for AmountSelector.xaml
    /// </summary>
    public partial class AmountSelector : UserControl, IDisposable
    {

        #region De-/Constructors

        public AmountSelector()
        {
            InitializeComponent();

            // Subscribed in the constructor, so edits in the hosted control reach Amount from the
            // start, before any binding is set.
            amountSelector.AmountChanged += AmountSelector_AmountChanged;
            amountSelector.AmountSelected += AmountSelector_AmountSelected;
            amountSelector.WpfHost = host;
        }

        /// <summary>
        /// The hosted control is unhooked and disposed only if it is not already disposed, but the
        /// host is disposed on every call.
        /// </summary>
        public void Dispose()
        {
            if (!amountSelector.IsDisposed)
            {
                amountSelector.AmountChanged -= AmountSelector_AmountChanged;
                amountSelector.AmountSelected -= AmountSelector_AmountSelected;
                amountSelector.Dispose();
            }

            host.Dispose();
        }

        #endregion


        #region Public Properties

        #endregion


        #region Amount Property

        /// <summary>
        /// A bound value travels through OnAmountChanged and SetAmount into the hosted control.
        /// User edits come back through AmountSelector_AmountChanged.
        /// </summary>
        public static readonly DependencyProperty AmountProperty =
            DependencyProperty.Register(
                nameof(Amount),
                typeof(double),
                typeof(AmountSelector),
                new FrameworkPropertyMetadata(OnAmountChanged) { BindsTwoWayByDefault = true });

        public double Amount
        {
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }


        private static void OnAmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AmountSelector amtSelector && e.NewValue != e.OldValue)
            {
                amtSelector.SetAmount((double)e.NewValue);
            }
        }

        /// <summary>
        /// MathHelper.DoublesDiffer gates the assignment, so a value that was just read from the
        /// hosted control in AmountSelector_AmountChanged is not assigned back to it.
        /// </summary>
        private void SetAmount(double amount)
        {
            if (MathHelper.DoublesDiffer(amountSelector.Amount, amount))
            {
                amountSelector.Amount = amount;
            }
        }

        /// <summary>
        /// Assigning Amount runs OnAmountChanged, and SetAmount then finds the values equal and
        /// stops there.
        /// </summary>
        private void AmountSelector_AmountChanged(object sender, EventArgs e)
        {
            Amount = amountSelector.Amount;
        }

        private void AmountSelector_AmountSelected(object sender, EventArgs e)
        {
        }

        #endregion


        #region MaxAmount Property

        /// <summary>
        /// Pushed into the hosted Maximum on change. Nothing is written back, despite the two-way
        /// default.
        /// </summary>
        public static readonly DependencyProperty MaxAmountProperty =
         DependencyProperty.Register(
             nameof(MaxAmount),
             typeof(double),
             typeof(AmountSelector),
             new FrameworkPropertyMetadata(OnMaxAmountChanged) { BindsTwoWayByDefault = true });

        public double MaxAmount
        {
            get { return (double)GetValue(MaxAmountProperty); }
            set { SetValue(MaxAmountProperty, value); }
        }

        private static void OnMaxAmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AmountSelector amtSelector && e.NewValue != e.OldValue)
            {
                amtSelector.SetMaxAmount((double)e.NewValue);
            }
        }

        private void SetMaxAmount(double maxAmount)
        {
            amountSelector.Maximum = maxAmount;
        }
        #endregion


        #region NetPositionAmount Property

        /// <summary>
        /// Like MaxAmount, it only flows into the hosted control and nothing reads it back.
        /// </summary>
        public static readonly DependencyProperty NetPositionAmountProperty =
         DependencyProperty.Register(
             nameof(NetPositionAmount),
             typeof(double),
             typeof(AmountSelector),
             new FrameworkPropertyMetadata(OnNetPositionAmountChanged) { BindsTwoWayByDefault = true });

        public double NetPositionAmount
        {
            get { return (double)GetValue(NetPositionAmountProperty); }
            set { SetValue(NetPositionAmountProperty, value); }
        }

        private static void OnNetPositionAmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AmountSelector amtSelector && e.NewValue != e.OldValue)
            {
                amtSelector.SetNetPositionAmount((double)e.NewValue);
            }
        }

        private void SetNetPositionAmount(double netPositionAmount)
        {
            amountSelector.NetPositionAmount = netPositionAmount;
        }
        #endregion


        #region SelectedInstrument Property

        /// <summary>
        /// Registered under the name Instrument (nameof(Instrument)), so XAML and bindings use
        /// Instrument even though the field is named SelectedInstrumentProperty.
        /// </summary>
        public static readonly DependencyProperty SelectedInstrumentProperty =
         DependencyProperty.Register(
             nameof(Instrument),
             typeof(InstrumentData),
             typeof(AmountSelector),
             new FrameworkPropertyMetadata(OnInstrumentChanged) { BindsTwoWayByDefault = true });

        public InstrumentData Instrument
        {
            get { return (InstrumentData)GetValue(SelectedInstrumentProperty); }
            set { SetValue(SelectedInstrumentProperty, value); }
        }

        private static void OnInstrumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-InstrumentData new value is not forwarded, so clearing the binding
            // leaves the hosted control with its previous instrument.
            if (d is AmountSelector amtSelector && e.NewValue != e.OldValue && e.NewValue is InstrumentData inst)
            {
                amtSelector.SetInstrument(inst);
            }
        }

        private void SetInstrument(InstrumentData instrument)
        {
            amountSelector.Instrument = Instrument;
        }
        #endregion


        #region OrderTypefilter Property

        /// <summary>
        /// Holds a delegate, so it is one-way by default and only flows into the hosted control.
        /// </summary>
        public static readonly DependencyProperty OrderTypefilterProperty =
         DependencyProperty.Register(
             nameof(OrderTypefilter),
             typeof(Func<OrderType, bool>),
             typeof(AmountSelector),
             new FrameworkPropertyMetadata(OnOrderTypefilterChanged) { BindsTwoWayByDefault = false });

        public Func<OrderType, bool> OrderTypefilter
        {
            get { return (Func<OrderType, bool>)GetValue(OrderTypefilterProperty); }
            set { SetValue(OrderTypefilterProperty, value); }
        }

        private static void OnOrderTypefilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // As with Instrument, a null filter is not forwarded and the hosted control keeps the
            // last filter it received.
            if (d is AmountSelector amtSelector && e.NewValue != e.OldValue && e.NewValue is Func<OrderType,bool> filter)
            {
                amtSelector.SetOrderTypefilter(filter);
            }
        }

        private void SetOrderTypefilter(Func<OrderType, bool> filter)
        {
            amountSelector.OrderTypefilter = filter;
        }
        #endregion
    }
}
