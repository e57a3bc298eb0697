/*
 * Draws the header row of an Open Orders grid group as one bold line of net figures. It takes the
 * first row item under the group and steps past a link item to that item's first linked row. It
 * then reads that order item's net position and net orders to build three values: the overall net
 * amount, the pending order amounts, and the net position after orders. Placeholders remain when
 * no item is found. The group's own text prefixes the line only when the Account column is flagged
 * visible.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.ObmeTor;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Custom GroupingRowRenderer for the Open Orders Module. This will show Account Values in grouping heading.
    /// </summary>
    public class OpenOrdersGridGroupingRowRenderer : BaseGroupHeaderRowRenderer
    {
        /// <summary>
        /// Draws group header with Account Values in it as NV.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rowBounds"></param>
        /// <param name="groupItem"></param>
        /// <param name="gridView"></param>
        /// <param name="style"></param>
        /// <param name="mouseLocation"></param>
        /// <param name="rowHasFocus"></param>
        public override void Render(Graphics graphics, Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation, bool rowHasFocus)
        {
            DrawBackground(graphics, rowBounds, style.BackColor, style.BackColor);
            base.DrawBorder(graphics, rowBounds, gridView.GridColor, style.BorderStyle);

            // The header text starts to the right of the expand/collapse cell, so the bounds are
            // narrowed by its one-level width before rendering.
            var cellSize = GridViewExpandCollapseColumn.WidthWithOneLevel;
            rowBounds.Width -= cellSize;
            rowBounds.X += cellSize;

            // initial Values
            var netOverAll = "...";
            var ordersChange = "...";
            var netOpenPositions = "...";

            // The figures come from the first row item alone; the group's other items are not
            // consulted. If no order item is found, the three "..." placeholders are kept, while a
            // found item turns missing data into "-".
            var child = groupItem.ChildItems.OfType<IGridRowItem>().FirstOrDefault();
            // first level of parenting is currently unused, skip it
            if (child != null && child.IsLinkedParentItem && child.WrappedObject is OpenOrdersLinkModelItem)
            {
                // A link item returns null for NetPosition and NetOrder, so its first linked leg
                // is read instead.
                child = child.LinkedItems.OfType<IGridRowItem>().FirstOrDefault();
            }

            if (child != null)
            {
                var item = child.WrappedObject as IOpenOrdersModelItem;
                if (item != null)
                {
                    var netPosition = item.NetPosition;
                    var overall = netPosition != null ? netPosition.Overall : double.NaN;
                    // A missing net position gives NaN, which is shown as "-".
                    netOverAll = double.IsNaN(overall) ? "-" : Formatting.FormatAmount(overall);

                    // The net position after orders is Overall plus NetOrder.ToCover; e.g. Overall
                    // 100 and ToCover -40 give 60. If either object is missing, "-" is shown.
                    var netOpenPosition = netPosition != null && item.NetOrder != null ? netPosition.Overall + item.NetOrder.ToCover : double.NaN;
                    netOpenPositions = double.IsNaN(netOpenPosition) ? "-" : Formatting.FormatAmount(netOpenPosition);

                    if (item.NetOrder == null)
                    {
                        // With net orders unknown, the orders text keeps "..." for both amounts.
                        ordersChange = string.Format(CultureInfo.CurrentCulture, PublicStrings.NetOrders2, "...", "...");
                    }
                    else if (!item.InstrumentData.Type.HasOneOfFlags(InstrumentTypes.OptionsAgriFutures | InstrumentTypes.OptionFutures | InstrumentTypes.ContractOptions))
                    {
                        // Instruments outside the three option types show plain long and short
                        // order amounts.
                        ordersChange = string.Format(CultureInfo.CurrentCulture, PublicStrings.NetOrders2,
                            Formatting.FormatAmount(item.NetOrder.Long), Formatting.FormatAmount(item.NetOrder.Short));
                    }
                    else
                    {
                        // For option types, the pair shown depends on the side. A long or missing
                        // position shows buy-to-open and sell-to-close; a short one shows
                        // sell-to-open and buy-to-close.
                        if (item.NetPosition == null || item.NetPosition.IsLong)
                        {
                            ordersChange = string.Format(CultureInfo.CurrentCulture, PublicStrings.NetOrdersBuyToOpenSellToClose2,
                                Formatting.FormatAmount(item.NetOrder.BuyToOpen), Formatting.FormatAmount(item.NetOrder.SellToClose));
                        }
                        else
                        {
                            ordersChange = string.Format(CultureInfo.CurrentCulture, PublicStrings.NetOrdersSellToOpenBuyToClose2,
                                Formatting.FormatAmount(item.NetOrder.SellToOpen), Formatting.FormatAmount(item.NetOrder.BuyToClose));
                        }
                    }
                }
            }

            var image = gridView.GetImageForGroupHeader(groupItem, style);
            var text = gridView.GetTextForGroupHeader(groupItem, style);

            string headerText;

            // A missing visibility entry is treated like a hidden Account column and uses the
            // three-value format without the group text.
            if (gridView.DynamicFieldVisibility.ContainsKey(OpenOrdersGridColumn.Account.ToString()))
            {
                if (gridView.DynamicFieldVisibility[OpenOrdersGridColumn.Account.ToString()])
                {
                    // Only this branch includes the group's own header text, as the first of four
                    // arguments.
                    var firstHalfOfGroupingHeading = string.Format(Strings.GroupingHeadingAccountNetValues4, text, netOverAll, ordersChange, netOpenPositions);
                    headerText = firstHalfOfGroupingHeading;
                }
                else
                {
                    var secondHalfOfGroupingHeading = string.Format(Strings.GroupingHeadingAccountNetValues3, netOverAll, ordersChange, netOpenPositions);
                    headerText = secondHalfOfGroupingHeading;
                }
            }
            else
            {
                var secondHalfOfGroupingHeading = string.Format(Strings.GroupingHeadingAccountNetValues3, netOverAll, ordersChange, netOpenPositions);
                headerText = secondHalfOfGroupingHeading;
            }

            // The bold font is created on every call and disposed right after rendering.
            using (Font font = new Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
            {
                GridUtils.TextAndImageRender(graphics, headerText, font, rowBounds, style, 2, image);
            }
        }

        /// <summary>
        /// Not implemented: no edit option
        /// </summary>
        /// <param name="rowBounds"></param>
        /// <param name="groupItem"></param>
        /// <param name="gridView"></param>
        /// <param name="style"></param>
        public override void EditGroupName(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style)
        {
        }
    }
}
