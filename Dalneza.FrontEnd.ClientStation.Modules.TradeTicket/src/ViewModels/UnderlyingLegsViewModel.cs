/*
 * Shows the underlying legs of a combination instrument held in an IUnderlyingLegsModel, both as a
 * multi-line text summary and as rows in a grid view model. A change to the model's Amount,
 * BuySell or Instrument rebuilds both from the instrument's legs, recomputes visibility and raises
 * one AllProperties notification. A locale change rebuilds them too, so amounts are reformatted.
 * Each leg's side and quantity follow the order's side and amount, and its contract text comes
 * from the instrument handler. Other model property names are not forwarded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class UnderlyingLegsViewModel : ViewModelBase, IUnderlyingLegsViewModel
    {
        private readonly IUnderlyingLegsModel _model;
        private readonly IInstrumentHandler _instrumentHandler;
        private readonly IFormatting _formatting;

        /// <summary>
        /// Set by SetVisibility and true only for a combination instrument.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Built by UpdateUnderlyingLegsInformation, and null until the first rebuild because the
        /// constructor computes only visibility.
        /// </summary>
        private string _summary;
        private readonly IUnderlyingLegsGridViewModel _gridViewModel;

        public UnderlyingLegsViewModel(
            IInstrumentHandler instrumentHandler,
            IUnderlyingLegsModel model,
            IFormatting formatting,
            IUnderlyingLegsGridViewModel gridViewModel)
        {
            if (instrumentHandler == null) throw new ArgumentNullException("instrumentHandler");
            if (model == null) throw new ArgumentNullException("model");
            if (formatting == null) throw new ArgumentNullException("formatting");
            if (gridViewModel == null) throw new ArgumentNullException("gridViewModel");

            _formatting = formatting;
            _instrumentHandler = instrumentHandler;
            _gridViewModel = gridViewModel;

            _model = model;
            _model.PropertyChanged += ModelPropertyChanged;
            _model.LocaleChanged += ModelLocaleChanged;
            SetVisibility();
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            protected set
            {
                // Raises IsVisible on every set, whether or not the value changed.
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool HasUnderlyingLegs
        { 
            get
            {
                // Checks the instrument first, so a missing instrument gives false instead of a
                // null dereference.
                return ValidInstrument && _model.Instrument.HasUnderlyingLegs;
            }
        }

        public string Summary
        {
            get { return _summary; }
            private set
            {
                if (_summary != value)
                {
                    _summary = value;
                    OnPropertyChanged(SummaryProperty);
                }
            }
        }

        public IUnderlyingLegsGridViewModel GridViewModel { get { return _gridViewModel; } }

        public IStrategyDefinition UnderlyingLegs
        {
            get
            {
                // StrategyDefinition.Empty stands in when there are no legs, so callers get a
                // definition rather than null.
                return !HasUnderlyingLegs ? StrategyDefinition.Empty : _model.Instrument.UnderlyingLegs;
            }
        }

        private bool ValidInstrument
        {
            get { return _model.Instrument != null; }
        }

        private void SetVisibility()
        {
            // A null instrument short-circuits before the cast. The cast to the concrete
            // Instrument type throws InvalidCastException for any other implementation.
            IsVisible = ValidInstrument && ((Instrument)_model.Instrument).Type == InstrumentTypes.Combination;
        }

        private void UpdateUnderlyingLegsInformation()
        {
            // Without an instrument, only the summary is cleared and the grid data is not touched.
            if (!ValidInstrument)
            {
                Summary = String.Empty;
                return;
            }

            if (HasUnderlyingLegs)
            {
                var legsInfoBuilder = new StringBuilder();

                var legsInfo = new List<UnderlyingLegsInfo>();
                // Row keys count from 0 in leg order and, together with LegNumber, form the row
                // identity used by UnderlyingLegsInfo.Equals.
                var rowKey = 0;

                foreach (var strategyLeg in _model.Instrument.UnderlyingLegs.Legs)
                {
                    var leg = (StrategyLeg) strategyLeg;
                    // The leg ratio times the order amount is truncated toward zero by the long
                    // cast. A ratio of 2 with an amount of 5 gives 10, and a ratio of 0.5 with an
                    // amount of 3 gives 1.
                    var quantity = (long) (leg.Quantity * _model.Amount);
                    // The side is derived from the primary order's side, so changing the order's
                    // BuySell changes the leg sides on the next rebuild.
                    var buySell = leg.GetResultingBuySellType(_model.PrimaryOrderBuySell);
                    var instrument = _instrumentHandler.GetInstrument(leg.Uic, leg.InstrumentType);
                    var contractDescription = instrument.Description;

                    // An empty or null description falls back to the instrument Symbol, which also
                    // needs the concrete Instrument type.
                    if (string.IsNullOrEmpty(contractDescription))
                    {
                        contractDescription = ((Instrument)instrument).Symbol;
                    }
                    
                    // Each line reads like "#2: side formatted-quantity contract", with the amount
                    // formatted by IFormatting.
                    legsInfoBuilder.Append(string.Format("#{0}: {1} {2} {3}", leg.Number, buySell, _formatting.FormatAmount(quantity), contractDescription));
                    legsInfoBuilder.Append(Environment.NewLine);

                    var info = new UnderlyingLegsInfo
                    {
                        RowKey = rowKey++,
                        LegNumber = leg.Number,
                        BuySell = buySell,
                        Quantity = quantity,
                        Contract = contractDescription,
                        Type = leg.InstrumentType
                    };
                    
                    legsInfo.Add(info);
                }

                // The summary and grid rows are replaced together, after all legs are processed.
                Summary = legsInfoBuilder.ToString();
                GridViewModel.DataSource = legsInfo;
            }
            else
                Summary = "No underlying legs...";
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Amount":
                case "BuySell":
                case "Instrument":
                    // The summary and grid are rebuilt before visibility, then the single
                    // AllProperties name stands in for every property instead of one event per
                    // property.
                    UpdateUnderlyingLegsInformation();
                    SetVisibility();
                    OnPropertyChanged(AllProperties);
                    break;
            }
        }

        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            // Rebuilds the summary and rows so quantities use the new locale's formatting, since
            // visibility does not depend on locale.
            UpdateUnderlyingLegsInformation();
        }

        public void Dispose()
        {
            if (_model != null)
            {
                _model.PropertyChanged -= ModelPropertyChanged;
                _model.LocaleChanged -= ModelLocaleChanged;
            }
        }

        internal const string SummaryProperty = "Summary";
        internal const string UnderlyingLegsProperty = "UnderlyingLegs";
        /// <summary>
        /// Raised as one notification after a rebuild, so listeners must treat it as a refresh of
        /// all properties.
        /// </summary>
        internal const string AllProperties = "AllProperties";

        #region Nested types

        /// <summary>
        /// Grid view model whose rows are UnderlyingLegsInfo objects.
        /// </summary>
        public class UnderlyingLegsGridViewModel : ObjectViewModel<UnderlyingLegsInfo>, IUnderlyingLegsGridViewModel
        {
        }

        public class UnderlyingLegsInfo : IEquatable<UnderlyingLegsInfo>
        {
            public int RowKey { get; set; }
            public int LegNumber { get; set; }
            public BuySellType BuySell { get; set; }
            public double Quantity { get; set; }
            public string Contract { get; set; }
            public InstrumentTypes Type { get; set; }
            #region IEquatable<UnderlyingLegsInfo> Members

            public bool Equals(UnderlyingLegsInfo other)
            {
                // Identity is RowKey plus LegNumber only, and side, quantity, contract and type
                // are ignored, so a row whose quantity changed still compares equal.
                return other != null
                    && RowKey == other.RowKey && LegNumber == other.LegNumber;
            }

            #endregion
        }
               
        public interface IUnderlyingLegsGridViewModel : IGridViewModel
        {
            /// <summary>
            /// Set to the list of UnderlyingLegsInfo rows built on each rebuild that finds legs.
            /// </summary>
            IEnumerable DataSource { get; set; }

        }

        #endregion
    }
}
