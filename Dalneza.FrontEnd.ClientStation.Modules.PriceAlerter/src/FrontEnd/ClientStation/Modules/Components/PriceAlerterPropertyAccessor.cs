/*
 * Maps a grid column name to the matching value on a price alert row, so the grid can read each
 * cell by name. The name is parsed into a PriceAlerterGridColumn member and switched on. Any
 * member the switch does not handle is passed to the base accessor.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class PriceAlerterPropertyAccessor :PropertyDescriptorAccessor<PriceAlerterModelItem>
    {
        public override object GetValueTyped(PriceAlerterModelItem obj, string propertyName)
        {
            // Enum.Parse throws ArgumentException when the name is not a member of
            // PriceAlerterGridColumn, so a column the enum lacks fails here and never reaches the
            // base accessor.
            var column = (PriceAlerterGridColumn) System.Enum.Parse(typeof(PriceAlerterGridColumn), propertyName);

            switch (column)
            {
                case PriceAlerterGridColumn.Account:
                    return obj.AccountID;
                case PriceAlerterGridColumn.AlertDefinitionID:
                    return obj.AlertDefinitionID;
                case PriceAlerterGridColumn.Active:
                // Both columns return the same raw bool, so the two differ only in how they are
                // formatted.
                case PriceAlerterGridColumn.ActiveString:
                    return obj.Active;
                case PriceAlerterGridColumn.Comment:
                    return obj.Comment;
                case PriceAlerterGridColumn.Condition:
                    return obj.Condition;
                case PriceAlerterGridColumn.CurrentValue:
                    return obj.CurrentValue;
                case PriceAlerterGridColumn.DistanceToMarket:
                    return obj.DistanceToMarket;
                case PriceAlerterGridColumn.ExpiryDate:
                    return  obj.ExpiryDate;
                case PriceAlerterGridColumn.Instrument:
                    // A new InstrumentColumnInfo wrapper is built on every read rather than cached
                    // on the item.
                    return new InstrumentColumnInfo(obj.InstrumentData);
                case PriceAlerterGridColumn.MarketIcon:
                    // This can be -1 when no icon index has been resolved yet; the icon formatter
                    // turns a negative index into no image.
                    return obj.ImageIndex;
                case PriceAlerterGridColumn.Market:
                    return obj.InstrumentCategory;
                case PriceAlerterGridColumn.Repeat:
                    return obj.Repeat;
                case PriceAlerterGridColumn.Type:
                    return obj.Type;
                case PriceAlerterGridColumn.Value:
                    return obj.Value;
            }

            return base.GetValueTyped(obj, propertyName);
        }
    }
}
