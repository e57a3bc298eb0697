/*
 * Turns trade feed updates into display strings for eight option values and exposes the greeks
 * panel's visible and collapsed flags, which are stored in the module properties. The constructor
 * subscribes to three trade logic events and then calls UpdateSummaries once. Feed updates format
 * each field the update carries. A data update or a price type change calls UpdateSummaries, which
 * blanks all eight strings when the instrument is missing or invalid, or when the trade data is
 * invalid. Every setter raises PropertyChanged only when the value differs, and OptionGreeksArea
 * routes those notifications to its rows.
 */
using System;
using System.ComponentModel;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class OptionGreeksAreaViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Supplies the instrument, the trade data validity flag and the three events this class
        /// reacts to.
        /// </summary>
        private readonly ContractOptionsTradeLogic _tradeLogic;
        /// <summary>
        /// Backing store for both panel flags; no copy is kept here, so the getters read the stored
        /// values directly.
        /// </summary>
        private readonly IProvideAdvancedModuleProperties _moduleProperties;

        /// <summary>
        /// The first UpdateSummaries blanks the strings when there is no usable instrument or trade
        /// data; otherwise they stay null until the first feed update carries them.
        /// </summary>
        public OptionGreeksAreaViewModel(ContractOptionsTradeLogic tradeLogic, IProvideAdvancedModuleProperties moduleProperties)
        {
            _tradeLogic = tradeLogic;
            _moduleProperties = moduleProperties;
            _tradeLogic.PropertyChanged += TradeLogicOnPropertyChanged;
            _tradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
            _tradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            UpdateSummaries();
        }

        /// <summary>
        /// Writing the stored value is skipped on no change, so no PropertyChanged is raised and
        /// OptionGreeksArea leaves Visible as it is.
        /// </summary>
        public bool PanelGreeksVisible
        {
            get
            {
                return this._moduleProperties.PanelGreeksVisible;
            }
            set
            {
                if (this._moduleProperties.PanelGreeksVisible == value)
                    return;

                this._moduleProperties.PanelGreeksVisible = value;
                OnPropertyChanged(nameof(PanelGreeksVisible));
            }
        }

        /// <summary>
        /// OptionGreeksArea writes here when the user collapses or expands; the equality check
        /// stops the echo coming back from its own PropertyChanged handler.
        /// </summary>
        public bool PanelGreeksCollapsed
        {
            get
            {
                return this._moduleProperties.PanelGreeksCollapsed;
            }
            set
            {
                if (this._moduleProperties.PanelGreeksCollapsed == value)
                    return;

                this._moduleProperties.PanelGreeksCollapsed = value;
                OnPropertyChanged(nameof(PanelGreeksCollapsed));
            }
        }

        /// <summary>
        /// Null until the first assignment from UpdateSummaries or a feed update.
        /// </summary>
        private string _greeksVolatilityBid;
        public string GreeksVolatilityBid
        {
            get
            {
                return this._greeksVolatilityBid;
            }
            // Only this class writes the value; string == compares contents, so the same text
            // arriving again raises no PropertyChanged.
            private set
            {
                if (this._greeksVolatilityBid == value)
                    return;

                this._greeksVolatilityBid = value;
                OnPropertyChanged(nameof(GreeksVolatilityBid));
            }
        }

        private string _greeksVolatilityAsk;
        public string GreeksVolatilityAsk
        {
            get
            {
                return this._greeksVolatilityAsk;
            }
            private set
            {
                if (this._greeksVolatilityAsk == value)
                    return;

                this._greeksVolatilityAsk = value;
                OnPropertyChanged(nameof(GreeksVolatilityAsk));
            }
        }

        private string _greeksVolatilityMid;

        public string GreeksVolatilityMid
        {
            get
            {
                return this._greeksVolatilityMid;
            }
            private set
            {
                if (this._greeksVolatilityMid == value)
                    return;

                this._greeksVolatilityMid = value;
                OnPropertyChanged(nameof(GreeksVolatilityMid));
            }
        }

        private string _greeksDeltaMid;
        /// <summary>
        /// Filled with two decimals by TradeLogicTradeFeedUpdate, unlike the other mid greeks,
        /// which use four.
        /// </summary>
        public string GreeksDeltaMid
        {
            get
            {
                return this._greeksDeltaMid;
            }
            private set
            {
                if (this._greeksDeltaMid == value)
                    return;

                this._greeksDeltaMid = value;
                OnPropertyChanged(nameof(GreeksDeltaMid));
            }
        }

        private string _greeksGammaMid;
        public string GreeksGammaMid
        {
            get
            {
                return this._greeksGammaMid;
            }
            private set
            {
                if (this._greeksGammaMid == value)
                    return;

                this._greeksGammaMid = value;
                OnPropertyChanged(nameof(GreeksGammaMid));
            }
        }

        private string _greeksVegaMid;
        public string GreeksVegaMid
        {
            get
            {
                return this._greeksVegaMid;
            }
            private set
            {
                if (this._greeksVegaMid == value)
                    return;

                this._greeksVegaMid = value;
                OnPropertyChanged(nameof(GreeksVegaMid));
            }
        }

        private string _greeksRhoMid;
        public string GreeksRhoMid
        {
            get
            {
                return this._greeksRhoMid;
            }
            private set
            {
                if (this._greeksRhoMid == value)
                    return;

                this._greeksRhoMid = value;
                OnPropertyChanged(nameof(GreeksRhoMid));
            }
        }

        private string _greeksThetaMid;
        public string GreeksThetaMid
        {
            get
            {
                return this._greeksThetaMid;
            }
            private set
            {
                if (this._greeksThetaMid == value)
                    return;

                this._greeksThetaMid = value;
                OnPropertyChanged(nameof(GreeksThetaMid));
            }
        }

        /// <summary>
        /// Only a price type change recomputes the summaries; every other trade logic property is
        /// ignored.
        /// </summary>
        private void TradeLogicOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case ContractOptionsTradeLogic.PropertyNamePriceType:
                    UpdateSummaries();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each field is optional in an update: when GetFieldData returns false, that property
        /// keeps its previous text. A field that is present but invalid, NaN or infinite becomes an
        /// empty string. The three volatility values use FormatPercent with two decimals, delta
        /// uses FormatPrice with two, and gamma, vega, rho and theta use FormatPrice with four. For
        /// example, an update carrying only GreeksDeltaMid changes GreeksDeltaMid and raises one
        /// notification.
        /// </summary>
        private void TradeLogicTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            FeedData greeksValue;
            // The out variable is reused, so each check overwrites the value left by the previous
            // field.
            if (e.GetFieldData(TradeFeedField.GreeksValuePremiumBid, out greeksValue))
                this.GreeksVolatilityBid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPercent(greeksValue.Value, 2, true) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksValuePremiumAsk, out greeksValue))
                this.GreeksVolatilityAsk = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPercent(greeksValue.Value, 2, true) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksValuePremiumMid, out greeksValue))
                this.GreeksVolatilityMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPercent(greeksValue.Value, 2, true) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksDeltaMid, out greeksValue))
                this.GreeksDeltaMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPrice(greeksValue.Value, 2) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksGammaMid, out greeksValue))
                this.GreeksGammaMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPrice(greeksValue.Value, 4) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksVegaMid, out greeksValue))
                this.GreeksVegaMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPrice(greeksValue.Value, 4) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksRhoMid, out greeksValue))
                this.GreeksRhoMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPrice(greeksValue.Value, 4) : string.Empty);

            if (e.GetFieldData(TradeFeedField.GreeksThetaMid, out greeksValue))
                this.GreeksThetaMid = ((greeksValue.IsValid && !double.IsNaN(greeksValue.Value) && !double.IsInfinity(greeksValue.Value)) ? Formatting.FormatPrice(greeksValue.Value, 4) : string.Empty);
        }

        /// <summary>
        /// Any change to the trade data re-checks validity and may clear the shown values.
        /// </summary>
        private void TradeLogicTradeDataUpdated(object sender, EventArgs e)
        {
            UpdateSummaries();
        }

        /// <summary>
        /// With a valid instrument and valid trade data the current strings are left as they are;
        /// they change only through feed updates.
        /// </summary>
        public void UpdateSummaries()
        {
            // The null test comes first so IsValid is never read on a missing instrument.
            if (this._tradeLogic.Instrument != null && this._tradeLogic.Instrument.IsValid)
            {
                // The instrument is usable but the trade data is not, so all eight values are
                // blanked.
                if (!this._tradeLogic.IsTradeDataValid)
                {
                    this.GreeksVolatilityBid = String.Empty;
                    this.GreeksVolatilityAsk = String.Empty;
                    this.GreeksVolatilityMid = String.Empty;
                    this.GreeksDeltaMid = String.Empty;
                    this.GreeksGammaMid = String.Empty;
                    this.GreeksVegaMid = String.Empty;
                    this.GreeksRhoMid = String.Empty;
                    this.GreeksThetaMid = String.Empty;

                    return;
                }
            }
            else
            {
                ResetSummaries();
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged only for values that were not already empty, so
        /// repeated resets raise nothing.
        /// </summary>
        private void ResetSummaries()
        {
            this.GreeksVolatilityBid = String.Empty;
            this.GreeksVolatilityAsk = String.Empty;
            this.GreeksVolatilityMid = String.Empty;
            this.GreeksDeltaMid = String.Empty;
            this.GreeksGammaMid = String.Empty;
            this.GreeksVegaMid = String.Empty;
            this.GreeksRhoMid = String.Empty;
            this.GreeksThetaMid = String.Empty;
        }
    }
}
