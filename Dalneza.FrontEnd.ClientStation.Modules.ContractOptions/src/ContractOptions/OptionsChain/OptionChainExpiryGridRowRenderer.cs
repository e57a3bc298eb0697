/*
 * Draws the group header row of the option chain expiry grid. It paints the background, border and
 * focus outline first. Then, in bold, it draws the underlying's heading on the left, the expiry
 * display date centred over the Strike column, and an expiry and last-trading-date summary ending
 * at the last visible column. The expiry data comes from the group's first child, and the
 * underlying comes from OptionChainViewModel. Render overwrites style.Alignment as it draws, so
 * the shared style keeps the last alignment set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    public class OptionChainExpiryGridRowRenderer : BaseGroupHeaderRowRenderer
    {
        public override void Render(Graphics graphics, Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation, bool rowHasFocus)
        {
            DrawBackground(graphics, rowBounds, style.BackColor, style.GradientBackColor);
            DrawBorder(graphics, rowBounds, gridView.GridColor, style.BorderStyle);

            // Starts one pixel lower and is one pixel shorter than the row, so the focus outline
            // leaves the row's top pixel line alone.
            Rectangle focusRectangle = new Rectangle(rowBounds.X, rowBounds.Y + 1, rowBounds.Width, rowBounds.Height - 1);
            DrawFocusRectangle(graphics, focusRectangle, gridView, style.BorderStyle, rowHasFocus);

            // Moves the text area right past the expand/collapse column; if that width were 20,
            // bounds X=0, Width=500 would become X=20, Width=480.
            int groupWidth = GridViewExpandCollapseColumn.WidthWithOneLevel;
            rowBounds.Width -= groupWidth;
            rowBounds.X += groupWidth;

            // The group must have at least one child, and that child must be a row item wrapping
            // an OptionChainExpiryModelItem; only this first child supplies the expiry shown for
            // the whole group.
            IGridRowItem child = groupItem.ChildItems[0] as IGridRowItem;
            IGridItem childItem = child;
            OptionChainExpiryModelItem option = childItem.WrappedObject as OptionChainExpiryModelItem;

            OptionChainUnderlyingModelItem underlying = OptionChainViewModel.GetUnderlyingForGroup(groupItem);
            using (Font boldFont = new Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
            {
                Rectangle strikeBounds = gridView.GetColumnBounds(OptionChainExpiryGridColumn.Strike.ToString());
                // Finds the visible column with the highest DisplayIndex. Last and Single throw if
                // there are no visible columns or if two columns share that index.
                List<int> colIndexes = gridView.Columns.Where(c => c.Visible).Select(c => c.DisplayIndex).ToList();
                colIndexes.Sort();
                int maxIndex = colIndexes.Last();
                GridViewColumn lastColumn = gridView.Columns.Single(col => col.DisplayIndex == maxIndex);
                Rectangle lastColumnBounds = gridView.GetColumnBounds(lastColumn.Name);
                // If the last column has no bounds, they are estimated from the column at the
                // previous display index, moved right and resized by the last column's width; if
                // that also fails, the expiry summary is skipped.
                if (lastColumnBounds == Rectangle.Empty)
                {
                    var prevColumn = gridView.Columns.Single(col => col.DisplayIndex == maxIndex - 1);
                    lastColumnBounds = gridView.GetColumnBounds(prevColumn.Name);
                    if (lastColumnBounds != Rectangle.Empty)
                    {
                        lastColumnBounds.X += lastColumn.Width;
                        lastColumnBounds.Width = lastColumn.Width;
                    }
                }

                string group = underlying.GetHeadingText(s_priceFormatter);
                // CFD options also show the contract size, using the singular text only when the
                // size is exactly 1.0.
                if (option.Type == InstrumentTypes.CFD_Option)
                {
                    if (option.ContractSize == 1.0D)
                        group += " – " + string.Format(Strings.ContractSizeHeaderSingular1, option.ContractSize);
                    else
                        group += " – " + string.Format(Strings.ContractSizeHeaderPlural1, option.ContractSize);
                }
                GridUtils.TextAndImageRender(graphics, group, boldFont, rowBounds, style, 2, null);

                string strikeHeader;
                try
                {
                    // If the display date throws ArgumentOutOfRangeException, a warning is logged
                    // and the regionally formatted ActualDate is shown instead.
                    strikeHeader = option.Expiry.GetDisplayDate();
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    ClientStation.Log.Warn("The option has an invalid DisplayDate. Date=" + option.Expiry, ex);
                    strikeHeader = Formatting.FormatDate(null, option.Expiry.ActualDate, DateTimeFormatFlags.ForceRegional);
                }

                Rectangle newStrikeBounds = new Rectangle(strikeBounds.X, rowBounds.Y, strikeBounds.Width, rowBounds.Height);
                style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                GridUtils.TextAndImageRender(graphics, strikeHeader, boldFont, newStrikeBounds, style, 2, null);

                if (lastColumnBounds != Rectangle.Empty)
                {
                    // Spans from the Strike column's right edge to the right edge of the last
                    // column.
                    Rectangle newExpiryHeaderBounds = new Rectangle(strikeBounds.Right, rowBounds.Y, lastColumnBounds.Right - strikeBounds.Right, rowBounds.Height);
                    string lastTradingDateStr = Formatting.FormatDateTime(option.Expiry.LastTradingDate, DateTimeFormatType.CustomShortDateTime, DateTimeFormatFlags.ForceRegional);

                    int daysToDelivery = option.Expiry.GetDaysToExpiry();
                    string headerText;
                    // When expiry and last trading fall on the same calendar day, one date-time
                    // with the days count is shown; otherwise the expiry date is followed by the
                    // last trading date-time with the days count.
                    if (option.Expiry.ActualDate.Date == option.Expiry.LastTradingDate.Date)
                    {
                        string expiryStr = Formatting.FormatDateTime(option.Expiry.ActualDate, DateTimeFormatType.CustomShortDateTime, DateTimeFormatFlags.ForceRegional);
                        string dateWithDaysToExpiry = OptionExpiryDateExtensions.GetDateWithDaysToExpiry(expiryStr, daysToDelivery);
                        headerText = string.Format(Strings.ExpiryHeader1, dateWithDaysToExpiry);
                    }
                    else
                    {
                        string expiryStr = Formatting.FormatDate(option.Expiry.ActualDate, DateTimeFormatFlags.ForceRegional);
                        string lastTradingDateWithDaysTillExpiry = OptionExpiryDateExtensions.GetDateWithDaysToExpiry(lastTradingDateStr, daysToDelivery);
                        headerText = string.Format(Strings.ExpiryAndLastTradingDateHeader2, expiryStr, lastTradingDateWithDaysTillExpiry);
                    }
                    style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    // Measures the text padded with "000" as right-aligned, then draws the real
                    // text left-aligned inside that rectangle, so its left edge sits where the
                    // padded text begins.
                    Rectangle maxRenderBounds = GridUtils.TextAndImageRenderAndMeasure(graphics, headerText + "000", boldFont, newExpiryHeaderBounds, style, 2, null, false, false, true, false);
                    
                    style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                    GridUtils.TextAndImageRender(graphics, headerText, boldFont, maxRenderBounds, style, 2, null);
                }
            }
        }

        /// <summary>
        /// Left empty, so group names in this header cannot be edited.
        /// </summary>
        public override void EditGroupName(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style)
        { 
        }

        /// <summary>
        /// Formats the underlying's heading price from the TfLastNoCC field and is shared by all
        /// renderer instances.
        /// </summary>
        private static readonly IGridItemPropertyFormatter s_priceFormatter = new MarketPriceFormatter(TradeFeedField.TfLastNoCC);
    }
}
