/*
 * Declares what the multi-leg order view binds to. This includes editable order fields, cost,
 * margin, nominal and Greek totals as preformatted strings, and bid, ask and mid prices. It also
 * includes combo selections for duration, order type and buy/sell side, account, allocation key
 * and instrument selector models, one child view model per leg, and the commands for adding legs,
 * placing the order, refreshing margin and drag, copy and paste. Through IModuleViewModel,
 * implementers must also provide Refresh and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Mvvm;
using Dalneza.FrontEnd.ClientStation.Wpf.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public interface IMultiLegOrdersViewModel : IModuleViewModel, IViewModel
    {
        #region implements IMultiLegOrdersViewModel

        string AccountId { get; set; }

        string CostFormatted { get; }
        InstrumentData Instrument { get; set; }

        bool IsDebit { get; }
        bool IsEditing { get; }
        bool IsInPanic { get; }
        string MarginImpactFormatted { get; }
        string NominalValueFormatted { get; }

        double OrderAmount { get; set; }

        double OrderMaxAmount { get; }

        double NetPositionAmount { get; }

        IPrice OrderAskPrice { get; }

        IPrice OrderBidPrice { get; }

        IPrice OrderMidPrice { get; }

        /// <summary>
        /// Duration and order type are chosen as SimpleComboItem entries from
        /// SupportedOrderDurationTypes and SupportedOrderTypes, while the model holds them as
        /// DurationType and OrderType.
        /// </summary>
        SimpleComboItem SelectedOrderDuration { get; set; }

        SimpleComboItem SelectedOrderType { get; set; }

        double OrderPrice { get; set; }

        double OrderPriceMinimum { get; }

        string TotalCostFormatted { get; }

        IEnumerable<SimpleComboItem> SupportedOrderBuySellTypes { get; }
        
        /// <summary>
        /// The order side is likewise a SimpleComboItem taken from SupportedOrderBuySellTypes,
        /// where the model uses BuySellType.
        /// </summary>
        SimpleComboItem SelectedOrderBuySellType { get; set; }

        string GreekDeltaTotalFormatted { get; }
        string GreekGammaTotalFormatted { get; }
        string GreekThetaTotalFormatted { get; }
        string GreekVegaTotalFormatted { get; }
        string GreekRhoTotalFormatted { get; }
        ICommand AllocationKeyEditorCommand { get; set; }
        ICommand AllocationPreviewButtonCommand { get; }
        AllocationKeyInfo SelectedAllocationKey { get; set; }
        #endregion

        /// <summary>
        /// One child view model per leg; as an ObservableCollection, added and removed legs reach
        /// bound views through collection change notifications.
        /// </summary>
        ObservableCollection<IOrderLegViewModel> OrderLegs { get; }

        IEnumerable<SimpleComboItem> SupportedOrderDurationTypes { get; }

        IEnumerable<SimpleComboItem> SupportedOrderTypes { get; }

        IAccountSelectorModel AccountSelectorModel { get; }

        IAllocationKeySelectorModel AllocationKeySelectorModel { get; }

        IInstrumentSelectorModel InstrumentSelectorModel { get; }

        ICommand AddLegCommand { get; set; }

        ICommand PlaceOrderCommand { get; set; }

        ICommand MarginRefreshCommand { get; set; }

        ICommand DropCommand { get; set; }
        ICommand CopyCommand { get; set; }
        ICommand PasteCommand { get; set; }
        IEnumerable<Object> ModuleContextMenuItems { get; }
    }
}
