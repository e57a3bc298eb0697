/*
 * Declares the options board view model contract. It holds a grid of option items addressed by row
 * and column or by contract ID, built by SetLayout from expiry-date and strike-price axes. It also
 * carries trading settings such as amount, account, strategy and instrument, plus scroll position,
 * tile field selection and price invalidation. LayoutChanged and PropertyChanged report changes.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Collections.ObjectModel;
using System.Drawing;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public interface IOptionsBoardViewModel
    {
        bool DisplayPriceMovement { get; set; }
        ReadOnlyCollection<TileField> SelectedTileFields { get; set; }
        IList<TileField> AvailableTileFields { get; }
        IList<TileField> VisibleTileFields { get; }
        
        PutCallType PutCallType { get; }
        double? Amount { get; set; }
        /// <summary>
        /// Non-nullable counterpart of the nullable Amount.
        /// </summary>
        double AmountNotNull { get; }
        double ContractSize { get; set; }
        string AccountId { get; set; }
        ForexOptionStrategyTypes Strategy { get; set; }
        InstrumentTypes InstrumentType { get; }
        DiscreteScalingPanel SizingPanel { get; set; }
        BoardSize BoardSize { get; }
        int FirstDisplayedExpiryDateIndex { get; set; }
        double SpotPrice { get; set; }
        int HighlightedStrikePriceIndex { get; }
        int FirstDisplayedStrikePriceIndex { get; set; }
        IList<double> StrikePriceAxis { get; }
        IList<DateTime> ExpiryDateAxis { get; }
        ButtonValueType ButtonValueType { get; set; }
        InstrumentData Instrument { get; set; }
        string TradeCurrency { get; }
        int Decimals { get; }
        TradingState TradingState { get; set; }
        bool TradingValid { get; set; }
        int ButtonDisplayDecimals { get; }
        bool HasContracts { get; }
        Size TileSize { get; }
        
        IOptionViewModelItem this[int row, int column] { get; }
        IOptionViewModelItem this[int contractId] { get; }
        IOptionViewModelItem GetOptionViewModelItem(NetPositionInfo netPosition);

        void ClearLayout();
        /// <summary>
        /// Takes both axes, the items to place and the fields that tiles may show. Items are passed
        /// as the concrete OptionViewModelItem type rather than the interface.
        /// </summary>
        void SetLayout(IList<DateTime> expiryDateAxis, IList<double> strikePriceAxis, IList<OptionViewModelItem> contracts, IList<TileField> availableFields);
        void SetDataReceivedForLayout();
        void ResetScrollToCenter();
        void ResetScrollToHighlight();
        PriceSubscriptionBounds GetActiveBounds();
        /// <summary>
        /// The flag chooses whether prices of the given type are cleared as well as invalidated.
        /// </summary>
        void InvalidatePrices(PriceType priceType, bool clearPrices);
        void ZeroNetPositions();
        void RefreshAllPriceButtonValues();

        event EventHandler<EventArgs> LayoutChanged;
        /// <summary>
        /// Declared as a member here rather than by inheriting INotifyPropertyChanged, unlike
        /// IOptionViewModelItem.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
