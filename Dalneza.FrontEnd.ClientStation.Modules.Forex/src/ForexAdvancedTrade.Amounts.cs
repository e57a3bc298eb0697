using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// The market trade logic's counterpart of TradeLogicOrders_PropertyChanged: the spot
        /// amount is stored in the module properties and shown in its selector.
        /// </summary>
        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Amount")
            {
                _moduleProperties.Amount = _tradeLogic.Amount;
                amountSpot.Amount = _tradeLogic.Amount;
            }
        }

        private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            // The menu item is shown only while an instrument is selected.
            using (var form = new EditAmountsForm(_tradeLogic.Instrument, _tradeLogic.TradeSubType, _tradeLogic.IsSupportedOrderType))
            {
                form.ShowDialog();
            }
        }
    }
}
