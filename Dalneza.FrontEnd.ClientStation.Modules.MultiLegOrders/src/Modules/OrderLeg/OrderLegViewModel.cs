/*
 * Presents one order leg's model to the view. Instrument, side and ratio are read from and written
 * straight to the model, and the prices and Greeks are read only. The constructor subscribes to
 * the model's PropertyChanged and TradeFeedUpdate events and relays them as this object's own
 * change notifications. Dispose removes both handlers; until it runs, the model holds a reference
 * to this instance and keeps raising into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Mvvm;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.OrderLeg
{
    /// <summary>
    /// A leg's row in the combination order ticket: its instrument, side, ratio, prices and Greeks
    /// as the view shows them, read from and written to the leg's model.
    /// </summary>
    public class OrderLegViewModel : ViewModelBase, IOrderLegViewModel
    {
        private readonly IOrderLegModel _model;

        public OrderLegViewModel(IOrderLegModel model)
        {
            // Fails before subscribing, so no half-built instance is ever left attached to a
            // model.
            if (model == null)
                throw new ArgumentNullException("model");
            _model = model;
            _model.PropertyChanged += Model_PropertyChanged;
            _model.TradeFeedUpdate += Model_TradeFeedUpdate;
        }

        public InstrumentData Instrument
        {
            get { return _model.InstrumentData; }
            set { _model.InstrumentData = value; }
        }

        public IPrice AskPrice { get { return _model.Ask; } }
        public IPrice BidPrice { get { return _model.Bid; } }
        public IPrice MidPrice { get { return _model.Mid; } }

        public int Ratio
        {
            get { return _model.Ratio; }
            set { _model.Ratio = value; }
        }

        public ICommand RemoveLegCommand { get; set; }

        public IList<OrderBuySellType> SupportedOrderBuySellTypes
        {
            get { return _model.SupportedOrderBuySellTypes; }
        }

        public OrderBuySellType SelectedOrderBuySellType
        {
            get { return _model.BuySell; }
            set { _model.BuySell = value; }
        }

        public string InstrumentDescriptionFormatted
        {
            // Yields an empty string while the instrument is not valid; otherwise the symbol and
            // description joined by one space.
            get { return _model.InstrumentData.IsValid ? _model.InstrumentData.Symbol + " " + _model.InstrumentData.Description : string.Empty; }
        }

        /// <summary>
        /// Delta is passed 2 as the second argument and the other four Greeks are passed 4, so
        /// Delta shows at a coarser precision.
        /// </summary>
        public string GreekDeltaFormatted { get { return Formatting.FormatPrice(_model.GreeksDeltaMid, 2); } }
        public string GreekGammaFormatted { get { return Formatting.FormatPrice(_model.GreeksGammaMid, 4); } }
        public string GreekThetaFormatted { get { return Formatting.FormatPrice(_model.GreeksThetaMid, 4); } }
        public string GreekVegaFormatted { get { return Formatting.FormatPrice(_model.GreeksVegaMid, 4); } }
        public string GreekRhoFormatted { get { return Formatting.FormatPrice(_model.GreeksRhoMid, 4); } }

        /// <summary>
        /// Matches by reference identity, so a different model object with equal values does not
        /// count as this row's model.
        /// </summary>
        public bool IsModelItem(object item)
        {
            return ReferenceEquals(item, _model);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Both the instrument and its formatted description come from InstrumentData, so
                // one model change raises two names.
                case OrderLegSubTradeLogicConsts.PropertyNameInstrumentData:
                    OnPropertyChanged("Instrument");
                    OnPropertyChanged("InstrumentDescriptionFormatted");
                    break;
                case OrderLegSubTradeLogicConsts.PropertyNameBuySell:
                    OnPropertyChanged("SelectedOrderBuySellType");
                    break;
                // These names are forwarded unchanged, so a binding refreshes only if the
                // constant's text equals a property name here.
                case OrderLegSubTradeLogicConsts.PropertyNameRatio:
                case OrderLegSubTradeLogicConsts.PropertyNameAskPrice:
                case OrderLegSubTradeLogicConsts.PropertyNameBidPrice:
                case OrderLegSubTradeLogicConsts.PropertyNameMidPrice:
                case ContractOptionsTradeLogic.PropertyNameSupportedOrderBuySellTypes:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Every trade feed update raises all five Greek texts whatever it carries; the built names
        /// must keep matching the property names.
        /// </summary>
        private void Model_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            foreach (string greek in new[] { "Delta", "Gamma", "Theta", "Vega", "Rho" })
                OnPropertyChanged("Greek" + greek + "Formatted");
        }

        public void Dispose()
        {
            _model.PropertyChanged -= Model_PropertyChanged;
            _model.TradeFeedUpdate -= Model_TradeFeedUpdate;
        }
    }
}
