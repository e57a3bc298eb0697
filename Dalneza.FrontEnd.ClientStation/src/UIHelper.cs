/*
 * Static helpers for the Windows Forms client station: selecting and sizing combo boxes,
 * theme-dependent setup of price controls, mapping a price's type, attributes, market side and
 * instrument type to background, text and link colours, and building tooltip, button and unit
 * texts. It also resolves icon ids and indexes, extracts instruments from drag-and-drop data,
 * launches modules and places them on screen, formats date-time tooltips, and offers small control
 * utilities. Most methods read shared state through the Resources and Strings properties and
 * through ClientStation.Shell (settings, edit mode, instrument lookup), so results follow the
 * current theme and mode at the time of the call. The main price path is UpdatePriceControlData:
 * it calls CalculatePriceFields, which combines the colour methods with the tooltip helpers, and
 * then pushes the resulting PriceFields into the control. Tooltip assignment goes through a
 * delegate field that the static constructor fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.Utils;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class UIHelper
    {
        /// <summary>
        /// Expression-bodied, so every use reads ClientStation.Resources again; theme style,
        /// colours and icons therefore reflect whatever the application holds at call time rather
        /// than a value captured when the class was loaded.
        /// </summary>
        private static ResourceHandler Resources => ClientStation.Resources;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

        /// <summary>
        /// Placeholder used by StripAcceleratorKeys to park escaped "&amp;&amp;" pairs while single
        /// '&amp;' characters are removed, then turned back into one '&amp;'. Any input that
        /// already contains this exact text would also come out as "&amp;".
        /// </summary>
        private const string PreserveAndString = "ArrgThisIsAWordOfAnd";
        /// <summary>
        /// Returned by GetValidationImageIndex when a status has no icon; -1 is the value
        /// image-list based controls take as no image.
        /// </summary>
        private const int NoImageIndex = -1;

        /// <summary>
        /// The instrument types the legacy chart (CS2 chart) draws.
        /// </summary>
        public const InstrumentTypes CS2ChartSupportedTypes = InstrumentTypes.ForexSpot | InstrumentTypes.ContractFutures | InstrumentTypes.Shares | InstrumentTypes.ContractsForDifference | InstrumentTypes.Indices | InstrumentTypes.CfdOnFutures;

        /// <summary>
        /// The readonly delegate can only be assigned here, so SetToolTip always calls
        /// SetToolTipInternal through it; the static constructor runs before any member of the
        /// class is first used.
        /// </summary>
        static UIHelper()
        {
            s_setToolTipInternal = SetToolTipInternal;
        }

        /// <summary>
        /// Selects the combobox item which has a SimpleComboItem value matching 'value'.
        /// </summary>
        public static void SelectComboBoxValueItem(ComboBox comboBox, int value, int defaultIndex = 0)
        {
            // Linear scan that stops at the first SimpleComboItem whose IntData equals value;
            // other item types are skipped. When nothing matches, indx ends equal to Items.Count.
            // Example: items with IntData 5, 7, 9 and value 7 give indx 1; value 8 leaves indx at
            // 3.
            int indx = 0;
            for (; indx < comboBox.Items.Count; indx++)
            {
                SimpleComboItem item = comboBox.Items[indx] as SimpleComboItem;
                if (item != null && item.IntData == value)
                {
                    break;
                }
            }
            // The fallback is a position, not a value. With the example above and defaultIndex 0,
            // indx becomes 0. A negative or out-of-range defaultIndex leaves indx at Items.Count,
            // and the bounds check below then leaves the current selection untouched.
            if (indx >= comboBox.Items.Count && defaultIndex >= 0 && defaultIndex < comboBox.Items.Count)
            {
                indx = defaultIndex;
            }
            // The assignment is skipped when the wanted item is already selected, so a call that
            // changes nothing does not set SelectedIndex again.
            if ((indx >= 0) && (indx < comboBox.Items.Count) && (indx != comboBox.SelectedIndex))
            {
                comboBox.SelectedIndex = indx;
            }
        }

        /// <summary>
        /// Selects the combobox item which has a SimpleComboItem value matching 'value'.
        /// </summary>
        public static void SelectComboBoxValueItemWithDefaultValue(ComboBox comboBox, int value, int defaultValue)
        {
            // Same first-match scan as SelectComboBoxValueItem, but the fallback below is looked
            // up by value rather than by position.
            int indx = 0;
            for (; indx < comboBox.Items.Count; indx++)
            {
                SimpleComboItem item = comboBox.Items[indx] as SimpleComboItem;
                if (item != null && item.IntData == value)
                {
                    break;
                }
            }
            // Second scan for defaultValue. Example: items 5, 7, 9, value 8 and defaultValue 9
            // select index 2. If neither value is present, indx ends at Items.Count and the
            // selection stays as it was.
            if (indx >= comboBox.Items.Count)
            {
                for (indx = 0; indx < comboBox.Items.Count; indx++)
                {
                    SimpleComboItem item = comboBox.Items[indx] as SimpleComboItem;
                    if (item != null && item.IntData == defaultValue)
                    {
                        break;
                    }
                }
            }
            if ((indx >= 0) && (indx < comboBox.Items.Count) && (indx != comboBox.SelectedIndex))
            {
                comboBox.SelectedIndex = indx;
            }
        }

        ///<summary>
        /// Adjust the drop down width (wider) of a combo box to fit all the items in an item collection
        ///</summary>
        ///<param name="comboBox">the combo box to be adjusted</param>
        ///<param name="itemList">the list of item string</param>
        public static void AdjustComboBoxDropDownWidth(ref ComboBox comboBox, IEnumerable<string> itemList)
        {
            // Starting from the control's own width means the drop-down is never narrower than the
            // closed box. The strings measured come from itemList, not from comboBox.Items, so the
            // caller must pass the texts the list will actually show.
            comboBox.DropDownWidth = comboBox.Width;
            int maxWidth = comboBox.DropDownWidth;
            using (Graphics g = comboBox.CreateGraphics())
            {
                Font font = comboBox.Font;
                int vertScrollBarWidth = 0;
                // When the list holds more items than it shows at once it will scroll, so the
                // vertical scroll bar width is added to each measured text so that the widest
                // entry is not hidden behind the bar.
                if (comboBox.Items.Count > comboBox.MaxDropDownItems)
                {
                    vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                }

                foreach (string s in itemList)
                {
                    // The measured float is truncated before the scroll bar is added. Example: box
                    // width 120, 12 items with MaxDropDownItems 8, a text measuring 140.6 and a 17
                    // px bar give 140 + 17 = 157, so DropDownWidth becomes 157.
                    int newWidth = (int)g.MeasureString(s, font).Width + vertScrollBarWidth;

                    if (maxWidth < newWidth)
                    {
                        maxWidth = newWidth;
                    }
                }

                comboBox.DropDownWidth = maxWidth;
                // An empty combo keeps its row limit; otherwise, for example, 130 items give
                // Math.Min(130, 100) = 100 rows.
                if (comboBox.Items.Count > 0)
                {
                    // Here the visible row count becomes the full item count, up to the limit of 100.
                    comboBox.MaxDropDownItems = Math.Min(comboBox.Items.Count, 100);
                }
            }
        }

        ///<summary>
        /// Adjust the drop down width (wider) of a combo box to fit all the items in an item collection
        ///</summary>
        ///<param name="comboBox">the combo box to be adjusted</param>
        public static void AdjustComboBoxDropDownWidth(ComboBox comboBox)
        {
            // Unlike the overload above, this one measures comboBox.GetItemText of each item, so
            // the texts follow the control's DisplayMember and formatting rather than a separate
            // list.
            comboBox.DropDownWidth = comboBox.Width;
            int maxWidth = comboBox.DropDownWidth;
            using (Graphics g = comboBox.CreateGraphics())
            {
                Font font = comboBox.Font;
                int vertScrollBarWidth = 0;
                if (comboBox.Items.Count > comboBox.MaxDropDownItems)
                {
                    vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                }

				for (int i = 0; i < comboBox.Items.Count; i++)
				{
                    int newWidth = (int)g.MeasureString(comboBox.GetItemText(comboBox.Items[i]), font).Width + vertScrollBarWidth;

                    if (maxWidth < newWidth)
					{
                        maxWidth = newWidth;
					}
				}

                comboBox.DropDownWidth = maxWidth;
                // The row limit only changes for 1 to 49 items, where it becomes the item count;
                // with 50 or more the existing MaxDropDownItems is kept. Example: 12 items show 12
                // rows without scrolling.
                if (comboBox.Items.Count > 0 && comboBox.Items.Count < 50)
                {
                    comboBox.MaxDropDownItems = comboBox.Items.Count;
                }
            }
        }

        ///<summary>
        /// Dirty function to fix strange behaviour on scrolling of groupbox (does magic scrolling notify nessage)
        ///</summary>
        public static void FixPanelOrdering(Control ctrl)
        {
            // Depth-first walk over all descendants. Reading Control.Handle makes Windows Forms
            // create the native window if it does not exist yet, so after the call every child in
            // the tree has a handle, parents before their children; the local variable only exists
            // to trigger that read.
            foreach (Control control in ctrl.Controls)
            {
                IntPtr handle = control.Handle; 
                FixPanelOrdering(control);
            }
        }

        public static void SetupBuySell(Label lbl, BuySellSelector selector)
        {
            // Only the Winter theme changes anything: the label is hidden and the selector
            // switches to radio buttons. Under other themes both controls are left as they are.
            if (Resources.ThemeStyle == ThemeStyle.Winter)
            {
                lbl.Visible = false;
                selector.UseRadioButtons = true;
            }
        }

        public static void SetupSpreadLabel(SpreadLabel lbl)
        {
            // Shifts the label 3 px down under the Summer theme. The shift is relative, so calling
            // this twice on the same label moves it 6 px.
            if (Resources.ThemeStyle == ThemeStyle.Summer)
            {
                lbl.Top = lbl.Top + 3;
            }
        }

        public static void MoveSelectorAndLabelDown(Label label, Control selector)
        {
            // Both controls move down by the label's full height plus its top and bottom margins,
            // keeping their X positions. Example: height 15 with margins 3 and 3 moves each
            // control 21 px down.
            int labelHeightIncludingMargins = label.Height + label.Margin.Top + label.Margin.Bottom;
            Point labelLocation = label.Location;
            Point selectorLocation = selector.Location;
            label.Location = new Point(labelLocation.X, labelLocation.Y + labelHeightIncludingMargins);
            selector.Location = new Point(selectorLocation.X, selectorLocation.Y + labelHeightIncludingMargins);
        }

        public static PriceControlRenderer GetPriceControlRenderer()
        {
            PriceControlRenderer renderer;
            // A new renderer instance is created on each call, so controls do not share a renderer
            // object.
            ThemeStyle style = Resources.ThemeStyle;
            if (style == ThemeStyle.Summer)
            {
                renderer = new SummerPriceControlRenderer();
            }
            else
            {
                renderer = new ThemePriceControlRenderer();
            }
            return renderer;
        }

        public static void SetupPriceControl(PriceControl priceControl, InstrumentTypes instrumentType = InstrumentTypes.None, MarketSide side = MarketSide.None)
        {
            // Under the Summer theme the control gets the Summer renderer, Arial fonts and
            // alignments; under any other theme only the image list and a renderer from
            // GetPriceControlRenderer are set and the other properties keep their values.
            priceControl.ImageList = Resources.Icons;
            if (Resources.ThemeStyle == ThemeStyle.Summer)
            {
                priceControl.Renderer = new SummerPriceControlRenderer();
                // The fonts are registered with Disposer, so they are disposed when the price
                // control raises Disposed; repeated calls create and register new fonts each time.
                priceControl.PriceFont = UIHelper.Disposer.Create(new Font("Arial", 9.0f, FontStyle.Bold), priceControl);
                priceControl.PipsFont = UIHelper.Disposer.Create(new Font("Arial", 24.0f, FontStyle.Bold), priceControl);
                PriceDisplayMode priceDisplayMode = PriceDisplayMode.Normal;
                // Instruments in the deci-pip group get the DeciPipsHigh display mode and a filled
                // price button with left-aligned label; all others stay in Normal mode with their
                // existing alignments.
                if ((instrumentType & InstrumentTypes.AllInstrumentsWithDeciPips) != 0)
                {
                    priceDisplayMode |= PriceDisplayMode.DeciPipsHigh;
                    priceControl.PriceButtonFill = true;
                    priceControl.LabelAlignment = HorizontalAlignment.Left;
                    priceControl.PriceMovementAlignment = ContentAlignment.BottomRight;
                    priceControl.PriceButtonTextAlignment = ContentAlignment.TopLeft;
                    priceControl.PriceAlignment = ContentAlignment.MiddleRight;
                    priceControl.PriceButtonPriceAlignment = ContentAlignment.MiddleRight;
                }
                priceControl.DisplayMode = priceDisplayMode;
                // Side settings run after the deci-pip block and override parts of it: for
                // SellingBuying the label becomes right-aligned and the button text top-right,
                // even for a deci-pip instrument.
                if (side == MarketSide.BuyingSelling)
                {
                    priceControl.PriceMovementAlignment = ContentAlignment.BottomRight;
                    priceControl.PriceButtonTextColor = Color.FromArgb(220, 0, 0);
                }
                else if (side == MarketSide.SellingBuying)
                {
                    priceControl.PriceMovementAlignment = ContentAlignment.BottomRight;
                    priceControl.PriceButtonTextColor = Color.Green;
                    priceControl.PriceButtonTextAlignment = ContentAlignment.TopRight;
                    priceControl.LabelAlignment = HorizontalAlignment.Right;
                }
                else
                {
                    priceControl.PriceMovementAlignment = ContentAlignment.BottomRight;
                }
            }
            else
            {
                priceControl.Renderer = GetPriceControlRenderer();
            }
        }

        public static bool UseAlternativeColors(PriceAttributes priceAttributes, MarketSide side, InstrumentTypes instrumentType)
        {
            // True only for one of the two trading sides combined with either an Fx type (tested
            // by bit mask) carrying DefaultMarket or FxOptionMarket, or an instrument type equal
            // to one of the listed values. The listed types use equality, so a combined flag value
            // never matches them. Example: FxCfd with DefaultMarket on BuyingSelling gives true,
            // the same on MarketSide.None gives false, Stock with no attributes on SellingBuying
            // gives true.
            return ((side == MarketSide.BuyingSelling || side == MarketSide.SellingBuying) &&
                    ((((instrumentType & (InstrumentTypes.FxBase | InstrumentTypes.FxCfd)) != 0) &&
                      ((priceAttributes & PriceAttributes.DefaultMarket) != 0)) ||
                     (((instrumentType & (InstrumentTypes.FxBase | InstrumentTypes.FxCfd)) != 0) &&
                      ((priceAttributes & PriceAttributes.FxOptionMarket) != 0)) ||
                     (instrumentType == InstrumentTypes.SportsBook || instrumentType == InstrumentTypes.CryptoCfd || instrumentType == InstrumentTypes.Stock || instrumentType == InstrumentTypes.Cfd || instrumentType == InstrumentTypes.Futures) ||
                     (instrumentType == InstrumentTypes.EquityIndex || instrumentType == InstrumentTypes.PhysicalSubscription || instrumentType == InstrumentTypes.ContractCompound || instrumentType == InstrumentTypes.SharePrice)));
        }

        public static Color GetPriceColor(PriceType priceType, TradingState tradingState, PriceAttributes priceAttributes, MarketSide side, InstrumentTypes instrumentType)
        {
            // A ColorType is chosen first and looked up through Resources at the end. For the
            // three live price types the attributes are tried in order Modified, NonTradable,
            // Delayed, and only when none is set does the price type itself decide.
            Color priceColor = Color.Empty;
            ColorType colorType = ColorType.None;
            switch (priceType)
            {
                case PriceType.NoAccess:
                    colorType = ColorType.NoAccessPrice;
                    break;

                case PriceType.OffHours:
                case PriceType.AdjOffHours:
                case PriceType.External:
                    // Modified wins over every other attribute; its colour still differs between a
                    // disabled and an enabled trading state.
                    if ((priceAttributes & PriceAttributes.Modified) != 0)
                    {
                        colorType = tradingState == TradingState.Disabled ? ColorType.ModifiedPriceDisabled : ColorType.ModifiedPrice;
                    }
                    else if ((priceAttributes & PriceAttributes.NonTradable) != 0)
                    {
                        colorType = ColorType.Informational;
                    }
                    else if ((priceAttributes & PriceAttributes.Delayed) != 0)
                    {
                        // A delayed price uses the old-price family for all three live price
                        // types, choosing the second alternative, first alternative or normal
                        // variant in the same way as OffHours below.
                        if (UseAlternativeColors(priceAttributes, side, instrumentType))
                        {
                            // The second alternative palette is taken from the shell settings at
                            // each call, so changing the setting changes colours on the next
                            // refresh.
                            if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                            {
                                colorType = tradingState == TradingState.Disabled ? ColorType.SecondAlternativeOldPriceDisabled : ColorType.SecondAlternativeOldPrice;
                            }
                            else
                            {
                                colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeOldPriceDisabled : ColorType.AlternativeOldPrice;
                            }
                        }
                        else
                        {
                            colorType = tradingState == TradingState.Disabled ? ColorType.OldPriceDisabled : ColorType.OldPrice;
                        }
                    }
                    else
                    {
                        // Reached only for undelayed, unmodified, tradable prices; the same switch
                        // value is tested again to pick the colour family for each of the three
                        // types.
                        switch (priceType)
                        {
                            case PriceType.OffHours:
                                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                                {
                                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                                    {
                                        colorType = tradingState == TradingState.Disabled ? ColorType.SecondAlternativeOldPriceDisabled : ColorType.SecondAlternativeOldPrice;
                                    }
                                    else
                                    {
                                        colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeOldPriceDisabled : ColorType.AlternativeOldPrice;
                                    }
                                }
                                else
                                {
                                    colorType = tradingState == TradingState.Disabled ? ColorType.OldPriceDisabled : ColorType.OldPrice;
                                }
                                break;
                            case PriceType.AdjOffHours:
                                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                                {
                                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                                    {
                                        colorType = tradingState == TradingState.Disabled ? ColorType.SecondAlternativeIndicativePriceDisabled : ColorType.SecondAlternativeIndicativePrice;
                                    }
                                    else
                                    {
                                        // Only the first alternative palette splits by side; since
                                        // UseAlternativeColors already requires a trading side,
                                        // every side other than BuyingSelling here is
                                        // SellingBuying.
                                        if (side == MarketSide.BuyingSelling)
                                        {
                                            colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeIndicativePriceBuyingSellingDisabled : ColorType.AlternativeIndicativePriceBuyingSelling;
                                        }
                                        else
                                        {
                                            colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeIndicativePriceSellingBuyingDisabled : ColorType.AlternativeIndicativePriceSellingBuying;
                                        }
                                    }
                                }
                                else
                                {
                                    colorType = tradingState == TradingState.Disabled ? ColorType.IndicativePriceDisabled : ColorType.IndicativePrice;
                                }
                                break;
                            case PriceType.External:
                                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                                {
                                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                                    {
                                        colorType = tradingState == TradingState.Disabled ? ColorType.SecondAlternativeTradablePriceDisabled : ColorType.SecondAlternativeTradablePrice;
                                    }
                                    else
                                    {
                                        if (side == MarketSide.BuyingSelling)
                                        {
                                            colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeTradablePriceBuyingSellingDisabled : ColorType.AlternativeTradablePriceBuyingSelling;
                                        }
                                        else
                                        {
                                            colorType = tradingState == TradingState.Disabled ? ColorType.AlternativeTradablePriceSellingBuyingDisabled : ColorType.AlternativeTradablePriceSellingBuying;
                                        }
                                    }
                                }
                                else
                                {
                                    colorType = tradingState == TradingState.Disabled ? ColorType.TradablePriceDisabled : ColorType.TradablePrice;
                                }
                                break;
                        }
                    }
                    break;

                case PriceType.Pending:
                    colorType = ColorType.PendingPrice;
                    break;

                case PriceType.NoMarket:
                    colorType = ColorType.NoMarketPrice;
                    break;

                default:
                    // Unknown price types set the colour directly and leave colorType at None, so
                    // no resource lookup happens for them.
                    priceColor = SystemColors.Window;
                    break;
            }
            if (colorType != ColorType.None)
            {
                priceColor = Resources.GetColor(colorType);
            }
            // A lookup that returns Color.Empty, for a ColorType the resources do not define, ends
            // in SystemColors.Control rather than an empty colour.
            if (priceColor == Color.Empty)
            {
                priceColor = SystemColors.Control;
            }
            return priceColor;
        }

        public static Color GetPriceTextColor(PriceType priceType, TradingState tradingState, PriceAttributes priceAttributes, MarketSide side, InstrumentTypes instrumentType)
        {
            // Modified and NonTradable are tested before the price type, so they also win for
            // NoAccess, Pending and NoMarket prices; the background colour method checks them only
            // for the three live types.
            if ((priceAttributes & PriceAttributes.Modified) != 0)
            {
                return Resources.GetColor(ColorType.ModifiedPriceText);
            }
            if ((priceAttributes & PriceAttributes.NonTradable) != 0)
            {
                return Resources.GetColor(ColorType.Text);
            }
            // Each live type maps to its own text colour, choosing second alternative, first
            // alternative or normal; the trading state and the side do not change the text colour
            // in this method.
            switch (priceType)
            {
                case PriceType.NoAccess:
                return Resources.GetColor(ColorType.NoAccessPriceText);

                case PriceType.OffHours:
                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                {
                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                    {
                        return Resources.GetColor(ColorType.SecondAlternativeOldPriceText);
                    }

                    return Resources.GetColor(ColorType.AlternativeOldPriceText);
                }
                return Resources.GetColor(ColorType.OldPriceText);

                case PriceType.AdjOffHours:
                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                {
                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                    {
                        return Resources.GetColor(ColorType.SecondAlternativeIndicativePriceText);
                    }

                    return Resources.GetColor(ColorType.AlternativeIndicativePriceText);
                }
                return Resources.GetColor(ColorType.IndicativePriceText);

                case PriceType.External:
                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                {
                    if (ClientStation.Shell.Settings.UseSecondAlternativePriceColors)
                    {
                        return Resources.GetColor(ColorType.SecondAlternativeTradablePriceText);
                    }

                    return Resources.GetColor(ColorType.AlternativeTradablePriceText);
                }
                return Resources.GetColor(ColorType.LivePriceText);

                case PriceType.Pending:
                return Resources.GetColor(ColorType.PendingPriceText);

                case PriceType.NoMarket:
                return Resources.GetColor(ColorType.NoMarketPriceText);
            }
            // Price types not listed above fall back to the system window text colour.
            return SystemColors.WindowText;
        }

        private static Color GetPriceLinkLabelTextColor(PriceType priceType, PriceAttributes priceAttributes, MarketSide side, InstrumentTypes instrumentType)
        {
            // Same attribute precedence as GetPriceTextColor, but the three live price types share
            // a single link label colour pair here.
            if ((priceAttributes & PriceAttributes.Modified) != 0)
            {
                return Resources.GetColor(ColorType.ModifiedPriceText);
            }
            if ((priceAttributes & PriceAttributes.NonTradable) != 0)
            {
                return Resources.GetColor(ColorType.Text);
            }
            switch (priceType)
            {
                case PriceType.NoAccess:
                return Resources.GetColor(ColorType.NoAccessPriceText);

                case PriceType.OffHours:
                case PriceType.AdjOffHours:
                case PriceType.External:
                if (UseAlternativeColors(priceAttributes, side, instrumentType))
                {
                    return Resources.GetColor(ColorType.AlternativePriceLinkLabelText);
                }
                return Resources.GetColor(ColorType.PriceLinkLabelText);

                case PriceType.NoMarket:
                return Resources.GetColor(ColorType.NoMarketPriceText);

                case PriceType.Pending:
                return Resources.GetColor(ColorType.PendingPriceText);
            }
            return SystemColors.WindowText;
        }

        public static void SetupGridView(GridView gridView)
        {
            // A fresh theme is built on every call, so grids pick up the current resource colours
            // at the time they are set up.
            GridViewTheme theme = GetGridViewTheme();
            gridView.ApplyTheme(theme);
        }

        public static GridViewTheme GetGridViewTheme()
        {
            // The initializer fixes back and fore colours and a light grey grid colour; later
            // steps replace the borders and the grid colour, so the values at the end of the
            // method are what take effect.
            GridViewTheme theme = new GridViewTheme
            {
				DefaultCellStyle =
				{
					BackColor = Resources.GetColor(ColorType.ListBackColor),
					ForeColor = Resources.GetColor(ColorType.ListText),
					ImageScalingMode = ImageScalingMode.ProportionalIntegerScale
				},
				GridColor = Color.FromArgb(230, 230, 230),
				BackgroundColor = Resources.GetColor(ColorType.ListBackColor)
			};
			// All cell borders are cleared here and only the top border is turned back on further
			// down, so rows are separated by horizontal lines only.
			theme.DefaultCellStyle.BorderStyle = new GridViewBorderStyle
            {
                All = CellBorderStyle.None
            };
            theme.DefaultCellStyle.ImageScalingMode = ImageScalingMode.ProportionalIntegerScale;

            theme.HighlightDefaultCellStyle.BackColor = Color.Empty;

            // Every group header level gets its image at the middle left before individual levels
            // are recoloured below.
            foreach (GridViewGroupHeaderStyle groupHeaderStyle in theme.GroupHeaderStyles)
            {
                groupHeaderStyle.ImageAlignment = DataGridViewContentAlignment.MiddleLeft;
            }

            // Linked child rows start with no borders; the later Top = None keeps them without a
            // separator from the row above.
            theme.LinkedChildRowDefaultCellStyle.BorderStyle = new GridViewBorderStyle
            {
                All = CellBorderStyle.None
            };

            // Search highlight and alternating row colours also come from Resources, so the whole
            // grid follows the active theme.
            theme.TextHighlightColor = Resources.GetColor(ColorType.SearchHighlight);
            theme.AlternatingRowsDefaultCellStyle.BackColor = Resources.GetColor(ColorType.ListAlternateBackColor);
            // Use of the first group header style as primary instead ot the generic DefaultGroupStyle.
            // This way the alternating styling is the same for the all the tree nodes (not only the first level).
            theme.GroupHeaderStyles[0].BackColor = Resources.GetColor(ColorType.ListGroupHeaderBackColor);
			// Indexes 0 and 1 are used directly, so the theme must hold at least two group header
			// styles; level 0 gets a gradient between two colours, level 1 looks like an ordinary
			// list row.
			theme.GroupHeaderStyles[0].GradientBackColor = Resources.GetColor(ColorType.ListGroupHeaderAlternateBackColor);
			theme.GroupHeaderStyles[0].ForeColor = Resources.GetColor(ColorType.ListGroupHeaderText);
            theme.GroupHeaderStyles[1].BackColor = Resources.GetColor(ColorType.ListBackColor);
			theme.GroupHeaderStyles[1].ForeColor = Resources.GetColor(ColorType.ListText);
			// This replaces the all-None border set above with a single top border; GridColor on
			// the next lines then decides the colour of these row separators.
			theme.DefaultCellStyle.BorderStyle.Top = CellBorderStyle.Single;
            theme.LinkedChildRowDefaultCellStyle.BorderStyle.Top = CellBorderStyle.None;
            theme.GridColor = Resources.GetColor(ColorType.ListHorizontalGridLines);
            return theme;
        }

        /// <summary>
        /// Formats instrument display text based on the current mode
        /// </summary>
        /// <param name="instrumentData"></param>
        /// <returns></returns>
        public static string GetInstrumentDisplayText(InstrumentData instrumentData)
        {
            // A null instrument gives an empty string; outside edit mode the plain symbol is
            // returned.
            if (instrumentData == null)
            {
                return string.Empty;
            }
            
			if (!ClientStation.Shell.EditMode)
            {
                return instrumentData.Symbol;
            }

            // Without persistence data the instrument cannot be tied to a group or collection, so
            // the symbol alone is shown.
            InstrumentPersistData persistData = instrumentData.GetPersistData();
            if (persistData == null)
            {
                return instrumentData.Symbol;
            }

            // The filter index is read through the IInstrumentPersistDataAccess interface and
            // appears in both prefixed formats.
            IInstrumentPersistDataAccess persistDataAccess = persistData;
            int filterId = persistDataAccess.FilterIndex;
            // A collection is checked before a group. Example: collection "Majors", id 12, filter
            // index 3, symbol EURUSD gives "Majors(GC: 12, 3) - EURUSD".
            InstrumentGroupCollection collection = ClientStation.Shell.Instruments.GetInstrumentGroupCollection(persistData);
            if (collection != null)
            {
                // In edit mode we add the collection/group names so that the use
                // can differentiate between different view instances of the same instrument
                return String.Format("{0}(GC: {1}, {2}) - {3}", collection.Name, collection.Id, filterId, instrumentData.Symbol);
            }

            InstrumentGroup group = ClientStation.Shell.Instruments.GetInstrumentGroup(persistData);
            if (group != null)
            {
                // For a group the short group name from StringHelper is used, e.g. "<short
                // name>(G: 7, 0) - EURUSD"; if neither a collection nor a group is found the plain
                // symbol is returned.
                return String.Format("{0}(G: {1}, {2}) - {3}", StringHelper.GetShortInstrumentGroupName(group), group.Id, filterId, instrumentData.Symbol);
            }

            return instrumentData.Symbol;
        }

        /// <summary>
        /// Formats instrument display text based on the current mode
        /// </summary>
        /// <param name="instrumentData">Instrument Information</param>
        /// <returns></returns>
        public static string GetInstrumentDescriptionDisplayText(InstrumentData instrumentData)
        {
            // Mirrors GetInstrumentDisplayText but shows the description, and for a group uses the
            // full group.Name instead of the short name.
            if (instrumentData == null)
            {
                return string.Empty;
            }

            if (!ClientStation.Shell.EditMode)
            {
                return instrumentData.Description;
            }

            InstrumentPersistData persistData = instrumentData.GetPersistData();
            if (persistData == null)
            {
                return instrumentData.Description;
            }

            IInstrumentPersistDataAccess persistDataAccess = persistData;
            int filterId = persistDataAccess.FilterIndex;
            InstrumentGroupCollection collection = ClientStation.Shell.Instruments.GetInstrumentGroupCollection(persistData);
            if (collection != null)
            {
                // In edit mode we add the collection/group names so that the use
                // can differentiate between different view instances of the same instrument
                return String.Format("{0}(GC: {1}, {2}) - {3}", collection.Name, collection.Id, filterId, instrumentData.Description);
            }

            InstrumentGroup group = ClientStation.Shell.Instruments.GetInstrumentGroup(persistData);
            if (group != null)
            {
                return String.Format("{0}(G: {1}, {2}) - {3}", group.Name, group.Id, filterId, instrumentData.Description);
            }

            return instrumentData.Description;
        }

        /// <summary>
        /// Return a description of the instrument that includes the instrument type (via InstrumentCategory)
        /// </summary>
        /// <param name="instrumentData">Instrument to work with.</param>
        /// <returns>Description text including instrument category.</returns>
        public static string GetInstrumentDescriptionDisplayTextWithType(InstrumentData instrumentData)
        {
            string result = string.Empty;

            // Only valid instruments produce text; the result is "<category>: <description>", with
            // the category text taken from the instrument type through
            // InstrumentData.GetInstrumentCategory and StringHelper.
            if (instrumentData != null && instrumentData.IsValid)
            {
                result = string.Format("{0}: {1}", (StringHelper.GetString(InstrumentData.GetInstrumentCategory(instrumentData.Type))), instrumentData.Description);
            }

            return result;
        }

        /// <summary>
        /// Return a description of the instrument that the user can identify the instrument by
        /// An CFD would use display the symbol while a forward (inapproriately named) would use the description
        /// In Edit Workspace mode the the instrument symbol or description will be prefixedd by the instrument group and id displayed the filter index
        /// </summary>
        /// <param name="instrumentData">Instrument to work with.</param>
        /// <returns>Contract description text.</returns>
        public static string GetInstrumentSmartDisplayText(InstrumentData instrumentData)
        {
            if (instrumentData == null)
            {
                return string.Empty;
            }

            // Deci-pip instruments are identified by symbol, all others by description; both paths
            // include the edit-mode group prefix and return an empty string for null.
            if ((instrumentData.Type & InstrumentTypes.AllInstrumentsWithDeciPips) != 0)
            {
                return GetInstrumentDisplayText(instrumentData);
            }

            return GetInstrumentDescriptionDisplayText(instrumentData);
        }

        ///<summary>
        /// Appends the not shortable part of instrument display, depending on instrument IsTradable flag
        ///</summary>
        ///<param name="addToString">String to add into</param>
        ///<param name="instrumentData">instrument, if null, unchanged string will be returned</param>
        ///<returns></returns>
        public static string GetTradableStatus(string addToString, InstrumentData instrumentData)
        {
            // A null or untradable instrument returns the input unchanged, as does a tradable
            // instrument that can be sold short.
            if (instrumentData == null || !instrumentData.IsTradable)
            {
                return addToString;
            }

            if ( instrumentData.IsShortTradeDisabled)
            {
                string result = addToString;
                // A newline separates the note only when there is text before it. Example: "Live
                // price" becomes "Live price" + newline + the not-shortable note, while "" becomes
                // just the note.
                if (addToString.Length > 0)
                {
                    result += Environment.NewLine;
                }
                result += Strings.ToolTipInstrumentNotShortable;

                return result;
            }

            return addToString;
        }

        public static string GetServerErrorCodeText(int errorCode)
        {
            // NoAccess gets a named reason inside the same template; every other code is shown as
            // its number.
            switch ( errorCode )
            {
                case ((int) ServerErrorCode.NoAccess):
                    return string.Format(Strings.ErrorServerErrorCode1, Strings.ServerCodeNoAccess);
            }
            return string.Format(Strings.ErrorServerErrorCode1, errorCode);
        }		

		public static void UpdatePriceControlData(PriceControl priceControl, MarketSide side, Price price, PriceMovement priceMovement, PriceAttributes priceAttributes, InstrumentData instrument, PriceFormatFlags priceFormat = PriceFormatFlags.None, TradingState tradingState = TradingState.Enabled, double delay = 0, bool showTradingDisabledInTooltip = false, int decimals = 0)
		{
			// The price fields are computed first and Validity is set before IsValid is read, so
			// the branch below depends on the price type of this update, not on the control's
			// previous state.
			PriceFields priceFields = CalculatePriceFields(side, price.Type, price.Value, priceMovement, priceAttributes, instrument, price.DisplayExchangeId, tradingState, delay, showTradingDisabledInTooltip);
			priceControl.Validity = priceFields.Validity;
			if (priceControl.IsValid)
			{
				priceControl.PriceFormat = priceFormat;
				// Decimals are chosen in this order: InsufficientPrecision forces 2; with no
				// instrument the decimals argument is used; a CFD on its default market uses
				// ShareDecimals; otherwise instrument.Decimals. Example: a Cfd with DefaultMarket,
				// ShareDecimals 2 and Decimals 4 shows 2 decimals. The next line applies the same
				// order but ends with DisplayDecimals.
				priceControl.Decimals = ((priceFormat & PriceFormatFlags.InsufficientPrecision) > 0) ? 2 : ((instrument == null) ? decimals : ((instrument.Type == InstrumentTypes.Cfd && (priceAttributes & PriceAttributes.DefaultMarket) == PriceAttributes.DefaultMarket) ? instrument.ShareDecimals : instrument.Decimals));
				priceControl.DisplayDecimals = ((priceFormat & PriceFormatFlags.InsufficientPrecision) > 0) ? 2 : ((instrument == null) ? decimals : ((instrument.Type == InstrumentTypes.Cfd && (priceAttributes & PriceAttributes.DefaultMarket) == PriceAttributes.DefaultMarket) ? instrument.ShareDecimals : instrument.DisplayDecimals));
				priceControl.PriceMovement = priceMovement;
				priceControl.Price = price.Value;
			}
			else
			{
				// An invalid price clears the movement arrow and stores NaN, so no stale number
				// remains on the control.
				priceControl.PriceMovement = PriceMovement.None;
				priceControl.Price = double.NaN;
			}
			// CalculatePriceFields leaves LabelText null, so with that input this call keeps
			// whatever label UpdatePriceControlTexts set; InfoText comes back as a string,
			// possibly empty, and is always applied.
			if (priceFields.LabelText != null)
			{
				priceControl.Label = priceFields.LabelText;
			}
			if (priceFields.InfoText != null)
			{
				priceControl.InfoText = priceFields.InfoText;
			}
			priceControl.PriceBackColor = priceFields.PriceColor;
			priceControl.PriceTextColor = priceFields.PriceTextColor;
			priceControl.LinkLabelTextColor = priceFields.LinkLabelTextColor;
			priceControl.ForeColor = priceFields.PriceTextColor;
			// Up and down icons follow the same rule as the colours, so arrows and background
			// switch to the alternative scheme together; a null instrument is treated as type
			// None.
			priceControl.ImageIndexUp = (UseAlternativeColors(priceAttributes, side, instrument?.Type ?? InstrumentTypes.None) ? Resources.GetIconIndex(OtherIcon.AlternativePriceUp) : Resources.GetIconIndex(OtherIcon.PriceUp));
			priceControl.ImageIndexDown = (UseAlternativeColors(priceAttributes, side, instrument?.Type ?? InstrumentTypes.None) ? Resources.GetIconIndex(OtherIcon.AlternativePriceDown) : Resources.GetIconIndex(OtherIcon.PriceDown));
			// For MarketSide.None the delayed flag is not touched and keeps its earlier value.
			if (side != MarketSide.None)
			{
				priceControl.PriceDelayed = priceFields.PriceDelayed;
			}
			priceControl.PriceNoAccess = price.Type == PriceType.NoAccess;
			// The tooltip text is only pushed when the control has a tooltip provider to show it.
			if (priceControl.ToolTipProvider != null)
			{
				priceControl.PriceControlTooltip = priceFields.TooltipText;
			}
		}

        public static void ResetPriceControlTexts(PriceControl priceControl)
        {
            // Clears the three texts that UpdatePriceControlTexts fills.
            priceControl.PriceButtonText = "";
            priceControl.Footer = "";
            priceControl.Label = "";
        }


        public static void UpdatePriceControlTexts(PriceControl priceControl, bool usePriceButton, BuySellType buySell, bool canTrade, bool useDirectTrade, bool useLimitOrder, double orderPrice, InstrumentData instrument, bool hasOrderPrice, bool canChangeEnable, bool enableMaxSlippage, bool isDmaPrice = false, bool useShortFormat = false)
        {
            // With a price button the button shows the action and the footer any secondary hint.
            // Without one, a single footer line shows the footer text or, when that is empty, the
            // button text; QuickTradeButtonText and QuickTradeButtonFooter are never both
            // non-empty for the same inputs, so this picks whichever applies.
            if (usePriceButton)
            {
                priceControl.PriceButtonText = UIHelper.QuickTradeButtonText(buySell, canTrade, useDirectTrade, useLimitOrder, orderPrice, instrument, useShortFormat, isDmaPrice);
                priceControl.Footer = UIHelper.QuickTradeButtonFooter(buySell, canTrade, useDirectTrade, useLimitOrder, orderPrice, instrument, hasOrderPrice, canChangeEnable, enableMaxSlippage, useShortFormat, isDmaPrice);
            }
            else
            {
                string footer = UIHelper.QuickTradeButtonFooter(buySell, canTrade, useDirectTrade, useLimitOrder, orderPrice, instrument, hasOrderPrice, canChangeEnable, enableMaxSlippage, useShortFormat, isDmaPrice);
                if (string.IsNullOrEmpty(footer))
                {
                    footer = UIHelper.QuickTradeButtonText(buySell, canTrade, useDirectTrade, useLimitOrder, orderPrice, instrument, useShortFormat, isDmaPrice);
                }
                priceControl.Footer = footer;
            }
            priceControl.Label = UIHelper.QuickTradeButtonLabel(buySell, hasOrderPrice);
            // Link label alignment depends only on direct trade: left when it is on, right
            // otherwise.
            priceControl.LinkLabelAlignment = (HorizontalAlignment)(useDirectTrade ? HorizontalAlignment.Left : HorizontalAlignment.Right);
        }

        private static string QuickTradeButtonText(BuySellType buySell, bool canTrade, bool useDirectTrade, bool useLimitOrder, double orderPrice, InstrumentData instrument, bool useShortFormat, bool isDmaPrice)
        {
            // Anything other than Buy or Sell, or a state where trading is not possible, gives an
            // empty text; in the latter case QuickTradeButtonFooter takes over.
            if (buySell != BuySellType.Buy && buySell != BuySellType.Sell)
            {
                return "";
            }
            if (!canTrade)
            {
                return "";
            }
            // Direct trade shows only the plain action word. Otherwise market orders show the
            // market action, in short or long form, and limit orders include the order price
            // formatted for the instrument. Example: Buy, limit, short format, price 1.2345 gives
            // ActionBuyLmt1 filled with the formatted price.
            if (useDirectTrade)
            {
                if (buySell != BuySellType.Buy)
                {
                    return Strings.ActionSell;
                }

                return Strings.ActionBuy;
            }

            if (!useLimitOrder)
            {
                if (useShortFormat)
                {
                    if (buySell != BuySellType.Buy)
                    {
                        return Strings.ActionSellMkt;
                    }
                    else
                    {
                        return Strings.ActionBuyMkt;
                    }
                }
                if (buySell != BuySellType.Buy)
                {
                    return Strings.ActionSellMarket;
                }
                return Strings.ActionBuyMarket;
            }
            else
            {
                if (buySell == BuySellType.Buy)
                {
                    if (useShortFormat)
                    {
                        return String.Format(Strings.ActionBuyLmt1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                    }
                    return String.Format(Strings.ActionBuyMaxSlippage1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                }
                else
                {
                    if (useShortFormat)
                    {
                        return String.Format(Strings.ActionSellLmt1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                    }
                    return String.Format(Strings.ActionSellMaxSlippage1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                }
            }
        }

        private static string QuickTradeButtonFooter(BuySellType buySell, bool canTrade, bool useDirectTrade, bool useLimitOrder, double orderPrice, InstrumentData instrument, bool hasOrderPrice, bool canChangeEnable, bool enableMaxSlippage, bool useShortFormat, bool isDmaPrice)
        {
            // Counterpart of QuickTradeButtonText: it returns text only when canTrade is false and
            // an order price exists, which is why the two texts are never both non-empty.
            if (buySell != BuySellType.Buy && buySell != BuySellType.Sell)
            {
                return "";
            }

            if (canTrade)
            {
                return "";
            }
            if (!hasOrderPrice)
            {
                return "";
            }

            if (useDirectTrade)
            {
                if (buySell != BuySellType.Buy)
                {
                    return Strings.ActionSell;
                }

                return Strings.ActionBuy;
            }

            // When quick trade can be enabled, only a short order-type hint is shown; the full
            // action text appears only if max slippage is enabled, and then follows the same
            // market or limit choice as the button text.
            if (canChangeEnable)
            {
                if (!useLimitOrder)
                {
                    if (useShortFormat)
                    {
                        return Strings.ActionMktShort;
                    }
                    return Strings.ActionMarketShort;
                }

                if (useShortFormat)
                {
                    return Strings.ActionLmtShort;
                }
                return Strings.ActionMaxSlippageShort;
            }

            if (!enableMaxSlippage)
            {
                return "";
            }

            if (!useLimitOrder)
            {
                if (useShortFormat)
                {
                    if (buySell != BuySellType.Buy)
                    {
                        return Strings.ActionSellMkt;
                    }
                    else
                    {
                        return Strings.ActionBuyMkt;
                    }
                }
                if (buySell != BuySellType.Buy)
                {
                    return Strings.ActionSellMarket;
                }
                return Strings.ActionBuyMarket;
            }
            else
            {
                if (buySell == BuySellType.Buy)
                {
                    if (useShortFormat)
                    {
                        return String.Format(Strings.ActionBuyLmt1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                    }
                    return String.Format(Strings.ActionBuyMaxSlippage1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                }
                else
                {
                    if (useShortFormat)
                    {
                        return String.Format(Strings.ActionSellLmt1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                    }
                    return String.Format(Strings.ActionSellMaxSlippage1, Formatting.FormatMarketPrice(orderPrice, instrument, isDmaPrice));
                }
            }
        }

        private static string QuickTradeButtonLabel(BuySellType buySell, bool hasOrderPrice)
        {
            // With an order price the label names the action; without one it names the quote: Ask
            // for Buy, Bid for every other value.
            if (hasOrderPrice)
            {
                if (buySell != BuySellType.Buy)
                {
                    return Strings.ActionSell;
                }
                return Strings.ActionBuy;
            }
            else
            {
                if (buySell == BuySellType.Buy)
                {
                    return Strings.LabelAsk;
                }
                return Strings.LabelBid;
            }
        }

		public static string QuickTradeButtonToolTip(BuySellType buySell, bool canTrade, InstrumentData instrument, OrderParameters orderParameters, bool canLaunchTradeTicket, bool supportsRequestQuote, double estimatedCfdPrice = double.NaN, bool isDmaPrice = false)
		{
			// A null instrument or a side other than Buy or Sell gives an empty tooltip.
			if (instrument == null)
			{
				return "";
			}
			if (buySell != BuySellType.Buy && buySell != BuySellType.Sell)
			{
				return "";
			}
			// When trading is not possible the tooltip points to a ticket instead: the trade
			// ticket if quote requests are supported, otherwise the order ticket, and nothing if
			// no ticket can be launched.
			if (!canTrade)
			{
				if (canLaunchTradeTicket)
				{
					if (supportsRequestQuote)
					{
						return string.Format(Strings.TooltipTradeInTradeTicket1, GetInstrumentSmartDisplayText(instrument));
					}
					return string.Format(Strings.TooltipTradeInOrderTicket1, GetInstrumentSmartDisplayText(instrument));
				}
				return "";
			}
			string tooltip;
			// No order parameters means direct trading. A market order names its duration; a limit
			// order adds the formatted limit price, and also the estimated CFD price when one is
			// given and differs from the order price. Other order types give an empty tooltip.
			if (orderParameters == null)
			{
				tooltip = ((buySell == BuySellType.Buy) ? Strings.TooltipBuyDirectButton : Strings.TooltipSellDirectButton);
			}
			else if (orderParameters.OrderType == OrderType.Market)
			{
				tooltip = string.Format(CultureInfo.CurrentCulture, (buySell == BuySellType.Buy) ? Strings.TooltipBuyMarketButtonDuration1 : Strings.TooltipSellMarketButtonDuration1, StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, longGtdFormat: true));
			}
			else if (orderParameters.OrderType == OrderType.Limit)
			{
				// Example: estimated price NaN, or equal to the order price, uses the two-argument
				// template; 1.2350 against a 1.2345 limit uses the three-argument template with
				// both prices.
				if (double.IsNaN(estimatedCfdPrice) || estimatedCfdPrice == orderParameters.OrderPrice)
				{
					tooltip = string.Format(CultureInfo.CurrentCulture, (buySell == BuySellType.Buy) ? Strings.TooltipBuyLimitButtonDuration2 : Strings.TooltipSellLimitButtonDuration2, Formatting.FormatOrderPrice(orderParameters.OrderPrice, instrument), StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, longGtdFormat: true));
				}
				else
				{
					tooltip = string.Format(CultureInfo.CurrentCulture, (buySell == BuySellType.Buy) ? Strings.TooltipBuyLimitButtonDuration3 : Strings.TooltipSellLimitButtonDuration3, Formatting.FormatOrderPrice(orderParameters.OrderPrice, instrument), StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, longGtdFormat: true), Formatting.FormatMarketPrice(estimatedCfdPrice, instrument, isDmaPrice));
				}
			}
			else
			{
				tooltip = "";
			}
			// The not-shortable note is only appended to non-empty sell tooltips, since it
			// concerns opening short positions.
			if (string.IsNullOrEmpty(tooltip) || buySell == BuySellType.Buy)
			{
				return tooltip;
			}
			return GetTradableStatus(tooltip, instrument);
		}

		public static PriceFields CalculatePriceFields(MarketSide side, PriceType priceType, double price, PriceMovement priceMovement, PriceAttributes priceAttributes, InstrumentData instrument, int displayExchangeId, TradingState tradingState, double delay, bool showTradingDisabledInTooltip = false)
		{
			// Flags are taken from the attribute bit set once and reused below.
			bool isModified = (priceAttributes & PriceAttributes.Modified) != 0;
			bool isDelayed = (priceAttributes & PriceAttributes.Delayed) != 0;
			bool isNonTradable = (priceAttributes & PriceAttributes.NonTradable) != 0;
			// The three colours come from the colour methods with the same arguments, a null
			// instrument counting as type None; validity and texts are filled in afterwards.
			PriceFields priceFields = new PriceFields
			{
				PriceColor = GetPriceColor(priceType, tradingState, priceAttributes, side, instrument?.Type ?? InstrumentTypes.None),
				PriceTextColor = GetPriceTextColor(priceType, tradingState, priceAttributes, side, instrument?.Type ?? InstrumentTypes.None),
				LinkLabelTextColor = GetPriceLinkLabelTextColor(priceType, priceAttributes, side, instrument?.Type ?? InstrumentTypes.None),
				Validity = PriceValidity.Valid,
				InfoText = "",
				TooltipText = ""
			};
			// The tooltip is built in a fixed order: price type text, then Modified replaces it
			// entirely, then VWAP, DMA, delayed, not-shortable, trading-disabled and source
			// attribution notes are appended, each preceded by a newline only when text already
			// exists.
			priceFields.TooltipText = GetPriceTypeTooltip(priceType, side, isNonTradable);
			// Validity comes from the price type alone; only a valid price shows the instrument's
			// currency as info text, otherwise InfoText stays empty.
			priceFields.Validity = Dalneza.FrontEnd.ClientStation.Prices.PriceAid.PriceTypeToPriceValidity(priceType);
			if (priceFields.Validity == PriceValidity.Valid)
			{
				priceFields.InfoText = instrument?.CurrencyDisplayString ?? "";
			}
			if (isModified)
			{
				priceFields.TooltipText = Strings.ModifiedPricesNote;
			}
			if ((priceAttributes & PriceAttributes.ShareMarket) != 0)
			{
				if (priceFields.TooltipText.Length > 0)
				{
					priceFields.TooltipText += Environment.NewLine;
				}
				priceFields.TooltipText += Strings.TooltipPriceControlVwap;
			}
			if ((priceAttributes & PriceAttributes.DefaultMarket) != 0)
			{
				if (priceFields.TooltipText.Length > 0)
				{
					priceFields.TooltipText += Environment.NewLine;
				}
				priceFields.TooltipText += Strings.TooltipPriceControlDma;
			}
			priceFields.LabelText = null;
			priceFields.PriceDelayed = false;
			// A delayed note needs a trading side and is never added to NoAccess prices. Example:
			// an OffHours price on BuyingSelling with ShareMarket and Delayed, delay 15, gives the
			// off-hours text, the VWAP note and the 15 delay note on three lines.
			if (side != MarketSide.None && isDelayed && priceType != PriceType.NoAccess)
			{
				priceFields.TooltipText += GetDelayedTooltip(delay, priceFields.TooltipText.Length > 0);
				priceFields.PriceDelayed = true;
			}
			// Only the BuyingSelling side gets the not-shortable note, which GetTradableStatus
			// adds only for tradable instruments with short trading disabled.
			if (side == MarketSide.BuyingSelling)
			{
				priceFields.TooltipText = GetTradableStatus(priceFields.TooltipText, instrument);
			}
			// The trading-disabled note is opt-in through showTradingDisabledInTooltip and depends
			// on the shell's current trading state.
			if (!ClientStation.Shell.IsTradingEnabled & showTradingDisabledInTooltip)
			{
				if (priceFields.TooltipText.Length > 0)
				{
					priceFields.TooltipText += Environment.NewLine;
				}
				priceFields.TooltipText += Strings.TradingIsDisabled;
			}
			// Exchange ids of zero or below carry no attribution; for positive ids the helper may
			// still return an empty string.
			if (displayExchangeId > 0)
			{
				priceFields.TooltipText += GetSourceAttributionDescriptionTooltip(displayExchangeId, priceFields.TooltipText.Length > 0);
			}
			return priceFields;
		}

		public static string GetSourceAttributionDescriptionTooltip(int displayExchangeId, bool prefixWithNewLine = true)
        {
            string returnString = "";
            // Ids of zero or below return at once without a lookup.
            if (displayExchangeId <= 0)
            {
                return "";
            }

            // See if we can use the exchange name
            ExchangeData exchangeData = ClientStation.Shell.Instruments.GetExchangeData(displayExchangeId);
            // Text is only produced when the exchange exists and has a non-empty attribution
            // description; the newline prefix is added only together with that text, so callers
            // never get a bare newline.
            if (exchangeData != null && !string.IsNullOrEmpty(exchangeData.SourceAttributionDescription))
            {
                if (prefixWithNewLine)
                {
                    returnString = Environment.NewLine;
                }
                returnString += string.Format(CultureInfo.CurrentCulture, Strings.SourceAttributionDescriptionTooltip1, exchangeData.SourceAttributionDescription);
            }

            return returnString;
        }

        public static string GetDelayedTooltip(double delay, bool prefixWithNewLine = true)
        {
            // Unlike the attribution helper, this always returns text: a prefixed newline if
            // requested, then a note naming the delay when it is positive, or a generic delayed
            // note for zero or negative delays.
            string tooltipExtentsion = "";
            if (prefixWithNewLine)
            {
                tooltipExtentsion = Environment.NewLine;
            }
            if (delay > 0.0)
            {
                tooltipExtentsion += string.Format(Strings.TooltipPriceControlDelayedPrice1, delay);
            }
            else
            {
                tooltipExtentsion += Strings.TooltipPriceControlDelayedPrice;
            }
            return tooltipExtentsion;
        }

        public static string GetPriceTypeTooltip(PriceType priceType, MarketSide side = MarketSide.None, bool nonTradable = false)
        {
            // The side is first turned into a BuySellType, so BuyingSelling asks StringHelper for
            // the Sell text and SellingBuying for the Buy text.
            string tooltip = StringHelper.GetString(priceType, UIHelper.ConvertMarketSideToBuySellType(side));
            // The not-online-tradable line is added only for the two off-hours price types; for
            // other types the nonTradable flag has no effect here.
            if (nonTradable)
            {
                if (priceType == PriceType.AdjOffHours || priceType == PriceType.OffHours)
                {
                    tooltip += Environment.NewLine + Strings.TooltipPriceControlNotOnlineTradable;
                }
            }
            return tooltip;
        }

        public static BuySellType ConvertMarketSideToBuySellType(MarketSide side)
        {
            // BuyingSelling maps to Sell, SellingBuying to Buy, and any other side to None.
            switch (side)
            {
                case MarketSide.BuyingSelling:
                    return BuySellType.Sell;
                case MarketSide.SellingBuying:
                    return BuySellType.Buy;
                default:
                    return BuySellType.None;
            }
        }

        public static void UpdatePriceControlsQuoteEnable(PriceControl priceControl, bool canRequestQuote, bool canCancelQuoteRequest, bool canEnableQuickTrade, bool canCancelEnableQuickTrade)
        {
            // Cancel actions may only use the link label when the control reserves space for it;
            // request and enable actions are shown whatever the space.
            bool spaceForLinkLabel = priceControl.ReserveLinkLabelSpace;

            bool requestQuote = canRequestQuote;
            bool cancelQuoteRequest = canCancelQuoteRequest && spaceForLinkLabel;
            bool enableQuickTrade = canEnableQuickTrade;
            bool cancelEnableQuickTrade = canCancelEnableQuickTrade && spaceForLinkLabel;

            // Only one action text is shown, chosen in the order request, cancel request, enable
            // quick trade, cancel enable.
            bool linkedLabelVisable = requestQuote || cancelQuoteRequest || enableQuickTrade || cancelEnableQuickTrade;

            priceControl.LinkLabelVisible = linkedLabelVisable;
            if (linkedLabelVisable)
            {
                string text = "";
                if (requestQuote)
                {
                    text = Strings.LabelRequestLivePrice;
                }
                else if (cancelQuoteRequest)
                {
                    text = Strings.LabelCancelPriceRequest;
                }
                else if (enableQuickTrade)
                {
                    text = Strings.LabelEnableQuickTrade;
                }
                else if (cancelEnableQuickTrade)
                {
                    text = Strings.LabelCancelEnableQuickTrade;
                }
                priceControl.LinkLabelText = text;
            }

            // Cancel actions that cannot use the link label move to the cancel button. Example: no
            // reserved space, canCancelQuoteRequest true and the other flags false hide the link
            // label and show the cancel button with the cancel-request tooltip.
            bool cancelButtonNoLinkedLabell = (!spaceForLinkLabel && canCancelQuoteRequest);
            bool cancelNonAccessNoLinkedLabel = (!spaceForLinkLabel && canCancelEnableQuickTrade);
            bool cancelButtonVisable = cancelButtonNoLinkedLabell || cancelNonAccessNoLinkedLabel;

            priceControl.CancelButtonVisible = cancelButtonVisable;
            if (cancelButtonVisable)
            {
                if (cancelButtonNoLinkedLabell)
                {
                    priceControl.CancelButtonTooltip = Strings.LabelCancelPriceRequest;
                }
                else if (cancelNonAccessNoLinkedLabel)
                {
                    priceControl.CancelButtonTooltip = Strings.LabelCancelEnableQuickTrade;
                }
            }
        }

        public static void UpdateTextBox(TextBox textBox, string value, PriceType priceType, HorizontalAlignment normalTextAllignment = HorizontalAlignment.Right)
        {
            // Invalid prices show the invalid-price text for their validity, centred, in place of
            // the value; valid prices show value with the caller's alignment.
            PriceValidity validity = Dalneza.FrontEnd.ClientStation.Prices.PriceAid.PriceTypeToPriceValidity(priceType);
            if (validity == PriceValidity.Valid)
            {
                textBox.Text = value;
                textBox.TextAlign = normalTextAllignment;
            }
            else
            {
                textBox.Text = Formatting.GetInvalidPriceString(validity);
                textBox.TextAlign = HorizontalAlignment.Center;
            }
        }

        ///<summary>
        /// Sets up Price Up-Down control using instrument-defined parameters.
        ///</summary>
        ///<param name="priceUpDownControl">Price Up-Down control to setup from data.</param>
        ///<param name="instrument"></param>
        ///<param name="multiLegOrder">A value indicating whether a multi-leg order is being worked with.</param> 
        public static void SetupPriceUpDownData(PriceUpDown priceUpDownControl, InstrumentData instrument, bool multiLegOrder=false)
        {
            // Nothing happens if either argument is null. A multi-leg order takes the multi-leg
            // tick scheme and the multi-leg minimum increment, each looked up at price 0.0.
            if (priceUpDownControl != null && instrument != null)
            {
				priceUpDownControl.TickSizeScheme = (multiLegOrder ? instrument.MultiLegTickSizeScheme : instrument.TickSizeScheme);
				priceUpDownControl.Increment = instrument.GetTickSize(0.0, (multiLegOrder ? TickSizeType.MinOrderPriceIncrementMultiLeg : TickSizeType.MinOrderPriceIncrement));
                priceUpDownControl.Decimals = instrument.OrderDecimals;
                priceUpDownControl.DisplayDecimals = instrument.DisplayDecimals;
                priceUpDownControl.AllowDeciPips = instrument.AllowDecimalPips;
                priceUpDownControl.FormatFlags = PriceAid.GetFormatFlagsFromInstrumentData(instrument);
            }
        }

        public static TabPage GetTabPageByPoint(TabControl tabControl, Point point)
        {
            // GetTabRect works in the tab control's client coordinates, so point must be given in
            // those; the first tab whose header contains it is returned, or null.
            TabPage tabPage = null;

            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
                if (tabControl.GetTabRect(i).Contains(point))
                {
                    tabPage = tabControl.TabPages[i];
                    break;
                }
            }

            return tabPage;
        }

        public static Bitmap DummyIcon()
        {
            // 16 x 16 bitmap: each pass of the loop sets one pixel on both diagonals and on each
            // of the four edges, so after 16 passes the border and both diagonals are drawn.
            Bitmap result = new Bitmap(16, 16);

            for (int i = 0; i < 16; i++)
            {
                result.SetPixel(i, i, Color.FromKnownColor(KnownColor.Orchid));
                result.SetPixel(i, 15 - i, Color.FromKnownColor(KnownColor.Orchid));
                result.SetPixel(i, 0, Color.FromKnownColor(KnownColor.Orchid));
                result.SetPixel(i, 15, Color.FromKnownColor(KnownColor.Orchid));
                result.SetPixel(0, i, Color.FromKnownColor(KnownColor.Orchid));
                result.SetPixel(15, i, Color.FromKnownColor(KnownColor.Orchid));
            }

            return result;
        }

        public static int GetValidationImageIndex(ValidationStatus status)
        {
            // Only Error, Warning and Information get an icon; any other status returns
            // NoImageIndex.
            int result = NoImageIndex;

            if (status == ValidationStatus.Error)
            {
                result = Resources.GetIconIndex(StatusIcon.Error);
            }
            else if (status == ValidationStatus.Warning)
            {
                result = Resources.GetIconIndex(StatusIcon.Warning);
            }
            else if (status == ValidationStatus.Information)
            {
                result = Resources.GetIconIndex(StatusIcon.Information);
            }

            return result;
        }

        public static string GetValidationStatusText(IValidationResult result, bool all)
        {
            string sResult = "";

            // A null result, a Valid status or missing entries give an empty string.
            if (result != null && result.Status != ValidationStatus.Valid && result.ValidationEntries != null)
            {
                StringBuilder sb = new StringBuilder();
                ValidationStatus want = result.Status;
                // Unless all is true, only entries with the same status as the overall result are
                // listed, one per line, each followed by a newline. Example: overall Error with
                // entries Error "A", Warning "B", Error "C" gives "A", newline, "C", newline.
                foreach (ValidationInfo bibi in result.ValidationEntries)
                {
                    if (all || bibi.Status == want)
                    {
                        sb.AppendLine(bibi.Message);
                    }
                }
                sResult = sb.ToString();
            }

            return sResult;
        }

        public static void UpdatePriceDataNote(Label labelPriceDataNote, bool modifiedPrices, bool noDataAccess)
        {
            if (labelPriceDataNote == null)
            {
                return;
            }

            // No data access takes precedence over modified prices; when neither applies the label
            // is hidden but its old text is kept.
            bool somethingToShow = noDataAccess || modifiedPrices;
            if (somethingToShow)
            {
                labelPriceDataNote.Text = noDataAccess ? Strings.NoPriceDataAccessNote : Strings.ModifiedPricesNote;
            }
            labelPriceDataNote.Visible = somethingToShow;
        }

        public static void InitializeValidationProvider(Controls.ValidationProvider validationProvider)
        {
            // The provider receives the information, warning and error icons in that order.
            validationProvider.SetIcons(Resources.GetIcon(IconId.Information), Resources.GetIcon(IconId.Warning), Resources.GetIcon(IconId.Error));
        }

        public static void SetAmountLabel(Control control, InstrumentData instrument, string fallback, bool useFallbackAsDefault)
        {
            // A null instrument leaves the control's text unchanged.
            if (instrument != null)
            {
                control.Text = UIHelper.GetUnitText(instrument, fallback, LabelFormat.Label, useFallbackAsDefault);
            }
        }

        public static string GetUnitText(InstrumentData instrument, string fallback, LabelFormat format, bool useFallbackAsDefault = false)
        {
            if (instrument == null)
            {
                return fallback;
            }

            // The instrument's own trading units text, in the current UI culture, wins over every
            // type-based label.
            string result = instrument.GetTradingUnits(CultureInfo.CurrentUICulture);
            if (string.IsNullOrEmpty(result))
            {
                switch (instrument.Type)
                {
                    // Without own units, Fx instruments trading a precious metal get the ounces
                    // label, which is then formatted below like any other unit text.
                    case InstrumentTypes.FxBase:
                    case InstrumentTypes.FxCfd:
                    case InstrumentTypes.FxOption:
                    case InstrumentTypes.FxBarrierOption:
                    case InstrumentTypes.FxDigitalOption:
                    case InstrumentTypes.FxOneTouchOption:
                    case InstrumentTypes.FxNoTouchOption:
                    case InstrumentTypes.FxOptionComboMultiLeg:
                        if (InstrumentData.IsPreciousMetal(instrument.GetTradeCurrency()))
                        {
                            result = Strings.LabelAmountOunces;
                        }
                        else
                        {
                            // With useFallbackAsDefault the fallback is returned as given, without
                            // the case and colon formatting that every other path applies.
                            if (useFallbackAsDefault)
                            {
                                return fallback;
                            }
                            // Otherwise the type-based overload chooses the label and formats it
                            // itself, so the FormatString call below is not reached on this path.
                            return UIHelper.GetUnitText(instrument.Type, fallback, format);
                        }
                        break;
                    default:
                        if (useFallbackAsDefault)
                        {
                            return fallback;
                        }
                        return UIHelper.GetUnitText(instrument.Type, fallback, format);
                }
            }

            result = FormatString(result, format);

            return result;
        }

        public static string GetUnitText(InstrumentTypes instrumentType, string fallback, LabelFormat format)
        {
            string result;
            // Types are matched by exact value; unlisted types use the caller's fallback, or the
            // normal amount label when the fallback is null or empty.
            switch (instrumentType)
            {
                case InstrumentTypes.FxBase:
                case InstrumentTypes.FxCfd:
                case InstrumentTypes.FxOption:
                case InstrumentTypes.FxBarrierOption:
                case InstrumentTypes.FxDigitalOption:
                case InstrumentTypes.FxOneTouchOption:
                case InstrumentTypes.FxNoTouchOption:
                case InstrumentTypes.FxOptionComboMultiLeg:
                    result = Strings.LabelAmountNormal;
                    break;
                case InstrumentTypes.Cfd:
                case InstrumentTypes.SportsBook:
                case InstrumentTypes.CryptoCfd:
                    result = Strings.LabelAmountCfds;
                    break;
                case InstrumentTypes.Futures:
                    result = Strings.LabelAmountFutures;
                    break;
                case InstrumentTypes.Stock:
                    result = Strings.LabelAmountShares;
                    break;
                case InstrumentTypes.MutualFund:
                    result = Strings.LabelAmountMutualFunds;
                    break;
                case InstrumentTypes.ContractCompound:
                case InstrumentTypes.PhysicalSubscription:
                case InstrumentTypes.SharePrice:
                case InstrumentTypes.EquityIndex:
                    result = Strings.LabelAmountContractOptions;
                    break;
                default:
                    if (string.IsNullOrEmpty(fallback))
                    {
                        result = Strings.LabelAmountNormal;
                    }
                    else
                    {
                        result = fallback;
                    }
                    break;
            }
            result = FormatString(result, format);
            return result;
        }

        private static string FormatString(string input, LabelFormat labelFormat)
        {
            // Upper, Lower and Title drop surrounding spaces and trailing colons; Label and
            // StrippedLabel lower-case the text, capitalise its first letter and make sure it ends
            // in a colon. Example: "AMOUNT (LOTS)" with Label gives "Amount (lots):", and
            // "&Amount:" with Title gives "&amount", then "&Amount", then "Amount".
            switch (labelFormat)
            {
                case LabelFormat.Upper:
                    return input.Trim().TrimEnd(new char[] { ':' }).ToUpper();
                case LabelFormat.Lower:
                    return input.Trim().TrimEnd(new char[] { ':' }).ToLower();
                case LabelFormat.Title:
                    input = input.Trim().TrimEnd(new char[] { ':' }).ToLower();
                    input = CapitalizeFirstLetter(input);
                    return StripAcceleratorKeys(input);
                case LabelFormat.Label:
                    input = input.Trim().ToLower();
                    input = CapitalizeFirstLetter(input);
                    input = AddTralingColon(input);
                    return input;
                case LabelFormat.StrippedLabel:
                    // StrippedLabel removes accelerator markers before the colon is added, so a
                    // "(&X)" suffix is still recognised at the end of the text.
                    input = input.Trim().ToLower();
                    input = CapitalizeFirstLetter(input);
                    input = UIHelper.StripAcceleratorKeys(input);
                    input = AddTralingColon(input);
                    return input;
                default:
                    return input;
            }
        }

        private static string AddTralingColon(string input)
        {
            // A colon is appended only when the text does not already end with one, so applying
            // this twice adds one colon.
            if (!input.EndsWith(":"))
            {
                input += ":";
            }
            return input;
        }

        private static string CapitalizeFirstLetter(string input)
        {
            // The first letter, not the first character, is upper-cased using the current UI
            // culture, so leading markers such as '&' or digits are kept. Example: "&amount" gives
            // "&Amount"; text without any letter is returned unchanged.
            for (int i = 0; i < input.Length; i++)
			{
                if (Char.IsLetter(input[i]))
                {
                    return input.Substring(0, i) + CultureInfo.CurrentUICulture.TextInfo.ToUpper(input[i]).ToString() + input.Substring(i + 1);
                }
            }
            return input;
        }

        public static string GetNetPositionText(NetPosition position, InstrumentData instrument, bool includeLabel, bool forceDualPositionFormat, bool isDmaPrice = false)
        {
            if (instrument != null && position != null)
            {
                // The detailed format needs a non-zero long or short amount and a non-zero average
                // open price on at least one side, each compared with zero through
                // MathHelper.AlmostEqual2.
                if (!MathHelper.AlmostEqual2(position.Long, 0.0, 10) || !MathHelper.AlmostEqual2(position.Short, 0.0, 10))
                {
                    if (!MathHelper.AlmostEqual2(position.LongAverageOpenPrice, 0.0, 10) || !MathHelper.AlmostEqual2(position.ShortAverageOpenPrice, 0.0, 10))
                    {
                        // Dual positions, or callers forcing the dual layout, show long and short
                        // amounts with their own average prices; otherwise the overall amount and
                        // overall average price are shown.
                        if (position.IsDualPosition || forceDualPositionFormat)
                        {
                            string format = (includeLabel ? Strings.NetPositionLabel4 : Strings.NetPositionNoLabel4);
                            return String.Format(format, Formatting.FormatAmount(position.Long), Formatting.FormatMarketPrice(position.LongAverageOpenPrice, instrument, false), Formatting.FormatAmount(position.Short), Formatting.FormatMarketPrice(position.ShortAverageOpenPrice, instrument, isDmaPrice));
                        }
                        else
                        {
                            string format = (includeLabel ? Strings.NetPositionLabel2 : Strings.NetPositionNoLabel2);
                            return String.Format(format, Formatting.FormatAmount(position.Overall), Formatting.FormatMarketPrice(position.AverageOpenPrice, instrument, isDmaPrice));
                        }
                    }
                }
            }

            // Default display
            {
                // The default shows only the overall amount, or an empty value when position is
                // null; without a label the format is just the number.
                string format = (includeLabel ? Strings.NetPositionLabel1 : "{0}");
                return String.Format(format, position == null ? "" : Formatting.FormatAmount(position.Overall));
            }
        }

        public static string GetNetOrdersText(NetOrders orders, Instrument instrument, bool impactsLongNet)
        {
            if (orders != null && instrument != null)
            {
                // For the three listed instrument types orders are split into open and close
                // amounts; impactsLongNet chooses buy-to-open with sell-to-close or sell-to-open
                // with buy-to-close.
                if ((instrument.Type & (InstrumentTypes.SharePrice | InstrumentTypes.PhysicalSubscription | InstrumentTypes.ContractCompound)) != 0)
                {
                    if (impactsLongNet)
                    {
                        return string.Format(CultureInfo.CurrentCulture, Strings.NetOrdersBuyToOpenSellToClose2, Formatting.FormatAmount(orders.BuyToOpen), Formatting.FormatAmount(orders.SellToClose));
                    }
                    else
                    {
                        return string.Format(CultureInfo.CurrentCulture, Strings.NetOrdersSellToOpenBuyToClose2, Formatting.FormatAmount(orders.SellToOpen), Formatting.FormatAmount(orders.BuyToClose));
                    }
                }
                else
                {
                    return string.Format(CultureInfo.CurrentCulture, Strings.NetOrdersBuySell2, Formatting.FormatAmount(orders.Long, 0, 16), Formatting.FormatAmount(orders.Short, 0, 16));
                }
            }
            else
            {
                // Missing orders or instrument show "..." in both places so the layout stays the
                // same while data loads.
                return string.Format(CultureInfo.CurrentCulture, Strings.NetOrdersBuySell2, "...", "...");
            }
        }

        ///<summary>
        /// Applies styles and borders to the supplied menu with the default style
        ///</summary>
        ///<param name="menu">the menu to be given the treatment</param>
        public static void InitializeMenu(MenuStrip menu)
        {
            // Uses the current theme style from Resources.
            UIHelper.InitializeMenu(menu, Resources.ThemeStyle);
        }

        ///<summary>
        /// Applies styles and borders to the supplied menu
        ///</summary>
        ///<param name="menu">the menu to be given the treatment</param>
        ///<param name="style">the style to be used - Grid or Flat</param>
        public static void InitializeMenu(MenuStrip menu, ThemeStyle style)
        {
            menu.ImageList = Resources.Icons;
            // Each call creates a new renderer and colour table for the menu.
            menu.Renderer = new ClientStationToolStripRenderer(new ClientStationColorTable());
        }

        ///<summary>
        /// Applies styles and borders to the supplied tool strip with the default style
        ///</summary>
        ///<param name="toolStrip">the menu to be given the treatment</param>
        public static void InitializeToolStrip(ToolStrip toolStrip)
        {
            UIHelper.InitializeToolStrip(toolStrip, Resources.ThemeStyle);
        }

        ///<summary>
        /// Applies styles and borders to the supplied tool strip panel with the default style
        ///</summary>
        ///<param name="toolStripPanel">the tool strip parent to be given the treatment</param>
        public static void InitializeToolStripPanel(ToolStripPanel toolStripPanel)
        {
            UIHelper.InitializeToolStripPanel(toolStripPanel, Resources.ThemeStyle);
        }

        ///<summary>
        /// Applies styles and borders to the supplied tool strip panel
        ///</summary>
        ///<param name="toolStripPanel">the tool strip panel to be given the treatment</param>
        ///<param name="style">the style to be used - Grid or Flat</param>
        public static void InitializeToolStripPanel(ToolStripPanel toolStripPanel, ThemeStyle style)
        {
            toolStripPanel.Renderer = new ClientStationToolStripRenderer(new ClientStationColorTable());
        }

        ///<summary>
        /// Applies styles and borders to the supplied tool strip
        ///</summary>
        ///<param name="toolStrip">the menu to be given the treatment</param>
        ///<param name="style">the style to be used - Grid or Flat</param>
        public static void InitializeToolStrip(ToolStrip toolStrip, ThemeStyle style)
        {
            toolStrip.ImageList = Resources.Icons;
            toolStrip.Renderer = new ClientStationToolStripRenderer(new ClientStationColorTable());
        }

        ///<summary>
        /// Dereferences the images and renderer so that the tool strip will be garbage collected.
        ///</summary>
        ///<param name="toolStrip">The toolStrip to tear down</param>
        public static void TearDownToolStrip(ToolStrip toolStrip)
        {
            // Clears the references set by InitializeToolStrip.
            toolStrip.ImageList = null;
            toolStrip.Renderer = null;
        }

        ///<summary>
        /// Dereferences the renderer so the tool strip panel will be garbage collected.
        ///</summary>
        ///<param name="toolStripPanel">The toolStripPanel to tear down</param>
        public static void TearDownToolStripPanel(ToolStripPanel toolStripPanel)
        {
            toolStripPanel.Renderer = null;
        }

        /// <summary>
        /// Attempts to set the tooltip for the control
        /// <example>
        /// SetToolTip(myToolTip, someControl, string.Empty);
        /// </example>
        /// </summary>
        /// <param name="tooltipControl"></param>
        /// <param name="control">The control.</param>
        /// <param name="text">Text to be displayed. Pass an empty string instead of null to clear the tooltip text.</param>
        /// <returns>bool indicating whether the tooltip was set or not</returns>
        public static bool SetToolTip(ToolTip tooltipControl, Control control, string text)
        {
            // Goes through the delegate set in the static constructor.
            return s_setToolTipInternal(tooltipControl, control, text);
        }

        private static readonly Func<ToolTip, Control, string, bool> s_setToolTipInternal;

        private static bool SetToolTipInternal(ToolTip tooltipControl, Control control, string text)
        {
            // A null tooltip component is not an error and just reports false, while a null
            // control throws ArgumentNullException.
            if (tooltipControl == null)
            {
                return false;
            }

            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // Setting text requires that neither the control nor any parent is disposed or
            // disposing; passing null skips that check, so a tooltip can be cleared on a control
            // that is being torn down.
            if (text != null && !IsControlReadyForTooltip(control))
            {
                return false;
            }

            string currentText = tooltipControl.GetToolTip(control);
            // Unchanged text returns false without calling SetToolTip, and null counts as equal to
            // the empty string that GetToolTip returns for a control without a tooltip.
            if (text == currentText || (text == null && currentText == ""))
            {
                return false;
            }

            tooltipControl.SetToolTip(control, text);
            return true;
        }

        /// <summary>
        /// Strips Windows Forms accelerator keys from a string. Also removes the "(&x)" that appears with some text
        /// </summary>
        /// <param name="input">String to process.</param>
        /// <returns>the input string without accelerator keys</returns>
        public static string StripAcceleratorKeys(string input)
        {
            // Null input gives null.
            if (input == null)
            {
                return null;
            }

            int length = input.Length;
            // A trailing "(&X)" block of exactly four characters is removed and the rest trimmed;
            // the character at the X position is not checked. Example: "Open (&O)" has length 9,
            // with '(' at 5, '&' at 6 and ')' at 8, so it becomes "Open".
            if (length >= 4 && input[length - 4] == '(' && input[length - 3] == '&' && input[length - 1] == ')')
            {
                // Remove '(&X)' i.e. last 4 characters,
                input = input.Remove(length - 4, 4).Trim();
            }

            // Remove trailing '&' and preseve '&&'
            return input.Replace("&&", PreserveAndString).Replace("&", "").Replace(PreserveAndString, "&");
        }

        ///<summary>
        /// Strips the ellipsis from the end of a string
        ///</summary>
        ///<param name="text">The string to process</param>
        ///<returns></returns>
        public static string StripEllipsis(string text)
        {
            // Null input gives null.
            if (text == null)
            {
                return null;
            }

            string result = text;
            // Only one trailing group of three ASCII dots is removed. Example: "Open..." becomes
            // "Open", while "Wait...." becomes "Wait.".
            if (result.EndsWith("..."))
            {
                result = result.Remove(result.Length - 3);
            }

            return result;
        }

        ///<summary>
        /// Returns the Trade Idea Tooltip text for the given Button.
        ///</summary>
        ///<param name="info">The TradeIdeaButtonInfo to check for a tooltip value</param>
        public static string GetInstrumentTypeTooltipText(TradeMakerInfo info, bool doubleClickLaunchesTM)
        {
            string getInstrumentCategoryButtonTooltipTextResult = String.Empty;

            // A null info or a missing idea list gives an empty tooltip.
            if (info != null && info.TradeIdeaList != null)
            {
                getInstrumentCategoryButtonTooltipTextResult = GetInstrumentTypeTooltipText(info.TradeIdeaList, doubleClickLaunchesTM);
            }

            return getInstrumentCategoryButtonTooltipTextResult;
        }

        ///<summary>
        /// Returns the Trade Idea Tooltip text for the given Button.
        ///</summary>
        ///<param name="tradeIdeaList">A list of TradeIdea objects</param>
        public static string GetInstrumentTypeTooltipText(IList<TradeIdea> tradeIdeaList, bool doubleClickLaunchesTM)
        {
            var getInstrumentCategoryButtonTooltipTextResult = String.Empty;

            // Text appears only if at least one idea is neither Favorite nor Hidden, but the count
            // and the single-description case below use the whole list. Example: two ideas, one
            // hidden, give the plural text with count 2.
            if (tradeIdeaList != null && tradeIdeaList.Count > 0)
            {
                var foundTradeIdea = false;
                foreach (var tradeIdea in tradeIdeaList)
                {
                    if (tradeIdea.UserState != TradeIdeaUserState.Favorite && tradeIdea.UserState != TradeIdeaUserState.Hidden)
                    {
                        foundTradeIdea = true;
                        break;
                    }
                }

                if (foundTradeIdea)
                {
                    // The heading line is included only when a double click launches the trade
                    // maker.
                    if (doubleClickLaunchesTM)
                    {
                        getInstrumentCategoryButtonTooltipTextResult += Strings.ToolTipTradeIdeaHeading + Environment.NewLine;
                    }

                    if (tradeIdeaList.Count == 1)
                    {
                        getInstrumentCategoryButtonTooltipTextResult += tradeIdeaList[0].Description;
                    }
                    else 
                    {
                        getInstrumentCategoryButtonTooltipTextResult += String.Format(Strings.ToolTipTradeIdeas1, tradeIdeaList.Count);
                    }
                }
            }
            return getInstrumentCategoryButtonTooltipTextResult;
        }

        public static string FormatDateTimeToolTip(DateTime dateTime, DateTimeFormatType formatType, DateTimeToolTipType dateTimeToolTipType)
        {
            // Passes a null culture, leaving the culture choice to Formatting.FormatDateTime.
            return FormatDateTimeToolTip(null, dateTime, formatType, dateTimeToolTipType);
        }

        public static string FormatDateTimeToolTip(CultureInfo culture, DateTime dateTime, DateTimeFormatType formatType, DateTimeToolTipType dateTimeToolTipType)
        {
            string result = "";
            // An empty DateTime gives an empty tooltip.
            if (!dateTime.IsEmpty())
            {
                if (dateTimeToolTipType == DateTimeToolTipType.Gmt)
                {
                    // GMT tooltips convert local times to UTC; Utc and Unspecified values are
                    // formatted as they are, with the UTC time-zone flag.
                    if (dateTime.Kind == DateTimeKind.Local)
                    {
                        dateTime = dateTime.ToUniversalTime();
                    }
                    string s = Formatting.FormatDateTime(culture, dateTime, formatType, DateTimeFormatFlags.UtcTimeZone);
                    result = string.Format(Strings.DateTimeFormatWithGmt1, s);
                }
                else if (dateTimeToolTipType == DateTimeToolTipType.Local)
                {
                    // Local means exchange-local here: the value is formatted as given, with the
                    // market local time label and no conversion.
                    string s = Formatting.FormatDateTime(culture, dateTime, formatType, DateTimeFormatFlags.LocalTimeZone);
                    result = String.Format("{0} {1}", s, Strings.MarketLocalTime);
                }
                else if (dateTimeToolTipType == DateTimeToolTipType.UserLocal)
                {
                    // UserLocal converts UTC values to the machine's local time and labels them as
                    // local time; any other tooltip type gives an empty string.
                    if (dateTime.Kind == DateTimeKind.Utc)
                    {
                        dateTime = dateTime.ToLocalTime();
                    }
                    string s = Formatting.FormatDateTime(culture, dateTime, formatType, DateTimeFormatFlags.LocalTimeZone);
                    result = String.Format("{0} {1}", s, Strings.LocalTime);
                }
            }
            return result;
        }

        public static float GetFontSize(ClientStationFontSize size)
        {
            // Unknown sizes fall back to the same 9.75 point size as Default.
            switch (size)
            {
                case ClientStationFontSize.Smallest:
                    return 7.25f;
                case ClientStationFontSize.Smaller:
                    return 8.25f;
                case ClientStationFontSize.Default:
                    return 9.75f;
                case ClientStationFontSize.Larger:
                    return 14.25f;
                case ClientStationFontSize.Largest:
                    return 20.25f;
                default:
                    return 9.75f;
            }
        }

        public static FontStyle GetBoldStyle(Font font)
        {
            // Bold is added to the existing style only if the font family supports the combined
            // style; otherwise the style is returned unchanged. GetItalicStyle below follows the
            // same rule for italics.
            if (!font.FontFamily.IsStyleAvailable(font.Style | FontStyle.Bold))
            {
                return font.Style;
            }
            return font.Style | FontStyle.Bold;
        }

        public static FontStyle GetItalicStyle(Font font)
        {
            if (!font.FontFamily.IsStyleAvailable(font.Style | FontStyle.Italic))
            {
                return font.Style;
            }
            return font.Style | FontStyle.Italic;
        }

        public static int GetInstrumentIconIndex(Instrument instrument)
        {
            InstrumentData persistInstrument;
            // A lookup failure with ArgumentException falls back to NoInstrument unless
            // Util.IsCriticalException classifies it as critical, in which case it is rethrown.
            try
            {
                persistInstrument = ClientStation.Shell.Instruments.GetInstrument(instrument);
            }
            catch (ArgumentException exc)
            {
                persistInstrument = InstrumentData.NoInstrument;
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
            }
            // An instrument the shell cannot resolve gets the not-tradable icon for its type, with
            // no sub type.
            if (!persistInstrument.IsValid)
            {
                return Resources.GetIconIndex(UIHelper.GetInstrumentIconId(instrument.Type, InstrumentSubTypes.None, ContractIconType.NotTradableSymbol));
            }
            else
            {
                return UIHelper.GetInstrumentIconIndex(persistInstrument);
            }
        }

        public static int GetInstrumentIconIndex(InstrumentData instrumentData)
        {
            if (instrumentData == null)
            {
                // A null instrument gives index 0.
                return 0;
            }
            // Tradable instruments use the normal icon variant, untradable ones the not-tradable
            // variant.
            ContractIconType optionType = instrumentData.IsTradable ? ContractIconType.Normal : ContractIconType.NotTradableSymbol;
            return Resources.GetIconIndex(UIHelper.GetInstrumentIconId(instrumentData.Type, instrumentData.SubType, optionType));
        }

        public static int GetInstrumentIconIndex(InstrumentData instrumentData, ContractIconType iconType)
        {
            if (instrumentData == null)
            {
                // A null instrument gives index 0; otherwise the caller's icon variant is used for
                // the instrument's type and sub type.
                return 0;
            }
            return Resources.GetIconIndex(UIHelper.GetInstrumentIconId(instrumentData.Type, instrumentData.SubType, iconType));
        }

        public static int GetMovementIconId(PriceMovement direction, bool useAlternativeColors)
        {
            int index;
            // Up and Down pick the normal or alternative arrow; any other movement returns the
            // index of the empty system icon.
            if (direction == PriceMovement.Up)
            {
                if (useAlternativeColors)
                {
                    index = Resources.GetIconIndex(OtherIcon.AlternativePriceUp);
                }
                else
                {
                    index = Resources.GetIconIndex(OtherIcon.PriceUp);
                }
            }
            else if (direction == PriceMovement.Down)
            {
                if (useAlternativeColors)
                {
                    index = Resources.GetIconIndex(OtherIcon.AlternativePriceDown);
                }
                else
                {
                    index = Resources.GetIconIndex(OtherIcon.PriceDown);
                }
            }
            else
            {
                index = Resources.GetIconIndex(SystemIcon.Empty);
            }
            return index;
        }

        public static int GetInstrumentIconId(InstrumentData instrumentData)
        {
            // instrumentData must not be null here, because its properties are read without a
            // check.
            ContractIconType optionType = instrumentData.IsTradable ? ContractIconType.Normal : ContractIconType.NotTradableSymbol;
            return GetInstrumentIconId(instrumentData.Type, instrumentData.SubType, optionType);
        }

        public static int GetInstrumentIconId(InstrumentTypes type, InstrumentSubTypes subType = InstrumentSubTypes.None, ContractIconType iconType = ContractIconType.Normal)
        {
            // The result is a base id chosen by type and sub type plus the numeric value of
            // iconType as an offset. Types matching no branch keep base 0, so the result is just
            // the offset.
            int resIconId = 0;

            // Fx types are tested by bit mask before the pips group, so an Fx instrument never
            // gets the TradeOptions adjustment below.
            if ((type & (InstrumentTypes.FxBase | InstrumentTypes.FxCfd)) != 0)
            {
                if (subType == InstrumentSubTypes.MixedPrecious)
                {
                    resIconId = 1300;
                }
                else
                {
                    resIconId = 500;
                }
            }
            else if ((type & InstrumentTypes.AllInstrumentsWithPips) != 0)
            {
                if (subType == InstrumentSubTypes.MixedPrecious)
                {
                    resIconId = 1300;
                }
                else
                {
                    resIconId = 500;
                }

                // Within the pips group an iconType of None is replaced by TradeOptions before the
                // offset is added.
                if (iconType == ContractIconType.None)
                {
                    iconType = ContractIconType.TradeOptions;
                }
            }
            else if ((type & InstrumentTypes.Futures) != 0)
            {
                resIconId = 800;
            }
            else
            {
                // Remaining types are matched by exact value, so combined flags match only when
                // listed, as with the ExchangeTradedFund | Stock case.
                switch (type)
                {
                    // CFD
                    case InstrumentTypes.Cfd:
                    switch(subType)
                    {
                        case InstrumentSubTypes.ATR:
                        case InstrumentSubTypes.Volatility:
                        case InstrumentSubTypes.Inverted:
                            resIconId = 1600;
                            break;
                        default:
                            resIconId = 600;
                            break;
                    }
                    break;

                    case InstrumentTypes.SportsBook:
                        resIconId = 1500;
                        break;

                    case InstrumentTypes.Stock:
                        switch (subType)
                        {
                            case InstrumentSubTypes.Dark:
                            case InstrumentSubTypes.Dlm:
                            case InstrumentSubTypes.Inverted:
                                resIconId = 1700;
                                break;

                            case InstrumentSubTypes.NormalizedUnitPrice:
                                resIconId = 1900;
                                break;

                            default:
                                resIconId = 700;
                                break;
                        }
                        break;

                    case InstrumentTypes.ExchangeTradedFund:
                    case InstrumentTypes.ExchangeTradedFund | InstrumentTypes.Stock:
                        resIconId = 1800;
                        break;

                     case InstrumentTypes.MutualFund:
                        resIconId = 900;
                        break;

                    // Contract Options, Forwards
                    case InstrumentTypes.ContractOption:
                        resIconId = 1000;
                        break;

                    // Crypto CFD
                    case InstrumentTypes.CryptoCfd:
                        switch (subType)
                        {
                            case InstrumentSubTypes.TokenCrypto:
                            case InstrumentSubTypes.AssetToken:
                                resIconId = 2600;
                                break;
                            case InstrumentSubTypes.NFT:
                            case InstrumentSubTypes.AssetNFT:
                                resIconId = 2700;
                                break;
                            case InstrumentSubTypes.Blockchain:
                            case InstrumentSubTypes.AssetBlockchain:
                                resIconId = 2900;
                                break;
                            default:
                                resIconId = 1400;
                                break;
                        }
                        break;
                    case InstrumentTypes.ContractCompound:
                        resIconId = 1100;
                        break;

                    case InstrumentTypes.PhysicalSubscription:
                        resIconId = 1200;
                        break;

                    // Share Price (CFD)
                    case InstrumentTypes.SharePrice:
                        resIconId = 2400;
                        break;

                    case InstrumentTypes.DeliverableSharePrice:
                        resIconId = 2500;
                        break;
                    case InstrumentTypes.EquityIndex:
                        resIconId = 2800;
                        break;

                    case InstrumentTypes.None:
                        resIconId = 400;
                        break;
                }
            }
            // Example: FxCfd with sub type None and iconType Normal gives 500 +
            // (int)ContractIconType.Normal.
            return resIconId + (int)iconType;
        }

        public static int GetCategoryIconId(InstrumentCategory category)
        {
            // These category ids are returned as they are, with no icon type offset; unlisted
            // categories return 400.
            switch (category)
            {
                case InstrumentCategory.CurrencyCfd:
                    return 500;

                case InstrumentCategory.SportsCfd:
                case InstrumentCategory.ReutersCfd:
                    return 508;

                case InstrumentCategory.IndexCfd:
                    return 600;

                case InstrumentCategory.StockCfd:
                    return 700;

                case InstrumentCategory.MutualFund:
                    return 1200;

                case InstrumentCategory.ContractOption:
                    return 900;

                case InstrumentCategory.StockOption:
                    return 800;

                case InstrumentCategory.ExchangeTradedFund:
                    return 1800;

                case InstrumentCategory.ContractForward:
                    return 1000;

                case InstrumentCategory.EventContractCfd:
                    return 2500;

                case InstrumentCategory.CryptoCfd:
                    return 2800;

                default:
                    return 400;
            }
        }

        public static bool OnlyHasInstrumentsOfType(IDataObject data, InstrumentTypes types, InstrumentOptions options)
        {
            IList<InstrumentPersistData> dragInstruments;
            InstrumentDataList filteredInstruments;
            // True only when every dragged entry survives the type and option filter. Example:
            // three dragged instruments of which two match gives false; data that is not a drag
            // list gives false.
            if (GetInstrumentList(data, types, options, ForexOptionStrategyTypes.None, out dragInstruments, out filteredInstruments))
            {
                return (dragInstruments.Count == filteredInstruments.Count);
            }
            return false;
        }

        public static bool HasInstruments(IDataObject data, InstrumentTypes types, InstrumentOptions options = InstrumentOptions.None, ForexOptionStrategyTypes strategyTypes = ForexOptionStrategyTypes.None)
        {
            IList<InstrumentPersistData> dragInstruments;
            InstrumentDataList filteredInstruments;
            if (GetInstrumentList(data, types, options, strategyTypes, out dragInstruments, out filteredInstruments))
            {
                // At least one dragged entry must survive the filter.
                return (filteredInstruments.Count >= 1);
            }
            return false;
        }

        private static bool GetInstrumentList(IDataObject data, InstrumentTypes types, InstrumentOptions options, ForexOptionStrategyTypes strategyTypes, out IList<InstrumentPersistData> dragInstruments, out InstrumentDataList filteredInstruments)
        {
            // Both outputs stay null when the data object cannot be read as a drag list.
            dragInstruments = null;
            filteredInstruments = null;

            DragAssist assist = new DragAssist();
			if (assist.PopulateFromDataObject(data))
			{
				// Outside workspace edit mode only active instruments are accepted; the filter
				// also uses the client's trade region.
				if (!ClientStation.Shell.EditMode)
				{
					options |= InstrumentOptions.ActiveOnly;
				}
				dragInstruments = assist.DragList;
				filteredInstruments = ClientStation.Shell.Instruments.GetInstruments(dragInstruments, ClientStation.Shell.ClientTradePreferences.TradeRegion, types, options, strategyTypes);
				return true;
			}
            return false;
        }

        public static bool GetInstrumentsFromDataObject(IDataObject data, InstrumentTypes types, InstrumentOptions options, out InstrumentDataList droppedInstruments)
        {
            // -1 passes no upper limit on the number of instruments.
            return GetInstrumentsFromDataObject(data, types, options, -1, out droppedInstruments);
        }

        public static bool GetInstrumentsFromDataObject(IDataObject data, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, out InstrumentDataList droppedInstruments)
        {
            return GetInstrumentsFromDataObject(data, types, options, maxNoOfInstruments, ForexOptionStrategyTypes.None, out droppedInstruments);
        }

        public static bool GetInstrumentsFromDataObject(IDataObject data, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, ForexOptionStrategyTypes strategyTypes, out InstrumentDataList droppedInstruments)
        {
            // Edit mode is read once so both checks below use the same value.
            bool editWorkspaceMode = ClientStation.Shell.EditMode;

            // The output list is created before any check, so it is non-null even when the method
            // returns false.
            droppedInstruments = new InstrumentDataList();
            DragAssist assist = new DragAssist();
            if (!assist.PopulateFromDataObject(data))
            {
                return false;
            }
            if (!editWorkspaceMode)
            {
				options |= InstrumentOptions.ActiveOnly;
			}

            IList<InstrumentPersistData> dragInstruments = assist.DragList;
            InstrumentDataList filteredInstruments = ClientStation.Shell.Instruments.GetInstruments(dragInstruments, ClientStation.Shell.ClientTradePreferences.TradeRegion, types, options, strategyTypes);
            // In edit mode a single dragged group or collection dropped where one instrument is
            // wanted opens a dialog to pick which member to use.
            bool checkWhatIndex = editWorkspaceMode && (maxNoOfInstruments == 1) && (dragInstruments.Count == 1) && ClientStation.Shell.Instruments.IsInstrumentGroupOrCollection(dragInstruments[0]);
            if (checkWhatIndex)
            {
                using (WhatIndexForm whatIndexForm = new WhatIndexForm())
                {
                    whatIndexForm.Filter = types;
                    whatIndexForm.InstrumentList = filteredInstruments;
                    whatIndexForm.PersistData = dragInstruments[0];

                    DialogResult dialogResult = whatIndexForm.ShowDialog(ClientStation.Shell.MainWindow);
                    if (dialogResult == DialogResult.OK)
                    {
                        int instrumentIndex = whatIndexForm.InstrumentIndex;
                        // Only an index inside the filtered list is taken; a cancelled dialog or a
                        // bad index leaves the list empty and returns false.
                        if (instrumentIndex >= 0 && instrumentIndex < filteredInstruments.Count)
                        {
                            droppedInstruments.Add(filteredInstruments[instrumentIndex]);
                        }
                    }
                    return droppedInstruments.Count > 0;
                }
            }
            else
            {
                // -1 takes every filtered instrument; any other limit keeps the first ones in
                // order. Example: limit 2 with five filtered instruments keeps the first two.
                if (maxNoOfInstruments == -1)
                {
                    droppedInstruments.AddRange(filteredInstruments);
                }
                else
                {
                    int size = Math.Min(filteredInstruments.Count, maxNoOfInstruments);
                    for (int i = 0; i < size; i++)
                    {
                        droppedInstruments.Add(filteredInstruments[i]);
                    }
                }

                if (droppedInstruments.Count > 0 && (options & InstrumentOptions.AllowDuplicates) == InstrumentOptions.AllowDuplicates)
                {
                    droppedInstruments.RemoveDuplicates();
                }

                return droppedInstruments.Count > 0;
            }
        }

        public static bool GetContractParametersFromDataObject(IDataObject data, out IList<ContractParameters> contractParametersList)
        {
            // The output is an empty list when the data cannot be read, and on success it is
            // replaced by the drag helper's own list.
            contractParametersList = new List<ContractParameters>();
            DragAssist assist = new DragAssist();
            if (!assist.PopulateFromDataObject(data))
            {
                return false;
            }

            contractParametersList = assist.ContractParameters;
            return contractParametersList.Count > 0;
        }

        public static bool GetInstrumentsFromModuleParameters(ModuleParameters parameters, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, out InstrumentDataList returnInstruments)
        {
            // Returns false for a null or empty result, with returnInstruments left as received
            // from the helper.
            returnInstruments = ModuleParameterHelper.GetInstrumentsFromModuleParameters(parameters, types, options, maxNoOfInstruments);
            return (returnInstruments != null && returnInstruments.Count > 0);
        }

        public static Icon GetResourceIcon(int iconId)
        {
            // Icon ids are translated to image list indexes before the icon is fetched.
            int imageIndex = Resources.GetIconIndex(iconId);
            return GetResourceIconFromIndex(imageIndex);
        }

        public static Icon GetResourceIconFromIndex(int index)
        {
            // An index of -1 returns null instead of fetching from the image list.
            if (index > Resources.Icons.Images.Count || index == -1)
            {
                return null;
            }
            return Resources.GetIconAtIndex(index);
        }

        ///<summary>
        /// Writes the specified icon to a file in the local user Generic Application folder so chart server can access it.
        ///</summary>
        ///<param name="iconId">The icon resource ID</param>
        /// <returns>the path of the icon</returns>
        public static string WriteResourceIconToFile(int iconId)
        {
            int imageIndex = Resources.GetIconIndex(iconId);
            // A negative index means the icon id is not in the image list, so no file is written
            // and an empty path is returned.
            if (imageIndex < 0)
            {
                return "";
            }
            string fileName = "";
            try
            {
                string dirName = ClientStation.Shell.GetLocalGenericApplicationDataFolder();
                // The file name depends only on the image index, so writing the same icon again
                // overwrites the same file in the local application data folder.
                string iconName = "Icon_" + imageIndex.ToString(CultureInfo.InvariantCulture) + ".png";
                fileName = System.IO.Path.Combine(dirName, iconName);
                Image im = Resources.Icons.Images[imageIndex];
                im.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception e)
            {
                // Critical exceptions are rethrown; any other failure is logged as a warning and
                // reported to the caller as an empty path.
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
                ClientStation.Log.Warn("UIHelper.WriteResourceIconToFile - failed to save instrument icon to file: '" + fileName + "'", e);
                fileName = "";
            }
            return fileName;
        }
        
        internal static void EnsureVisibleWithoutRightScrolling(TreeNode node)
        {
            // EnsureVisible can scroll the tree sideways to show a deep node; the message sent
            // next scrolls back to the left edge.
            node.EnsureVisible();
            // WM_HSCROLL with SB_LEFT
            NativeMethods.SendMessage(new HandleRef(node.TreeView, node.TreeView.Handle), 0x0114, new IntPtr(6), IntPtr.Zero);
        }

        private static SimpleComboItem PutCallTypeToComboItem(PutCallType putCallType)
        {
            // The put/call value is stored as the item's integer data, which
            // ComboItemToPutCallType casts back.
            return new SimpleComboItem(StringHelper.GetString(putCallType), (int)putCallType);
        }

        public static PutCallType ComboItemToPutCallType(object comboItem)
        {
            // Anything that is not a SimpleComboItem, including null, maps to PutCallType.None.
            SimpleComboItem item = comboItem as SimpleComboItem;
            if (item == null)
            {
                return PutCallType.None;
            }
            return (PutCallType)(item.IntData);
        }

        public static BindingList<SimpleComboItem> PutCallTypeListToComboItemList(IEnumerable<PutCallType> putCalls)
        {
            BindingList<SimpleComboItem> result = new BindingList<SimpleComboItem>();
            if (putCalls != null)
            {
                foreach (PutCallType putCallType in putCalls)
                {
                    result.Add(PutCallTypeToComboItem(putCallType));
                }
            }

            return result;
        }

        public static void SetPutCallAgainstCombo(ComboBox comboBox, PutCallType newPutCallType)
        {
            // The first matching item is selected; if none matches, the selection is cleared with
            // -1.
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                PutCallType putCallType = ComboItemToPutCallType(comboBox.Items[i]);
                if (putCallType == newPutCallType)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
            comboBox.SelectedIndex = -1;
        }

        public static void SetCueText(TextBox textBox, string cueText)
        {
            // The cue banner is sent directly to the text box window; reading Handle creates the
            // window if it does not exist yet.
            NativeMethods.SendMessage(new HandleRef(textBox, textBox.Handle), NativeMethods.EM_SETCUEBANNER, IntPtr.Zero, cueText);
        }

        public static void SetCueText(ComboBox comboBox, string cueText)
        {
            // cbSize must be filled in before GetComboBoxInfo, as the Win32 call requires; the
            // banner then goes to the combo's edit child window, and if the call fails nothing is
            // sent.
            NativeMethods.COMBOBOXINFO comboBoxInfo = new NativeMethods.COMBOBOXINFO();
            comboBoxInfo.cbSize = Marshal.SizeOf(comboBoxInfo);
            if (NativeMethods.GetComboBoxInfo(comboBox.Handle, ref comboBoxInfo))
            {
                NativeMethods.SendMessage(comboBoxInfo.hwndItem, NativeMethods.EM_SETCUEBANNER, IntPtr.Zero, cueText);
            }
        }

        public static void SetMultiLanguageStringControl(MultiLanguageTextBox textBox, MultiLanguageString multiLangString, IEnumerable<string> languages, bool editMode)
        {
            // Edit mode and the string are set before InitializeControl so the control initialises
            // from them.
            textBox.EditWorkSpaceMode = editMode;
            textBox.MultiLanguageString = multiLangString;
            textBox.InitializeControl();
        }

        public static void LaunchModule(ToolStripMenuItem menuItem, IList<InstrumentData> instruments, string account, IStatisticsContext stats, ControlLocation callerLocation, int clientId = -1)
        {
			// Shortcut with no contract parameters, no allocation key and amount 0, which the full
			// overload does not apply.
			UIHelper.LaunchModule(menuItem, instruments, null, null, account, 0, stats, callerLocation, clientId: clientId);
        }

        ///<summary>
        /// Launch a specific module by name with only one dragged instrument.
        ///</summary>
        /// <param name="menuItem">Which menu item was clicked</param>
        /// <param name = "instrument">Dragged instruments</param>
        /// <param name="allocationKey">The key to select on the tile</param>
        /// <param name="account">The account to select on the ticket</param>
        /// <param name="amount">The amount to select on the ticket</param>
        /// <param name="stats">Statistics context of the current module (for opening another one)</param>
        /// <param name="callerLocation">screen location to launch the module.</param>
        public static void LaunchModule(ToolStripMenuItem menuItem, InstrumentData instrument, AllocationKeyInfo allocationKey, string account, double amount, IStatisticsContext stats, ControlLocation callerLocation, int clientId = -1)
        {
            // Wraps the single instrument in a one-element array.
            LaunchModule(menuItem, new InstrumentData[] { instrument }, allocationKey, account, amount, stats, callerLocation, clientId);
        }

        ///<summary>
        /// Launch a specific module by name with the dragged instruments.
        ///</summary>
        /// <param name="menuItem">Which menu item was clicked</param>
        /// <param name = "instruments">Dragged instruments</param>
        /// <param name="allocationKey">The key to select on the tile</param>
        /// <param name="account">The account to select on the ticket</param>
        /// <param name="amount">The amount to select on the ticket</param>
        /// <param name="stats">Statistics context of the current module (for opening another one)</param>
        /// <param name="callerLocation">screen location to launch the module.</param>
		public static void LaunchModule(ToolStripMenuItem menuItem, IList<InstrumentData> instruments, AllocationKeyInfo allocationKey, string account, double amount, IStatisticsContext stats, ControlLocation callerLocation, int clientId = -1)
        {
			// Passes null contract parameters to the full overload.
			UIHelper.LaunchModule(menuItem, instruments, null, allocationKey, account, amount, stats, callerLocation, clientId: clientId);
        }

        ///<summary>
        /// Launch a specific module by name.
        ///</summary>
        /// <param name="menuItem">Which menu item was clicked</param>
        /// <param name = "instruments">Dragged instruments</param>
        /// <param name="contractParametersList">Dragged contract parameters</param>
        /// <param name="allocationKey">The key to select on the tile</param>
        /// <param name="account">The account to select on the ticket</param>
        /// <param name="amount">The amount to select on the ticket</param>
        /// <param name="stats">Statistics context of the current module (for opening another one)</param>
        /// <param name="callerLocation">screen location to launch the module.</param>
        /// <param name="amountValueFormat">How does the user specify the order amount?</param>
        /// <param name="amountValue">Specified amount in the specified format.</param>
        public static void LaunchModule(ToolStripMenuItem menuItem, IList<InstrumentData> instruments, IList<ContractParameters> contractParametersList, AllocationKeyInfo allocationKey, string account, double amount, IStatisticsContext stats, ControlLocation callerLocation, AmountInputFormat amountValueFormat = AmountInputFormat.Undefined, double amountValue = double.NaN, int clientId = -1)
        {
            // Nothing is launched unless the menu item's Tag holds a ModuleItem and an instrument
            // list is given.
            ModuleItem moduleItem = menuItem == null ? null : menuItem.Tag as ModuleItem;
            if (moduleItem != null && instruments != null)
            {
                ModuleParameters parameters = new ModuleParameters();
                // General approach for setting the instruments:
                // 1. Take the types of the dragged instruments (typically 1)
                // 2. Take the types of the module to be launched and keep only the ones that are found in the dragged instruments (step 1).
                // 3. If the result found in step 2 is a valid type of any of the dragged instruments (step 1), then set this type to be passed over.
                // Basically this process will determine the concrete results mentioned in the bullets below:
                // a. If the dragged instrument is an FxBase (+Fx Calendar appealing?) and the module is FxBid/Ask and the user presses the shift modifier,
                //    then the result type will be InstrumentTypes.FxBase (see step 3) which will ensure that the Fx Bid/Ask Ticket will appear with FxBase.
                // b. If the dragged instrument is an FxCfd (+Fx Calendar appealing?) and the module is FxBid/Ask and the user presses the shift modifier,
                //    then the result type will be InstrumentTypes.FxCfd (see step 3) which will ensure that the Fx Bid/Ask Ticket will appear with FxCfd.
                // c. If the dragged instrument is an instrument different than defined in bullets a) and b) and the module is FxBid/Ask, an attempt is made
                //    to get the corresponding instruments.
                for (int index = 0; index < instruments.Count; index++)
                {
                    // The intersection keeps the instrument's possible types that the module
                    // accepts; if that includes the instrument's current type it is narrowed to
                    // that type. Example: possible FxBase | FxCfd, current FxCfd, module accepting
                    // both gives FxCfd, which equals the current type, so the instrument is passed
                    // as it is.
                    InstrumentTypes intersection = instruments[index].InstrumentTypes & moduleItem.CompatibleInstruments;
                    if ((intersection & instruments[index].Type) != 0)
                    {
                        intersection &= instruments[index].Type;
                    }
                    if ((intersection == instruments[index].Type) ||
                        ((intersection == InstrumentTypes.Cfd) && (instruments[index].Type == InstrumentTypes.SportsBook)) ||
                        ((intersection | InstrumentTypes.AllInstrumentsWithPips) == InstrumentTypes.AllInstrumentsWithPips))
                    {
                        parameters.Instruments.Add(instruments[index]);
                        if (contractParametersList != null && contractParametersList.Count > 0)
                        {
                            // Contract parameters are taken by the same index as the instrument,
                            // so the two lists are expected to line up; the first goes into slot 0
                            // through the indexer, later ones are appended.
                            if (index == 0)
                            {
                                parameters.ContractParameters[index] = contractParametersList[index];
                            }
                            else
                            {
                                parameters.ContractParameters.Add(contractParametersList[index]);
                            }
                        }
                    }
                    else
                    {
						// Otherwise the same persisted instrument is looked up again as the
						// intersected type, for example as FxBase when the module accepts only
						// that, and added only if the lookup gives a valid instrument.
						InstrumentData instrumentData = ClientStation.Shell.Instruments.GetInstrument(instruments[index].GetPersistData(), intersection);
                        if (instrumentData != null && instrumentData.IsValid)
                        {
							parameters.Instruments.Add(instrumentData);
                        }
                    }
                }

                // Amounts and amount values are passed only when positive and not NaN, so 0 or NaN
                // leaves the module's own default.
                if (!Double.IsNaN(amount) && amount > 0)
                {
                    parameters.Amount = amount;
                }

                if (!String.IsNullOrEmpty(account))
                {
                    parameters.Account = account;
                }

                // The client id is always passed, including the default -1.
                parameters.ClientId = clientId;

                if (allocationKey != null)
                {
                    parameters.AllocationParameters.AllocationKeyId = allocationKey.Id;
                }

                if (amountValueFormat != AmountInputFormat.Undefined)
                {
                    parameters.AmountValueFormat = amountValueFormat;
                }

                if (!Double.IsNaN(amountValue) && amountValue > 0)
                {
                    parameters.AmountValue = amountValue;
                }

                // Shift alone, tested by equality so Shift with another modifier does not count,
                // forces a new module instance; otherwise an active instance is reused.
                LaunchState state = (Control.ModifierKeys == Keys.Shift) ? LaunchState.New : LaunchState.ReuseActive;
                ClientStation.Shell.LaunchModule(moduleItem.ModuleName, parameters, state, stats, callerLocation);
            }
        }

        ///<summary>
        /// Given a control and a width and height for a form, calculates a Point for the form to be at.
        ///</summary>
        ///<param name="control">the cotnrol which the coordinates should be calculated in relation to</param>
        ///<param name="width">the width of the item which needs to be placed</param>
        ///<param name="height">the height of the item which needs to be placed</param>
        ///<returns></returns>
        public static Point GetCenterScreen(Control control, int width, int height)
        {
            // Uses the screen holding the control's top-left corner and centres the item in that
            // screen's working area. Example: working area at (1920, 0) sized 1920 x 1040 and a
            // 400 x 300 item give (2680, 370).
            Screen controlScreen = Screen.FromPoint(control.PointToScreen(Point.Empty));
            int x = controlScreen.WorkingArea.Location.X + (controlScreen.WorkingArea.Width / 2) - (width / 2);
            int y = controlScreen.WorkingArea.Location.Y + (controlScreen.WorkingArea.Height / 2) - (height / 2);
            return new Point(x, y);
        }

        ///<summary>
        /// Given a screen location of a control and a size of a module, returns the location where the module should be launched given restrictions of deskop space and multiple (or no) monitors
        ///</summary>
        ///<param name="moduleSize">the size of the module to be launched</param>
        ///<param name="screenLocation">the location on screen where the module should be launched near</param>
        ///<param name="boardersWidth">the width of the borders</param>
        ///<returns></returns>
        public static Point GetModuleLocation(Size moduleSize, ControlLocation screenLocation, int boardersWidth)
        {
            int x, y;

            // The caller's centre picks the screen, so the module opens on the monitor where the
            // caller is; for a mouse point with empty size the centre is the point itself.
            Point center = new Point(screenLocation.ScreenLocation.X + (screenLocation.Size.Width / 2), screenLocation.ScreenLocation.Y + (screenLocation.Size.Height / 2));
            //Attempt to get the screen for the caller. This helps us in situations where we start on Monitor 1 and move the app to Monitor 2
            Screen screenForCaller = Screen.FromPoint(center);

            // With an empty size the point is a mouse location: the module goes left of it if
            // there is room, else to its right, else centred and clamped to the left edge of the
            // working area.
            if (screenLocation.Size == Size.Empty)
            {
                //the size it empty when the location is the mouse location so allow very little
                //border so that the module appears under the cursor or close to it
                if (screenLocation.ScreenLocation.X - screenForCaller.WorkingArea.X - boardersWidth > moduleSize.Width)
                {
                    x = screenLocation.ScreenLocation.X - moduleSize.Width - boardersWidth;
                }
                else if (screenForCaller.WorkingArea.Right - (screenLocation.ScreenLocation.X + screenLocation.Size.Width + 5 + boardersWidth) > moduleSize.Width)
                {
                    x = screenLocation.ScreenLocation.X + screenLocation.Size.Width + 5;
                }
                else
                {
                    // looming width problem so let it be partially off screen
                    x = center.X - moduleSize.Width / 2;
                    if (x < screenForCaller.WorkingArea.X)
                    {
                        x = screenForCaller.WorkingArea.X;
                    }
                }

                // Vertically the module starts 5 px below the point, is pulled up to fit the
                // bottom of the working area, and never rises above its top.
                if (screenLocation.ScreenLocation.Y + 5 + moduleSize.Height > screenForCaller.WorkingArea.Y + screenForCaller.WorkingArea.Height)
                {
                    y = screenForCaller.WorkingArea.Y + screenForCaller.WorkingArea.Height - moduleSize.Height;

                    if (y < screenForCaller.WorkingArea.Y)
                    {
                        y = screenForCaller.WorkingArea.Y;
                    }
                }
                else if (screenLocation.ScreenLocation.Y + 5 < screenForCaller.WorkingArea.Y)
                {
                    y = screenForCaller.WorkingArea.Y;
                }
                else
                {
                    y = screenLocation.ScreenLocation.Y + 5;
                }

            }
            else
            {
                //the size is not empty so the location is a control rectangle and require
                //the module to not be on top of the control so it can be interacted with 
                //independantly
                if (screenForCaller.WorkingArea.Right - (screenLocation.ScreenLocation.X + screenLocation.Size.Width + 5 + boardersWidth) > moduleSize.Width)
                {
                    // room on the right
                    x = screenLocation.ScreenLocation.X + screenLocation.Size.Width + 5;
                }
                else if (screenLocation.ScreenLocation.X - screenForCaller.WorkingArea.X - 5 - boardersWidth > moduleSize.Width)
                {
                    // room on the left
                    x = screenLocation.ScreenLocation.X - moduleSize.Width - 5 - boardersWidth;
                }
                else
                {
                    // looming width problem so let it be partially off screen
                    x = center.X - moduleSize.Width / 2;
                    if (x < screenForCaller.WorkingArea.X)
                    {
                        x = screenForCaller.WorkingArea.X;
                    }
                }

                // Same vertical rule as above. Example: control Y 900, module height 300, working
                // area 0 to 1040: 905 + 300 > 1040, so y = 1040 - 300 = 740.
                if (screenLocation.ScreenLocation.Y + 5 + moduleSize.Height > screenForCaller.WorkingArea.Y + screenForCaller.WorkingArea.Height)
                {
                    y = screenForCaller.WorkingArea.Y + screenForCaller.WorkingArea.Height - moduleSize.Height;
                    if (y < screenForCaller.WorkingArea.Y)
                    {
                        y = screenForCaller.WorkingArea.Y;
                    }
                }
                else if (screenLocation.ScreenLocation.Y + 5 < screenForCaller.WorkingArea.Y)
                {
                    y = screenForCaller.WorkingArea.Y;
                }
                else
                {
                    y = screenLocation.ScreenLocation.Y + 5;
                }
            }

            return new Point(x, y);
        }

        ///<summary>
        /// Sets the time and tooltip on the textbox, given an exchange based DateTime.
        ///</summary>
        ///<param name="textBox">the text box to be set</param>
        ///<param name="dateTime">The exchange based DateTime based</param>
        ///<param name="dateTimeFormatType">The format type for the control</param>
        /// <param name="tooltipControl">the tooltip control to set the tooltip on</param>
        /// <param name="emptyDateText">What to display when there is no real expiry, often this is used when it is alterntively better to display a duration for an expiry</param>
        public static void SetExchangeLocalDateTimeTextAndTooltip(this TextBox textBox, DateTime dateTime, DateTimeFormatType dateTimeFormatType, ToolTip tooltipControl, string emptyDateText= "")
        {
            string text, tooltip;
            // An empty date shows the caller's replacement text and clears the tooltip.
            if (dateTime.IsEmpty())
            {
                text = emptyDateText;
                tooltip = "";
            }
            else if (dateTimeFormatType == DateTimeFormatType.DateTimeMilliseconds)
            {
                // I agree that this is a hack, however since this format is used only for Last Trade Time,
                // it should be safe until we get a better solution (with a clue, too)
                text = Formatting.FormatDateTime(dateTime, dateTimeFormatType, DateTimeFormatFlags.None);
                // The milliseconds format is shown without a time-zone flag and with a GMT
                // tooltip; every other format is shown in the exchange's local time with a
                // matching local tooltip.
                tooltip = FormatDateTimeToolTip(dateTime, dateTimeFormatType, DateTimeToolTipType.Gmt);
            }
            else
            {
                text = Formatting.FormatDateTime(dateTime, dateTimeFormatType, DateTimeFormatFlags.LocalTimeZone);
                tooltip = FormatDateTimeToolTip(dateTime, dateTimeFormatType, DateTimeToolTipType.Local);
            }
            textBox.Text = text;
            // The tooltip goes through SetToolTip, so it is skipped when the tooltip component is
            // null or the box is being disposed.
            UIHelper.SetToolTip(tooltipControl, textBox, tooltip);
        }
        
        ///<summary>
        /// Sets the time and tooltip on the DateTimePicker, given an exchange based DateTime. Deals with max and mint date issues.
        ///</summary>
        ///<param name="picker">the date time picker to be set</param>
        ///<param name="dateTime">The exchange based DateTime based</param>
        ///<param name="dateTimeFormatType">The format type for the control</param>
        ///<param name="tooltipControl">the tooltip control to set the tooltip on</param>
        public static void SetDateTimeValueAndTooltip(DateTimePicker picker, DateTime dateTime, DateTimeFormatType dateTimeFormatType, ToolTip tooltipControl)
        {
			// DateTimePicker rejects values outside MinDate and MaxDate, so the value is clamped
			// first; the tooltip still describes the original, unclamped date.
			picker.Value = DateTimeHelper.Clamp(dateTime, picker.MinDate, picker.MaxDate);
            string tooltipTimeString = "";
            // An empty date clears the tooltip instead of describing a clamped value.
            if (!dateTime.IsEmpty())
            {
                tooltipTimeString = UIHelper.FormatDateTimeToolTip(dateTime, dateTimeFormatType, DateTimeToolTipType.Local);
            }
            UIHelper.SetToolTip(tooltipControl, picker, tooltipTimeString);
        }

        ///<summary>
        /// Gets the DPI aware scale factor of the current display
        ///</summary>
        ///<param name="control">The calling control</param>
        ///<remarks>This should only be used to scale fonts and images</remarks>
        public static SizeF Get96DpiScaleFactor(Control control)
        {
            using (var g = control.CreateGraphics())
            {
                // 96 DPI is the unscaled baseline, so 144 DPI gives a factor of 1.5 on that axis.
                return new SizeF(g.DpiX / 96f, g.DpiY / 96f);
            }
        }

        ///<summary>
        /// Sets the OptimizedDoubleBuffer<br/>
        /// See: <a href="http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles.aspx">ControlStyles</a>
        ///</summary>
        ///<param name="control">The Control upon which to set the property.</param>
        ///<param name="doubleBuffer">True to enable; false otherwise</param>
        public static void SetDoubleBufferOnControl(Control control, bool doubleBuffer)
        {
            // SetStyle is protected on Control, so it is called through reflection; the three
            // styles are switched on or off together, so turning double buffering off also clears
            // UserPaint and AllPaintingInWmPaint.
            MethodInfo setStyle = typeof(Control).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
            object[] doubleBufferArg = new object[] { ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, doubleBuffer };

            setStyle.Invoke(control, doubleBufferArg);
        }

        /// <summary>
        /// Each colour channel is scaled by (100 - percent) / 100 while alpha is kept. Example: red
        /// 200 darkened by 25 percent gives 200 * 0.75 = 150. Convert.ToByte rounds to the nearest
        /// value and throws OverflowException for results outside 0 to 255, so percent is expected
        /// between 0 and 100.
        /// </summary>
        public static Color IncreaseDarknessByPercent(Color originalColor, double percent)
        {
            // percentFormula will result in a factor that will decrease the amount os the color components in the range (0.0 - 1.0)
            double percentFormula = ((double)(100 - percent) / 100);

            // calculate the new squashed color components by 'percent'
            byte newRed = Convert.ToByte(originalColor.R * percentFormula);
            byte newGreen = Convert.ToByte(originalColor.G * percentFormula);
            byte newBlue = Convert.ToByte(originalColor.B * percentFormula);
            Color newColor = Color.FromArgb(originalColor.A, newRed, newGreen, newBlue);
            return newColor;
        }

        public static string GetInstrumentLabel(InstrumentTypes instrumentTypes)
        {
            // Matched by exact type; unlisted or combined values get the generic instrument label.
            switch (instrumentTypes)
            {
                case InstrumentTypes.FxBase:
                case InstrumentTypes.FxCfd:
                case InstrumentTypes.FxOption:
                case InstrumentTypes.FxBarrierOption:
                case InstrumentTypes.FxDigitalOption:
                case InstrumentTypes.FxOneTouchOption:
                case InstrumentTypes.FxNoTouchOption:
                case InstrumentTypes.FxOptionComboMultiLeg:
                    return Strings.XmlLabelForexCross;

                case InstrumentTypes.Futures:
                case InstrumentTypes.ContractCompound:
                case InstrumentTypes.PhysicalSubscription:
                case InstrumentTypes.Cfd:
                case InstrumentTypes.SportsBook:
                case InstrumentTypes.CryptoCfd:
                case InstrumentTypes.SharePrice:
                case InstrumentTypes.EquityIndex:
                    return Strings.XmlLabelContract;
              
                case InstrumentTypes.Stock:
                    return Strings.XmlLabelStock;

                default:
                    return Strings.XmlLabelInstrument;
            }
        }

        ///<summary>
        /// Checks going up the parent chain whether anything is Disposed or Disposing, or this or any parent form doesn't have a handle
        ///</summary>
        ///<param name="control">The Control</param>
        ///<returns>True if the Control is ready for UI updates. False otherwise</returns>
        public static bool IsControlReadyForUI(Control control)
        {
            // A control counts as ready only with a created handle, a containing form, and no
            // disposed or disposing control on its way up to the top.
            if (control == null)
            {
                return false;
            }
            if (!control.IsHandleCreated)
            {
                return false;
            }
            if (control.FindForm() == null)
            {
                return false;
            }
            for (var c = control; c != null; c = c.Parent)
            {
                if (c.IsDisposed || c.Disposing)
                {
                    return false;
                }
            }
            return true;
        }

        ///<summary>
        /// Checks going up the parent chain whether anything is Disposed or Disposing.
        ///</summary>
        ///<param name="control">The Control</param>
        ///<returns>True if the Control is ready for ToolTip update. False otherwise</returns>
        private static bool IsControlReadyForTooltip(Control control)
        {
            // Looser than IsControlReadyForUI: no handle or form is required, so tooltips can be
            // assigned before a control is shown.
            if (control == null)
            {
                return false;
            }
            for (var c = control; c != null; c = c.Parent)
            {
                if (c.IsDisposed || c.Disposing)
                {
                    return false;
                }
            }
            return true;
        }

        ///<summary>
        /// Finds the active moudle (if any) and gets the form for that module. If no module is active, returns the main window.
        ///</summary>
        ///<returns>The Form of the parent of the active module or the main window if no module is active</returns>
        public static Form FindTheActiveModulesParentForm()
        {
            Form theActiveModulesParentForm;
            // Without an active module the main window is returned; with one, the result can be
            // null if its display component has no parent form.
            IModule module = ClientStation.Shell.FindActiveModule();
            if (module == null)
            {
                theActiveModulesParentForm = ClientStation.Shell.MainWindow;
            }
            else
            {
                theActiveModulesParentForm = GetParentForm(module.DisplayComponent);
            }
            return theActiveModulesParentForm;
        }

        ///<summary>
        /// Gets the parent Form of the specified object.
        ///</summary>
        /// <param name="displayComponent">The component for which to find the parent Form</param>
        /// <returns>Returns the parent Form of object 'displayComponent' or 'null' if it doesn't have one</returns>
        public static Form GetParentForm(object displayComponent)
        {
            // Windows Forms controls are resolved through their parents. Other components are
            // treated as WPF content: the native parent handle is mapped back to the hosting
            // Windows Forms control, whose top-level control is returned if it is a Form.
            Control c = displayComponent as Control;
            if (c != null)
            {
                return GetParentForm(c);
            }
            IntPtr handle = WpfHelper.GetParentHandle(displayComponent);
            Control wpfControl = Control.FromChildHandle(handle);
            c = wpfControl == null ? null : wpfControl.TopLevelControl;
            return c as Form;
        }
        
        ///<summary>
        /// Gets the parent Form of this Control.
        ///</summary>
        ///<param name="control">The Control for which to find the parent Form</param>
        ///<returns>Returns the parent Form of control 'control' or 'null' if it doesn't have one</returns>
        public static Form GetParentForm(Control control)
        {
            // The search starts at the parent, so a form passed in is not returned as its own
            // parent; a control without any parent gives null.
            if (control == null || control.Parent == null)
            {
                return null;
            }
            if (control.Parent is Form)
            {
                return control.Parent as Form;
            }
            return GetParentForm(control.Parent);
        }

        ///<summary>
        /// Ensures the supplied form is constrained to the screen
        ///</summary>
        ///<param name="form">the form to constrain</param>
        public static void ConstrainFormToScreen(Form form)
        {
            // Screen.GetBounds gives the full bounds of the screen holding most of the form, not
            // its working area.
            Point newLocation = form.Location;
            Rectangle r = Screen.GetBounds(form);

            // The bottom edge is tested first. Example: screen 0 to 1080, form at Y 900 with
            // height 300 overflows by 120 and moves to Y 780. A form taller than the screen is
            // aligned to the bottom, and the top test is then skipped.
            if (r.Bottom < form.Location.Y + form.Height)
            {
                // we're off the bottom of the screen
                int temp = (form.Location.Y + form.Height) - r.Bottom;
                newLocation.Y -= temp;
            }
            else if (r.Top > form.Location.Y)
            {
                // we're off the top of the screen
                int temp = r.Top - form.Location.Y;
                newLocation.Y += temp;
            }

            // Horizontal correction follows the same rule, the right edge taking precedence over
            // the left.
            if (r.Right < form.Location.X + form.Width)
            {
                // we're off the right of the screen
                int temp = (form.Location.X + form.Width) - r.Right;
                newLocation.X -= temp;
            }
            else if (r.Left > form.Location.X)
            {
                // we're off the left of the screen
                int temp = (r.Left - form.Location.X);
                newLocation.X += temp;
            }

            form.Location = newLocation;
        }

        ///<summary>
        /// Ensures that the trading disabled state is not current, passing in the appropriate default values
        ///</summary>
        ///<param name="shell">The currently active shell.</param>
        public static void EnsureTradingEnabled(IShell shell)
        {
            // shell.Settings must be the concrete Settings type, otherwise the cast throws
            // InvalidCastException.
            Settings settings = (Settings)shell.Settings;
            // With automatic enabling trading is enabled without saving the choice; otherwise
            // Disable is passed. The warning flag comes from the same settings object.
            TradingEnabledSetting enableTrading = settings.AutoEnableTrading ? TradingEnabledSetting.EnableTradingDoNotSave : TradingEnabledSetting.Disable;
            shell.EnsureTradingEnabled(false, enableTrading, settings.ShowTradingDisabledWarning);
        }

        ///<summary>
        /// Finds the appropriate index 
        ///</summary>
        ///<param name="clientType">the type of client the index should represent</param>
        ///<returns>An index for the client type</returns>
        public static int GetClientTypeIconIndex(ClientTypes clientType)
        {
            // None returns -1, so no image is shown.
            switch (clientType)
            {
                case ClientTypes.None:
                    return -1;
                case ClientTypes.Account:
                case ClientTypes.IBCompound:
                case ClientTypes.IBAccount:
                    return Resources.GetIconIndex(OtherIcon.IBClient);
                default:
                    return Resources.GetIconIndex(OtherIcon.Client);
            }
        }

        ///<summary>
        /// Gets the icon index for a given account.
        ///</summary>
        ///<returns>An index for the account type</returns>
        public static int GetAccountIconIndex(Account account)
        {
            // A null account returns -1; groups take precedence over shared accounts.
            if (account == null)
            {
                return -1;
            }
            if (account.IsGroup)
            {
                return Resources.GetIconIndex(OtherIcon.FolderClosed);
            }

            if (account.IsSharedAccount) return Resources.GetIconIndex(OtherIcon.SharedAccount);
            return Resources.GetIconIndex(OtherIcon.Account);
        }

        ///<summary>
        /// Determines if the application has been built for .NET4.0
        ///</summary>
        public static bool TargetsNet40()
        {
            // Reads the entry assembly's TargetFrameworkAttribute and looks for "4.0" in its
            // framework name, as in ".NETFramework,Version=v4.0"; no attribute, or a name without
            // it, gives false.
            var classAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(TargetFrameworkAttribute), false);
            if (classAttributes.Length != 0)
            {
                var frameworkAttribute = classAttributes[0] as TargetFrameworkAttribute;
                
                if(frameworkAttribute != null && frameworkAttribute.FrameworkName != null)
                return frameworkAttribute.FrameworkName.IndexOf("4.0", StringComparison.OrdinalIgnoreCase) != -1;
            }
            return false;
        }

        ///<summary>
        /// Attaches a disposal routine for an IDisposable item to a given component's Disposed event. Once Disposed, the handler will dispose of the item.
        ///</summary>
        ///<typeparam name="TDisposable">Type of the IDisposable.</typeparam>
        ///<param name="disposableItem">IDisposable</param>
        ///<param name="container">Component that "owns" the object</param>
        ///<returns>The IDisposable</returns>
        private sealed class Disposer
        {
            /// <summary>
            /// The container's Disposed event holds a reference to this instance, which keeps it
            /// alive until the container is disposed.
            /// </summary>
            private Disposer(IDisposable disposableItem, Component container)
            {
                _disposableItem = disposableItem;
                container.Disposed += Container_Disposed;
            }

            private void Container_Disposed(object sender, EventArgs e)
            {
                // The handler unsubscribes before disposing the item, so each item is disposed at
                // most once through this path.
                var container = sender as Component;
                container.Disposed -= Container_Disposed;
                _disposableItem.Dispose();
            }

            /// <summary>
            /// The object whose lifetime is tied to the container.
            /// </summary>
            private readonly IDisposable _disposableItem;

            public static TDisposable Create<TDisposable>(TDisposable disposableItem, Component container)
                where TDisposable : IDisposable
            {
                // The instance is not stored; the event subscription made in the constructor keeps
                // it reachable, and the item is returned for use inline, as in SetupPriceControl.
                new Disposer(disposableItem, container);
                return disposableItem;
            }
        }
    }
}
