/*
 * Declares the view model of one order leg, exposing its instrument, bid, ask and mid prices,
 * ratio, side choice, formatted description and Greek strings, and a settable command to remove
 * the leg.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Mvvm;

namespace Dalneza.FrontEnd.ClientStation.Modules.OrderLeg
{
    public interface IOrderLegViewModel : IViewModel, IDisposable
    {
        #region implements IOrderLegViewModel

        InstrumentData Instrument { get; set; }
        IPrice AskPrice { get; }
        IPrice BidPrice { get; }
        IPrice MidPrice { get; }
        int Ratio { get; set; }
        ICommand RemoveLegCommand { get; set; }
        #endregion

        /// <summary>
        /// A leg's side is picked directly as an OrderBuySellType from this list, unlike the
        /// order-level view model, which offers SimpleComboItem entries.
        /// </summary>
        IList<OrderBuySellType> SupportedOrderBuySellTypes { get; }

        OrderBuySellType SelectedOrderBuySellType { get; set; }

        string InstrumentDescriptionFormatted { get; }

        string GreekDeltaFormatted { get; }
        string GreekGammaFormatted { get; }
        string GreekThetaFormatted { get; }
        string GreekVegaFormatted { get; }
        string GreekRhoFormatted { get; }

        /// <summary>
        /// Determines whether the argument is OrderLegModel instance.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if item == Model; <c>false</c> otherwise</returns>
        bool IsModelItem(Object item);
    }
}
