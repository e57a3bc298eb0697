/*
 * Picks the instrument-type icon image for a position row. Grid cells go through the protected
 * override, which shows an icon only on rows that pass a row-kind filter. The public
 * single-argument overload builds the column info from the item itself and accepts any row. Both
 * paths feed a shared routine that prefers valid instrument data, then a fallback instrument, then
 * a generic no-type icon.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class InstrumentTypeIconFormatter : PositionPropertyFormatter<InstrumentColumnInfo>
    {
        private delegate bool IsValidModelItem(IPositionModelItem modelItem);

        /// <summary>
        /// Net positions and positions without a parent pass. Any other row, including items that
        /// are not PositionModelItemBase, passes only if it is a ClosedPositionModelItem.
        /// </summary>
        private bool IsValidModelItemGrid(IPositionModelItem modelItem)
        {
            var pos = modelItem as PositionModelItemBase;
            if (pos == null || pos.PositionType != PositionModelItemBase.PositionTypes.NetPosition)
            {
                if (pos == null || pos.HasParentPosition)
                {
                    return modelItem is ClosedPositionModelItem;
                }
            }

            return true;
        }

        private bool IsValidModelItemAny(IPositionModelItem modelItem)
        {
            return true;
        }

        private object FormatValue(InstrumentColumnInfo propertyValue, IPositionModelItem modelItem, IsValidModelItem isValidModelItemCallback)
        {
            if (!isValidModelItemCallback.Invoke(modelItem))
            {
                return null;
            }

            int iconIndex;
            if (propertyValue.InstrumentData != null && propertyValue.InstrumentData.IsValid)
            {
                iconIndex = UIHelper.GetInstrumentIconIndex(propertyValue.InstrumentData);
            }
            else if (propertyValue.FallbackInstrument != null)
            {
                iconIndex = UIHelper.GetInstrumentIconIndex(propertyValue.FallbackInstrument);
            }
            else
            {
                // With no usable instrument, the icon registered for the all-None type combination
                // is used.
                iconIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetInstrumentIconId(InstrumentTypes.None, InstrumentSubTypes.None, ContractIconType.None));
            }

            return ClientStation.Resources.Icons.Images[iconIndex];
        }

        public object FormatValue(IPositionModelItem modelItem)
        {
            var pos = modelItem as PositionModelItemBase;
            // The Instrument fallback exists only when the item is a PositionModelItemBase; other
            // items rely on InstrumentData alone.
            var column = new InstrumentColumnInfo(modelItem.InstrumentData, (pos != null ? pos.Instrument : null), null);

            return FormatValue(column, modelItem, IsValidModelItemAny);
        }

        protected override object FormatValue(InstrumentColumnInfo propertyValue, IPositionModelItem modelItem)
        {
            return FormatValue(propertyValue, modelItem, IsValidModelItemGrid);
        }
    }
}
