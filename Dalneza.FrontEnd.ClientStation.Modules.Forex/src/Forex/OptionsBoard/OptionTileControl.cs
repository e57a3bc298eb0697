/*
 * Shows one option contract as a board tile: sell and buy price buttons side by side, with a text
 * label of the board's visible tile fields below them. The tile follows one IOptionViewModelItem,
 * and any property change on it redraws the whole tile on the UI thread. The board view model
 * supplies the decimals, the movement setting, trading validity and the field list. A price click
 * raises TradeRequested with the item, the side and the tile's screen bounds. OnLayout splits the
 * height between the buttons and the field rows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// One tile of the options board: the sell (bid) and buy (ask) button values of one option
    /// contract, with the board's visible tile fields below them. A click on a price asks for a
    /// ticket in that direction.
    /// </summary>
    public class OptionTileControl : UserControl, IOptionTileControl
    {
        /// <summary> Pixels above, between and below the field rows. </summary>
        public const int FieldSpacing = 2;

        /// <summary>
        /// The bid price is the sell button and the ask price the buy button.
        /// </summary>
        private readonly PriceControl _bidPrice = new PriceControl();
        private readonly PriceControl _askPrice = new PriceControl();
        private readonly Label _fieldsLabel = new Label();
        private IOptionViewModelItem _viewModelItem;

        public OptionTileControl(IOptionViewModelItem viewModelItem, OptionTileGridControl parent)
        {
            BorderStyle = BorderStyle.FixedSingle;
            Size = new Size(130, 64);
            _bidPrice.Label = ClientStation.Strings.ActionSell;
            _askPrice.Label = ClientStation.Strings.ActionBuy;
            _bidPrice.PriceButtonClicked += (s, e) => OnTradeRequested(BuySellType.Sell);
            _askPrice.PriceButtonClicked += (s, e) => OnTradeRequested(BuySellType.Buy);
            _fieldsLabel.TextAlign = ContentAlignment.MiddleCenter;
            Controls.AddRange(new Control[] { _bidPrice, _askPrice, _fieldsLabel });
            // The item is set after the child controls are added, so the first refresh fills
            // controls that are already in place.
            ViewModelItem = viewModelItem;
        }

        public event EventHandler<OptionTileTradeRequestedEventArgs> TradeRequested;

        public event EventHandler<EventArgs> ExceptionUpdatingUI;

        public Point TileCoordinates { get; set; }

        /// <summary> Height of one tile field row: a line of the tile's font. </summary>
        public int FieldRegionHeight
        {
            get { return Font.Height; }
        }

        public ToolTip ToolTipProvider { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOptionViewModelItem ViewModelItem
        {
            get { return _viewModelItem; }
            set
            {
                // The old item is unsubscribed first, so replaced items no longer redraw this
                // tile.
                if (_viewModelItem != null)
                    _viewModelItem.PropertyChanged -= ViewModelItem_PropertyChanged;

                _viewModelItem = value;

                if (_viewModelItem != null)
                    _viewModelItem.PropertyChanged += ViewModelItem_PropertyChanged;

                // A null item is allowed; RefreshTile then returns at once and leaves the last
                // display as it was.
                RefreshTile(true);
            }
        }

        /// <summary>
        /// Shows the item's button values and fields again; with showMovement false the price
        /// movement arrows are cleared.
        /// </summary>
        public void RefreshTile(bool showMovement)
        {
            try
            {
                if (_viewModelItem == null)
                    return;

                IOptionsBoardViewModel board = _viewModelItem.ViewModel;
                // Movement arrows show only when the caller asks for them and the board displays
                // movement.
                bool movement = showMovement && board.DisplayPriceMovement;
                // Both buttons are enabled only while the board can trade and this item is active.
                bool tradable = board.TradingValid && _viewModelItem.Active;
                SetPrice(_bidPrice, _viewModelItem.BidButtonValue, movement ? _viewModelItem.BidMovement : PriceMovement.None, board.ButtonDisplayDecimals, tradable);
                SetPrice(_askPrice, _viewModelItem.AskButtonValue, movement ? _viewModelItem.AskMovement : PriceMovement.None, board.ButtonDisplayDecimals, tradable);

                var fields = new StringBuilder();
                foreach (TileField field in board.VisibleTileFields)
                {
                    object value = _viewModelItem[field];
                    // Fields without a value are left out instead of showing an empty entry.
                    if (value != null)
                        fields.AppendLine(string.Format(CultureInfo.CurrentCulture, "{0}: {1}", field, value));
                }
                // TrimEnd drops the last line break, so the label has no empty bottom line.
                _fieldsLabel.Text = fields.ToString().TrimEnd();
            }
            catch (Exception ex)
            {
                // Critical exceptions are rethrown; any other exception is logged and reported,
                // leaving the tile partly updated.
                if (Util.IsCriticalException(ex))
                    throw;
                ClientStation.Log.Error("OptionTileControl.RefreshTile() - failed to update the tile", ex);
                ExceptionUpdatingUI.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private static void SetPrice(PriceControl control, Price price, PriceMovement movement, int decimals, bool tradable)
        {
            control.Decimals = control.DisplayDecimals = decimals;
            // The price is invalid when it is missing, has no type or is NaN; a missing price
            // shows as NaN.
            control.Validity = price == null || price.Type == PriceType.None || double.IsNaN(price.Value) ? PriceValidity.Invalid : PriceValidity.Valid;
            control.Price = price == null ? double.NaN : price.Value;
            control.PriceMovement = movement;
            control.Enabled = tradable;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int half = ClientSize.Width / 2;
            // At least one field row is reserved, even with no item or no visible fields.
            int fieldCount = _viewModelItem == null ? 1 : Math.Max(1, _viewModelItem.ViewModel.VisibleTileFields.Count);
            // With a 128 by 62 client area, a 13 pixel font and two fields, the buttons get 62 -
            // 26 - 6 = 30 pixels; the result never goes below zero.
            int priceHeight = Math.Max(0, ClientSize.Height - fieldCount * FieldRegionHeight - (fieldCount + 1) * FieldSpacing);
            _bidPrice.Bounds = new Rectangle(0, 0, half, priceHeight);
            // The ask button takes the remainder, so with an odd width of 129 the bid gets 64
            // pixels and the ask 65.
            _askPrice.Bounds = new Rectangle(half, 0, ClientSize.Width - half, priceHeight);
            _fieldsLabel.Bounds = new Rectangle(0, priceHeight, ClientSize.Width, ClientSize.Height - priceHeight);
        }

        private void ViewModelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The item may change off the UI thread, so the redraw is queued onto the control's
            // thread.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(() => RefreshTile(true)));
            else
                RefreshTile(true);
        }

        private void OnTradeRequested(BuySellType buySell)
        {
            if (_viewModelItem == null)
                return;

            // The tile takes focus before the request is raised.
            Focus();
            TradeRequested.SafeInvoke(this, new OptionTileTradeRequestedEventArgs(_viewModelItem, buySell,
                new ControlLocation(PointToScreen(Point.Empty), Size)));
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the item, so a disposed tile no longer receives its change events.
            if (disposing && _viewModelItem != null)
                _viewModelItem.PropertyChanged -= ViewModelItem_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
