/*
 * Supplies cell values for the underlying grid by turning the requested property name into an
 * OptionChainUnderlyingGridColumn and reading the matching field of the model item. Price columns
 * come from InstrumentPrice and the two date columns from InstrumentData.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    public class OptionChainUnderlyingModelItemAccessor : PropertyDescriptorAccessor<OptionChainUnderlyingModelItem>
    {
        public override object GetValueTyped(OptionChainUnderlyingModelItem modelItem, string propertyName)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name not in the
            // enum, so an unknown column fails instead of reaching the base accessor.
            OptionChainUnderlyingGridColumn column = (OptionChainUnderlyingGridColumn)Enum.Parse(typeof(OptionChainUnderlyingGridColumn), propertyName);

            switch (column)
            {
                case OptionChainUnderlyingGridColumn.Key:
                    return modelItem.Key;
                case OptionChainUnderlyingGridColumn.Instrument:
                    // Instrument and MarketIcon both get a new InstrumentColumnInfo on each read,
                    // built from the instrument data with a null Instrument and a null string.
                    return new InstrumentColumnInfo(modelItem.InstrumentData, (Instrument)null, (string)null);
                case OptionChainUnderlyingGridColumn.MarketIcon:
                    return new InstrumentColumnInfo(modelItem.InstrumentData, (Instrument)null, (string)null);
                case OptionChainUnderlyingGridColumn.Bid:
                    return modelItem.InstrumentPrice.Bid;
                case OptionChainUnderlyingGridColumn.Ask:
                    return modelItem.InstrumentPrice.Ask;
                case OptionChainUnderlyingGridColumn.LastTraded:
                    return modelItem.InstrumentPrice.LastPrice;
                case OptionChainUnderlyingGridColumn.High:
                    return modelItem.InstrumentPrice.High;
                case OptionChainUnderlyingGridColumn.Low:
                    return modelItem.InstrumentPrice.Low;
                case OptionChainUnderlyingGridColumn.Open:
                    return modelItem.InstrumentPrice.Open;
                case OptionChainUnderlyingGridColumn.Volume:
                    return modelItem.InstrumentPrice.Volume;
                case OptionChainUnderlyingGridColumn.PercentChanged:
                    return modelItem.InstrumentPrice.PercentChanged;
                case OptionChainUnderlyingGridColumn.NetChange:
                    return modelItem.InstrumentPrice.NetChange;
                case OptionChainUnderlyingGridColumn.OpenInterest:
                    return modelItem.InstrumentPrice.OpenInterest;
                case OptionChainUnderlyingGridColumn.NoticeDate:
                    return modelItem.InstrumentData.NoticeDate;
                case OptionChainUnderlyingGridColumn.ExpiryDate:
                    return modelItem.InstrumentData.ExpiryDate;
                // Of the declared columns, only Symbol has no case and falls through to the base
                // accessor.
                default:
                    return base.GetValueTyped(modelItem, propertyName);
            }
        }
    }
}
