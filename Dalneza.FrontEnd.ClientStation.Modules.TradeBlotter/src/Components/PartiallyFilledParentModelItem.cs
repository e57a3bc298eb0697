/*
 * A synthetic parent row for a partial-fill group, built from the first fill's trade, instrument
 * and account data under a new key. Amount, TotalCost, ExecutionTime and the price are kept in its
 * own fields, so PartiallyFilledOrdersInfo can update them without changing the original fill.
 */
using Dalneza.Mits2.Communication;
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class PartiallyFilledParentModelItem : TradeBlotterModelItem
    {
        private double _amount;
        private double _totalCost;

        private double _currentOpenPrice;

        public override double Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
            }
        }

        public override double TotalCost
        {
            get
            {
                return _totalCost;
            }
            set
            {
                _totalCost = value;
            }
        }
        /// <summary>
        /// Stores the value that GetPrice returns; PartiallyFilledOrdersInfo sets it to the
        /// weighted average after each fill.
        /// </summary>
        public void SetOpenPrice(double newPrice)
        {
            _currentOpenPrice = newPrice;
        }

        protected override double GetPrice()
        {
            return _currentOpenPrice;
        }

        private DateTime _executionTime;
        public override DateTime ExecutionTime
        {
            get
            {
                return _executionTime;
            }
            set
            {
                _executionTime = value;
            }
        }

        public PartiallyFilledParentModelItem(TradeBlotterModelItem original, string newKey)
            : base(original.TradeInfo, original.InstrumentData, original.OriginalAccount, newKey)
        {
            // These values start equal to the first fill, and later fills change them only through
            // the setters and SetOpenPrice.
            _amount = original.Amount;
            _totalCost = original.TotalCost;
            _currentOpenPrice = original.OpenPrice.Value;
            _executionTime = original.ExecutionTime;
        }
    }
}
