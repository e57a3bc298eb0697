/*
 * Declares the contract for one option tile on the options board. It holds a contract ID, its
 * position in the grid as strike-price and expiry-date axis indices, and bid and ask prices with
 * their movements and button values. It also links back to its owning board view model.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public interface IOptionViewModelItem : INotifyPropertyChanged
    {
        int ContractID { get; set; }
        int StrikePriceAxisIndex { get; set; }
        int ExpiryDateAxisIndex { get; set; }
        bool Active { get; set; }

        PriceMovement BidMovement { get; }
        PriceMovement AskMovement { get; }

        double AskPrice { get; }
        double BidPrice { get;  }
        Price AskButtonValue { get; }
        Price BidButtonValue { get; }
        DateTime ExpiryDate { get; set; }
        double StrikePrice { get; set; }
        double BarrierPrice { get; set; }

        IOptionsBoardViewModel ViewModel { get; }

        /// <summary>
        /// Reads or writes the value for one optional tile field, keyed by the TileField enum.
        /// </summary>
        object this[TileField field] { get; set; }

        void SetPriceType(PriceType priceType);
        void SetBidPrice(double bid, PriceType priceType);
        void SetAskPrice(double ask, PriceType priceType);
        void RefreshPriceButtonValues(bool forceNotification);
        void ClearPrices(PriceType priceType);
        ContractParameters CreateContractParameters();
    }
}
