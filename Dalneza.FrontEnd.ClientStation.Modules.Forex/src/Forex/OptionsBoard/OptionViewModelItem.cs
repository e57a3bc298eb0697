/*
 * Holds the state of one option tile: current and previous bid and ask prices, the values shown on
 * the bid and ask buttons, and a table of extra tile fields, raising a property-changed
 * notification for each change. Price updates enter through SetBidPrice or SetAskPrice and go
 * through SetPrices, which keeps the replaced price as the previous one and then recomputes the
 * button values. The owning view model decides how a price becomes a button value. The Active flag
 * gates all price updates, and switching it off wipes the prices and fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{

    public class OptionViewModelItem : NotifyPropertyChangedBase, IOptionViewModelItem
    {
        /// <summary>
        /// Built once in the static constructor from the TileField enum names, in the order
        /// Enum.GetValues returns them.
        /// </summary>
        public static readonly ReadOnlyCollection<string> TileFieldNames;
        private bool _active = false;
        private PriceType _priceType;
        private readonly IOptionsBoardViewModel _viewModel;
        /// <summary>
        /// NaN means no price has been received yet; the previous-price fields use it too, so
        /// movement reads None until a second price arrives.
        /// </summary>
        private double _bid = double.NaN;
        private double _ask = double.NaN;
        private double _previousBid = double.NaN;
        private double _previousAsk = double.NaN;
        private double _bidButtonValue = double.NaN;
        private double _askButtonValue = double.NaN;
        /// <summary>
        /// Extra tile data keyed by TileField; a field that was never set reads as null through the
        /// indexer.
        /// </summary>
        private readonly SortedDictionary<TileField, object> _fieldValues = new SortedDictionary<TileField, object>();
        
        static OptionViewModelItem()
        {
            var names = new List<string>();
            Array values = Enum.GetValues(typeof(TileField));
            foreach (object value in values)
            {
                names.Add(value.ToString());
            }
            TileFieldNames = new ReadOnlyCollection<string>(names);
        }

        public OptionViewModelItem(IOptionsBoardViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public int ContractID { get; set; }

        public int StrikePriceAxisIndex { get; set; }

        public int ExpiryDateAxisIndex { get; set; }

        public object this[TileField field]
        {
            get
            {
                object value;
                _fieldValues.TryGetValue(field, out value);
                return value;
            }
            set
            {
                object currentValue;
                _fieldValues.TryGetValue(field, out currentValue);
                // The values are compared by reference, so the notification is skipped only for
                // the same instance or for two nulls.
                if (currentValue == value)
                {
                    return;
                }
                _fieldValues[field] = value;
                // The notification name is the enum member's name, the same text that
                // TileFieldNames holds.
                OnPropertyChanged(field.ToString());
            }
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // Deactivating resets the price type to None and clears all prices and fields
                // except NetPosition.
                if (!value)
                {
                    ClearPrices(PriceType.None);
                }
                OnPropertyChanged("Active");
            }
        }

        public PriceType PriceType
        {
            get { return _priceType; }
        }

        public PriceMovement BidMovement
        {
            get
            {
                return DetermineMovement(_bid, _previousBid);
            }
        }

        public PriceMovement AskMovement
        {
            get
            {
                return DetermineMovement(_ask, _previousAsk);
            }
        }

        public double AskPrice
        {
            get { return _ask; }
        }

        public double BidPrice
        {
            get { return _bid; }
        }

        public void SetPriceType(PriceType priceType)
        {
            // The type is not set while inactive, or while the current type is None, as it is
            // after deactivation; a SetPrices call must set a type first. Both button values are
            // then re-announced without being recomputed.
            if (!_active || _priceType == PriceType.None)
            {
                return;
            }
            _priceType = priceType;
            OnPropertyChanged("BidButtonValue");
            OnPropertyChanged("AskButtonValue");
        }

        public void SetBidPrice(double bid, PriceType priceType)
        {
            SetPrices(bid, _ask, priceType);
        }

        public void SetAskPrice(double ask, PriceType priceType)
        {
            SetPrices(_bid, ask, priceType);
        }

        private void SetPrices(double newBid, double newAsk, PriceType priceType)
        {
            // This is worked out before the Active check, but an inactive item returns without any
            // change.
            bool priceTypeChanging = priceType != _priceType;
            if (!_active)
            {
                return;
            }
            _priceType = priceType;

            // A side is replaced only when it differs beyond the helper's tolerance, so a repeated
            // price keeps its older previous value. Example: bid NaN, then 1.25 (movement None,
            // previous NaN), then 1.30 (previous 1.25, movement Up).
            if (MathHelper.DoublesDiffer(newBid, _bid, 10))
            {
                _previousBid = _bid;
                _bid = newBid;
            }

            if (MathHelper.DoublesDiffer(newAsk, _ask, 10))
            {
                _previousAsk = _ask;
                _ask = newAsk;
            }
            // A change of price type forces the notifications even when the numbers stay the same,
            // because each button Price carries the type.
            RefreshPriceButtonValues(priceTypeChanging);
        }

        /// <summary>
        /// Each side is stored and announced only when its new button value differs or when
        /// forceNotification is true.
        /// </summary>
        public void RefreshPriceButtonValues(bool forceNotification)
        {
            double newBidButtonValue = CalculateButtonValue(_bid);
            bool buttonValueChanged = MathHelper.DoublesDiffer(newBidButtonValue, _bidButtonValue, 10);
            if (buttonValueChanged || forceNotification)
            {
                _bidButtonValue = newBidButtonValue;
                OnPropertyChanged("BidButtonValue");
            }
            double newAskButtonValue = CalculateButtonValue(_ask);
            buttonValueChanged = MathHelper.DoublesDiffer(newAskButtonValue, _askButtonValue, 10);
            if (buttonValueChanged || forceNotification)
            {
                _askButtonValue = newAskButtonValue;
                OnPropertyChanged("AskButtonValue");
            }
        }

        private double CalculateButtonValue(double price)
        {
            // Only Price and Premium are mapped here; any other ButtonValueType throws
            // ArgumentException. Example: with Premium, a price of 0.0125 and an amount of
            // 1,000,000 give 12,500.
            switch (_viewModel.ButtonValueType)
            {
                case ButtonValueType.Price:
                    return price;
                case ButtonValueType.Premium:
                    return  price * _viewModel.AmountNotNull;
                default:
                    throw new ArgumentException("Unknown ButtonValueType");
            }
        }

        public void ClearPrices(PriceType priceType)
        {
            _priceType = priceType;
            // After this reset both movements read None and both button values are NaN.
            _bid = _ask = _previousAsk = _previousBid = _bidButtonValue = _askButtonValue = double.NaN;
            object netPosition;
            // NetPosition survives the clear; if it was missing, the key is written back with a
            // null value.
            _fieldValues.TryGetValue(TileField.NetPosition, out netPosition);
            _fieldValues.Clear();
            _fieldValues[TileField.NetPosition] = netPosition;
            // An empty property name tells listeners that every property may have changed.
            OnPropertyChanged(string.Empty);
        }

        public Price AskButtonValue
        {
            get
            {
                // A new Price is built on each read from the stored button value and the current
                // price type.
                return new Price(_askButtonValue, _priceType, -1);
            }
        }

        public Price BidButtonValue
        {
            get
            {
                return new Price(_bidButtonValue, _priceType, -1);
            }
        }

        public DateTime ExpiryDate { get; set; }

        public double StrikePrice { get; set; }

        public double BarrierPrice { get; set; }

        public IOptionsBoardViewModel ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// The view model supplies the put/call type and the strategy, and the barrier price goes
        /// into LowerBarrier.
        /// </summary>
        public ContractParameters CreateContractParameters()
        {
            return new ContractParameters()
            {
                ContractId = ContractID,
                ExpiryDate = ExpiryDate,
                Strike = StrikePrice,
                LowerBarrier = BarrierPrice,
                PutCallType = ViewModel.PutCallType,
                StrategyType = ViewModel.Strategy
            };
        }

        /// <summary>
        /// Absolute values are compared, so the sign is ignored: going from -1.2 to -1.5 counts as
        /// Up. A missing previous value, or a change within the tolerance, yields None.
        /// </summary>
        private PriceMovement DetermineMovement(double value, double previousValue)
        {
            if (double.IsNaN(previousValue))
            {
                return PriceMovement.None;
            }
            double newValue = Math.Abs(value);
            double oldValue = Math.Abs(previousValue);
            if (!MathHelper.DoublesDiffer(newValue, oldValue, 10))
            {
                return PriceMovement.None;
            }
            if (newValue > oldValue)
            {
                return PriceMovement.Up;
            }
            if (newValue < oldValue)
            {
                return PriceMovement.Down;
            }
            return PriceMovement.None;
        }
    }
}
