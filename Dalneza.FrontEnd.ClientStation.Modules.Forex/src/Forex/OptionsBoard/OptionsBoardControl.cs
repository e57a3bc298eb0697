/*
 * Hosts the options board in a two-by-two table: a strike caption and strike axis with a vertical
 * scrollbar on one side, and a header (title, expiry axis, horizontal scrollbar) above the option
 * tile grid on the other. A view model assigned through ViewModel is handed to every child panel,
 * and its PropertyChanged and LayoutChanged events drive ConfigureViewFromViewModel and
 * ConfigureScrollbars. Those methods derive the scrollbar ranges from the axis counts and
 * BoardSize and clamp the view model's first-displayed indices. Scrollbar and mouse-wheel input
 * write those indices back to the view model. The grid's trade requests and UI exceptions are
 * re-raised as this control's own events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.UI;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Wrapper control for the entire options board.
    /// </summary>
    public class OptionsBoardControl : UserControl
    {
        /// <summary>
        /// True matches the column placement built by InitializeComponent, where the strike caption
        /// and strike panel sit in the absolute-width column 0.
        /// </summary>
        private bool _isStrikeAxisOnLeft = true;

        /// <summary>
        /// Initializes a new instance of the OptionsBoardControl class.
        /// </summary>
        public OptionsBoardControl()
        {
            InitializeComponent();

            // refresh the header when it is resized
            _headerPanel.SizeChanged += (a, e) =>
            {
                // Forces an immediate repaint of the header and its children at the new size.
                _headerPanel.Refresh();
            };

            // custom drawing for header
            _title.Paint += Title_Paint;

            // events
            _expiryScrollbar.Scroll += new ScrollEventHandler(ExpiryScrollbar_Scroll);
            _strikeScrollbar.Scroll += new ScrollEventHandler(StrikeScrollbar_Scroll);
            this.MouseWheel += new MouseEventHandler(OptionGrid_MouseWheel);
            // Must run after InitializeComponent so that the child tree exists; every descendant
            // is hooked, and ControlAdded handlers catch controls that are added later.
            HookControls(_tableLayout);

            // disable the scrollbar until an inventory is provided
            _expiryScrollbar.Enabled = false;
            // Both bars stay disabled until ConfigureScrollbars finds a view model with a
            // non-empty inventory and board size.
            _strikeScrollbar.Enabled = false;

            // subscribe to OptionTileGrid events
            _optionGrid.ExceptionUpdatingUI += new EventHandler<EventArgs>(OptionGrid_ExceptionUpdatingUI);
            // Grid events are forwarded through this control's TradeRequested and
            // ExceptionUpdatingUI events.
            _optionGrid.TradeRequested += new EventHandler<OptionTileTradeRequestedEventArgs>(OptionGrid_TradeRequested);

            // apply bold font to everything
            new FontModifier(_title, FontStyle.Bold);
            new FontModifier(_strikeLabel, FontStyle.Bold);

            // synchronize the height of some controls
            _strikePanel.SizeChanged += (a, e) =>
            {
                // Keeps the strike axis and its scrollbar at the strike panel's full height
                // whenever the panel resizes.
                _strikePriceAxis.Height = _strikePanel.Height;
                _strikeScrollbar.Height = _strikePanel.Height;
            };
        }

        [DefaultValue(true)]
        [Category("Appearance")]
        public bool IsStrikeAxisOnLeft
        {
            get
            {
                return _isStrikeAxisOnLeft;
            }
            set
            {
                // Reads the absolute width of the column that holds the strike side before the
                // flag flips, so the swapped column keeps that width; with the designer layout,
                // moving the axis to the right makes column 1 absolute 80 and column 0 percent
                // 100. Assigning the current value again re-applies the same layout.
                float oldColumnWidth = _isStrikeAxisOnLeft ?
                    _tableLayout.ColumnStyles[0].Width : _tableLayout.ColumnStyles[1].Width;

                _isStrikeAxisOnLeft = value;

                // Strike axis on the right: the header and grid move to column 0, the strike
                // caption and panel move to column 1, and the tiles flow right to left.
                if (!_isStrikeAxisOnLeft)
                {
                    // switch floating direction tiles to the
                    // opposite direction
                    _expiryDateAxis.RightToLeftTiles = true;
                    _optionGrid.RightToLeftTiles = true;

                    // new scrollbar alignment
                    _strikeScrollbar.Dock = DockStyle.Left;

                    // new tablelayout positioning
                    _tableLayout.SetColumn(_headerPanel, 0);
                    _tableLayout.SetColumn(_gridScalePanel, 0);
                    _tableLayout.SetColumn(_strikeScalePanel, 1);
                    _tableLayout.SetColumn(_strikeLabel, 1);

                    // Only one column is percent-sized, so 100 gives it all the width that remains
                    // after the absolute strike column.
                    _tableLayout.ColumnStyles[0].SizeType = SizeType.Percent;
                    _tableLayout.ColumnStyles[0].Width = 100;

                    _tableLayout.ColumnStyles[1].SizeType = SizeType.Absolute;
                    _tableLayout.ColumnStyles[1].Width = oldColumnWidth;

                    // new scale direction
                    _titleScalePanel.DockLocation = DiscreteScalePanelDock.TopRight;
                    _axisScalePanel.DockLocation = DiscreteScalePanelDock.TopRight;
                    _scrollbarScalePanel.DockLocation = DiscreteScalePanelDock.TopRight;
                    _gridScalePanel.DockLocation = DiscreteScalePanelDock.TopRight;
                }
                else
                {
                    // switch floating direction tiles to the
                    // opposite direction
                    _expiryDateAxis.RightToLeftTiles = false;
                    _optionGrid.RightToLeftTiles = false;

                    // new scrollbar alignment
                    _strikeScrollbar.Dock = DockStyle.Right;

                    // new tablelayout positioning
                    _tableLayout.SetColumn(_headerPanel, 1);
                    _tableLayout.SetColumn(_gridScalePanel, 1);
                    _tableLayout.SetColumn(_strikeScalePanel, 0);
                    _tableLayout.SetColumn(_strikeLabel, 0);

                    _tableLayout.ColumnStyles[1].SizeType = SizeType.Percent;
                    _tableLayout.ColumnStyles[1].Width = 100;

                    _tableLayout.ColumnStyles[0].SizeType = SizeType.Absolute;
                    _tableLayout.ColumnStyles[0].Width = oldColumnWidth;

                    // new scale direction
                    _axisScalePanel.DockLocation = DiscreteScalePanelDock.TopLeft;
                    _scrollbarScalePanel.DockLocation = DiscreteScalePanelDock.TopLeft;
                    _titleScalePanel.DockLocation = DiscreteScalePanelDock.TopLeft;
                    _gridScalePanel.DockLocation = DiscreteScalePanelDock.TopLeft;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOptionsBoardViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // Subscriptions change only when a different instance arrives, so assigning the
                // same model twice does not attach its handlers twice, and the old model stops
                // driving this control.
                if (_viewModel != value)
                {
                    if (_viewModel != null)
                    {
                        _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                        _viewModel.LayoutChanged -= ViewModel_LayoutChanged;
                    }

                    _viewModel = value;

                    if (_viewModel != null)
                    {
                        _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                        _viewModel.LayoutChanged += ViewModel_LayoutChanged;
                    }
                }

                // Runs even when the same model is assigned again, so reassignment works as a
                // forced refresh; a null model clears every child's model and disables both
                // scrollbars.
                ConfigureViewFromViewModel();
            }
        }

        [Category("Appearance")]
        public string Title
        {
            get
            {
                return _title.Text;
            }

            set
            {
                _title.Text = value;
            }
        }

        [DefaultValue(null), Browsable(true)]
        public ToolTip ToolTipProvider
        {
            get
            {
                return _optionGrid.ToolTipProvider;
            }
            set
            {
                _optionGrid.ToolTipProvider = value;
            }
        }

        public ContextMenuStrip ModuleContextMenuStrip
        {
            set
            {
                // Setter only; the menu is passed straight to the grid, which owns it from then
                // on.
                if (_optionGrid != null)
                {
                    _optionGrid.ModuleContextMenuStrip = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Size SpotPricePanelSpaceSize
        {
            get
            {
                // Width of the strike panel by the header height less the strike caption height,
                // that is, the room left in the top row beside the caption.
                return new Size(_strikePanel.Width, _headerPanel.Height - _strikeLabel.Height);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string PriceAxisText
        {
            get
            {
                return _strikeLabel.Text;
            }

            set
            {
                _strikeLabel.Text = value;
            }
        }

        public event EventHandler<OptionTileTradeRequestedEventArgs> TradeRequested;

        public event EventHandler<EventArgs> ExceptionUpdatingUI;

        protected void OnExceptionUpdatingUI()
        {
            // Sender is this control, not the grid that raised the original event.
            ExceptionUpdatingUI.SafeInvoke(this, EventArgs.Empty);
        }

        public void RefreshDateFormats()
        {
            _expiryDateAxis.RefreshDateFormats();
        }

        private void Title_Paint(object sender, PaintEventArgs e)
        {
            // Draws a one-pixel ControlDark border on all four sides; the handler is attached only
            // to _title, so sender is always that label.
            ControlPaint.DrawBorder(e.Graphics, (sender as Label).DisplayRectangle,
                SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
                SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
                SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
                SystemColors.ControlDark, 1, ButtonBorderStyle.Solid);
        }

        private void Control_ControlAdded(object sender, ControlEventArgs e)
        {
            // Controls added at run time, and all their descendants, get the same focus and
            // scrollbar hooks.
            HookControls(e.Control);
        }

        private void OptionGrid_MouseWheel(object sender, MouseEventArgs e)
        {
            // One wheel notch is 120, and wheel-up gives a positive Delta, so scrolling up moves
            // to earlier strikes; Delta -240 gives +2, and a partial notch of 60 gives 0 because
            // of integer division.
            int deltaItems = -e.Delta / 120;

            // Enabled implies a view model is set, since ConfigureScrollbars disables both bars
            // whenever the model is null.
            if (_strikeScrollbar.Enabled)
            {
                int newStrike = _viewModel.FirstDisplayedStrikePriceIndex + deltaItems;

                if (newStrike < _strikeScrollbar.Minimum)
                {
                    newStrike = _strikeScrollbar.Minimum;
                }

                // Maximum - LargeChange + 1 is the highest value a scrollbar thumb can reach; with
                // 10 strikes and 5 rows that is 11 - 5 + 1 = 7. Unlike the Scroll handlers,
                // _boardIsScrolling stays false here, so a PropertyChanged notification from the
                // model moves the thumb.
                if (newStrike > _strikeScrollbar.Maximum - _strikeScrollbar.LargeChange + 1)
                {
                    newStrike = _strikeScrollbar.Maximum - _strikeScrollbar.LargeChange + 1;
                }

                _viewModel.FirstDisplayedStrikePriceIndex = newStrike;
            }
        }

        private void OptionGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // request focus on this control
            this.Focus();
        }

        /// <summary>
        /// Returns focus to the board once the scrollbar releases the mouse capture, so wheel input
        /// keeps reaching this control.
        /// </summary>
        void Scrollbar_MouseCaptureChanged(object sender, EventArgs e)
        {
            // usually happens after mouse up on the scrollbar
            this.Focus();
        }

        private void OptionGrid_TradeRequested(object sender, OptionTileTradeRequestedEventArgs e)
        {
            // Passes the grid's sender and arguments through unchanged.
            TradeRequested.SafeInvoke(sender, e);
        }

        private void OptionGrid_ExceptionUpdatingUI(object sender, EventArgs e)
        {
            OnExceptionUpdatingUI();
        }

        private void StrikeScrollbar_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Stops ViewModel_PropertyChanged from writing the value back into the scrollbar
                // during its own Scroll event; the finally block clears the flag even if the
                // setter throws.
                _boardIsScrolling = true;
                _viewModel.FirstDisplayedStrikePriceIndex = e.NewValue;
            }
            finally
            {
                _boardIsScrolling = false;
            }
        }

        private void ExpiryScrollbar_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                _boardIsScrolling = true;
                _viewModel.FirstDisplayedExpiryDateIndex = e.NewValue;
            }
            finally
            {
                _boardIsScrolling = false;
            }
        }

        private void ViewModel_LayoutChanged(object sender, EventArgs e)
        {
            ConfigureViewFromViewModel();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A new board size changes only the ranges and page sizes, so the children keep
                // their bindings.
                case "BoardSize":
                    ConfigureScrollbars();
                    break;

                case "FirstDisplayedStrikePriceIndex":
                    if (!_boardIsScrolling)
                    {
                        // Assigning a ScrollBar Value outside Minimum..Maximum throws, so values
                        // out of range leave the thumb where it is.
                        if (_viewModel.FirstDisplayedStrikePriceIndex >= _strikeScrollbar.Minimum &&
                            _viewModel.FirstDisplayedStrikePriceIndex <= _strikeScrollbar.Maximum)
                        {
                            _strikeScrollbar.Value = _viewModel.FirstDisplayedStrikePriceIndex;
                        }
                    }
                    break;

                case "FirstDisplayedExpiryDateIndex":
                    if (!_boardIsScrolling)
                    {
                        if (_viewModel.FirstDisplayedExpiryDateIndex >= _expiryScrollbar.Minimum && 
                            _viewModel.FirstDisplayedExpiryDateIndex <= _expiryScrollbar.Maximum)
                        {
                            _expiryScrollbar.Value = _viewModel.FirstDisplayedExpiryDateIndex;
                        }
                    }
                    break;

                // A change to the visible fields triggers a full rebinding and refresh of every
                // child.
                case "VisibleTileFields":
                    ConfigureViewFromViewModel();
                    break;
            }
        }

        /// <summary>
        /// Hook events for Controls that may need them
        /// </summary>
        /// <param name="ce"></param>
        private void HookControls(Control ce)
        {
            // Scrollbars get the capture handler that restores focus; every other control except a
            // PriceButton gets the MouseDown handler that takes focus.
            foreach (Control c in ce.Controls)
            {
                // hook Scrollbars
                if (c is ScrollBar)
                {
                    (c as ScrollBar).MouseCaptureChanged += Scrollbar_MouseCaptureChanged;
                }

                // hook MouseDown event, but not for PriceButtons
                else if (!(c is PriceButton))
                {
                    // request focus when the user clicks somehere on the control
                    c.MouseDown += OptionGrid_MouseDown;
                }

                // recursion in order to hook all Controls
                c.ControlAdded += Control_ControlAdded;
                // Recursion reaches nested containers, such as the scaling panels inside the
                // header panel.
                HookControls(c);
            }
        }

        private void ConfigureViewFromViewModel()
        {
            // binding ViewModel based on access pattern
            _optionGrid.ViewModel = _viewModel;
            _strikeScalePanel.ViewModel = _viewModel;
            _titleScalePanel.ViewModel = _viewModel;
            _scrollbarScalePanel.ViewModel = _viewModel;
            _axisScalePanel.ViewModel = _viewModel;
            _gridScalePanel.ViewModel = _viewModel;
            _strikePriceAxis.ViewModel = _viewModel;
            _expiryDateAxis.ViewModel = _viewModel;

            // to be able to resize the grid control when needed by the view, when
            // a new itemsizing is set
            if (_viewModel != null)
            {
                // The grid's scaling panel is handed to the model so the model can resize the grid
                // when the item sizing changes.
                _viewModel.SizingPanel = _gridScalePanel;
            }

            _strikePriceAxis.RefreshDisplay();
            _expiryDateAxis.RefreshDisplay();

            // Runs after the axes refresh so the ranges use the model's current counts.
            ConfigureScrollbars();
        }

        private void ConfigureScrollbars()
        {
            // When there is no model, either axis is empty or the board size is empty, both bars
            // are disabled and the first-displayed indices are left untouched.
            if (_viewModel == null || _viewModel.ExpiryDateAxis.Count == 0 ||
                _viewModel.StrikePriceAxis.Count == 0 || _viewModel.BoardSize.IsEmpty)
            {
                // disable the scrollbar if the inventory is empty
                _expiryScrollbar.Enabled = false;
                _strikeScrollbar.Enabled = false;
                return;
            }

            BoardSize boardSize = _viewModel.BoardSize;

            bool evenVcount = (boardSize.VerticalCount % 2) == 0;
            // With an even row count there is no single middle row, so Minimum is raised by one.
            // With 4 rows, Minimum -1 places the first strike in row 1; with 5 rows, Minimum -2
            // places it in row 2, the exact centre.
            int evenCorrection = evenVcount ? 1 : 0;

            // enable the scrollbars
            _expiryScrollbar.Enabled = true;
            _strikeScrollbar.Enabled = true;

            // set scrollbar parameters
            // DESIGN: the strike scrollbar reaches past the first and the last strike
            // in the symbol inventory, so the center strike can be aligned to all
            // strikes in the inventory, including the last one
            _strikeScrollbar.Maximum = _viewModel.StrikePriceAxis.Count + (boardSize.VerticalCount / 2) - 1;
            // With 10 strikes and 5 rows, Maximum = 10 + 2 - 1 = 11 and Minimum = -2; with 4 rows,
            // Maximum = 11 and Minimum = -1.
            _strikeScrollbar.Minimum = -(boardSize.VerticalCount / 2) + evenCorrection;

            // The last valid first-row index; it matches the wheel handler's cap because
            // LargeChange is set to VerticalCount below. With 10 strikes and 5 rows it is 7, so
            // strike 9 lands in the centre row 2.
            int maxStrikeValue = _strikeScrollbar.Maximum - boardSize.VerticalCount + 1;

            if (_viewModel.FirstDisplayedStrikePriceIndex < _strikeScrollbar.Minimum)
            {
                _viewModel.FirstDisplayedStrikePriceIndex = _strikeScrollbar.Minimum;
            }

            if (_viewModel.FirstDisplayedStrikePriceIndex > maxStrikeValue)
            {
                _viewModel.FirstDisplayedStrikePriceIndex = maxStrikeValue;
            }

            _strikeScrollbar.LargeChange = boardSize.VerticalCount;
            _strikeScrollbar.SmallChange = 1;
            // Assigned only after the clamping above, so the value lies between Minimum and
            // maxStrikeValue.
            _strikeScrollbar.Value = _viewModel.FirstDisplayedStrikePriceIndex;
            // Enabled only when there is more than one start position; with 1 strike and 5 rows,
            // Maximum 2 and Minimum -2 give maxStrikeValue -2, so the bar is disabled.
            _strikeScrollbar.Enabled = maxStrikeValue > _strikeScrollbar.Minimum;

            _expiryScrollbar.Maximum = _viewModel.ExpiryDateAxis.Count - 1;
            _expiryScrollbar.Minimum = 0;

            // The expiry bar has no overscroll: with 8 dates and 5 columns the last start is 3;
            // with 3 dates and 5 columns the result is -2, which is floored to 0 below.
            int maxExpiryValue = _expiryScrollbar.Maximum - boardSize.HorizontalCount + 1;

            // but if there are more tiles than expiry dates, avoid negativity
            if (maxExpiryValue < 0)
            {
                maxExpiryValue = 0;
            }

            if (_viewModel.FirstDisplayedExpiryDateIndex < _expiryScrollbar.Minimum)
            {
                _viewModel.FirstDisplayedExpiryDateIndex = _expiryScrollbar.Minimum;
            }

            if (_viewModel.FirstDisplayedExpiryDateIndex > maxExpiryValue)
            {
                _viewModel.FirstDisplayedExpiryDateIndex = maxExpiryValue;
            }

            // One page equals the number of visible columns, so the thumb covers the visible part
            // of the date range.
            _expiryScrollbar.LargeChange = boardSize.HorizontalCount;
            _expiryScrollbar.SmallChange = 1;
            _expiryScrollbar.Value = _viewModel.FirstDisplayedExpiryDateIndex;
            // The bar runs right to left when the strike axis is on the right; it is set only
            // here, so it follows IsStrikeAxisOnLeft at the next ConfigureScrollbars call.
            _expiryScrollbar.RightToLeft = _isStrikeAxisOnLeft ? RightToLeft.No : RightToLeft.Yes;
            // Zero means all dates already fit, so there is nothing to scroll.
            _expiryScrollbar.Enabled = maxExpiryValue != 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private VScrollBar _strikeScrollbar;
        private StrikePriceAxisControl _strikePriceAxis;
        private ExpiryDateAxisControl _expiryDateAxis;
        private HScrollBar _expiryScrollbar;
        private Label _title;
        /// <summary>
        /// Null until a model is assigned, and null again after ViewModel is set to null.
        /// </summary>
        private IOptionsBoardViewModel _viewModel;
        /// <summary>
        /// True only while a scrollbar's Scroll handler is writing an index to the model.
        /// </summary>
        private bool _boardIsScrolling;

        /// <summary>
        /// Column 0 has an absolute width of 80 and column 1 takes 100 percent, the layout for the
        /// strike axis on the left; the IsStrikeAxisOnLeft setter swaps these two styles.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsBoardControl));
            this._tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._strikeScalePanel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel();
            this._strikePanel = new System.Windows.Forms.Panel();
            this._strikePriceAxis = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.StrikePriceAxisControl();
            this._strikeScrollbar = new System.Windows.Forms.VScrollBar();
            this._headerPanel = new System.Windows.Forms.Panel();
            this._axisScalePanel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel();
            this._expiryDateAxis = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.ExpiryDateAxisControl();
            this._scrollbarScalePanel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel();
            this._expiryScrollbar = new System.Windows.Forms.HScrollBar();
            this._titleScalePanel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel();
            this._title = new System.Windows.Forms.Label();
            this._paddingPanel = new System.Windows.Forms.Panel();
            this._gridScalePanel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel();
            this._optionGrid = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.OptionTileGridControl();
            this._strikeLabel = new System.Windows.Forms.Label();
            this._tableLayout.SuspendLayout();
            this._strikeScalePanel.SuspendLayout();
            this._strikePanel.SuspendLayout();
            this._headerPanel.SuspendLayout();
            this._axisScalePanel.SuspendLayout();
            this._scrollbarScalePanel.SuspendLayout();
            this._titleScalePanel.SuspendLayout();
            this._gridScalePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayout
            // 
            resources.ApplyResources(this._tableLayout, "_tableLayout");
            this._tableLayout.Controls.Add(this._strikeScalePanel, 0, 1);
            this._tableLayout.Controls.Add(this._headerPanel, 1, 0);
            this._tableLayout.Controls.Add(this._gridScalePanel, 1, 1);
            this._tableLayout.Controls.Add(this._strikeLabel, 0, 0);
            this._tableLayout.Name = "_tableLayout";
            this._tableLayout.ColumnCount = 2;
            this._tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this._tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayout.RowCount = 2;
            this._tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this._tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // _strikeScalePanel
            // 
            this._strikeScalePanel.Controls.Add(this._strikePanel);
            resources.ApplyResources(this._strikeScalePanel, "_strikeScalePanel");
            this._strikeScalePanel.Name = "_strikeScalePanel";
            this._strikeScalePanel.ScaleDirection = Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.ScaleDirection.Vertical;
            // 
            // _strikePanel
            // 
            this._strikePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._strikePanel.Controls.Add(this._strikePriceAxis);
            this._strikePanel.Controls.Add(this._strikeScrollbar);
            resources.ApplyResources(this._strikePanel, "_strikePanel");
            this._strikePanel.MaximumSize = new System.Drawing.Size(78, 315);
            this._strikePanel.Name = "_strikePanel";
            // 
            // _strikePriceAxis
            // 
            this._strikePriceAxis.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this._strikePriceAxis, "_strikePriceAxis");
            this._strikePriceAxis.Name = "_strikePriceAxis";
            this._strikePriceAxis.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // _strikeScrollbar
            // 
            resources.ApplyResources(this._strikeScrollbar, "_strikeScrollbar");
            this._strikeScrollbar.Name = "_strikeScrollbar";
            // 
            // _headerPanel
            // 
            this._headerPanel.Controls.Add(this._axisScalePanel);
            this._headerPanel.Controls.Add(this._scrollbarScalePanel);
            this._headerPanel.Controls.Add(this._titleScalePanel);
            this._headerPanel.Controls.Add(this._paddingPanel);
            resources.ApplyResources(this._headerPanel, "_headerPanel");
            this._headerPanel.Name = "_headerPanel";
            // 
            // _axisScalePanel
            // 
            this._axisScalePanel.Controls.Add(this._expiryDateAxis);
            resources.ApplyResources(this._axisScalePanel, "_axisScalePanel");
            this._axisScalePanel.Name = "_axisScalePanel";
            this._axisScalePanel.ScaleDirection = Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.ScaleDirection.Horizontal;
            // 
            // _expiryDateAxis
            // 
            this._expiryDateAxis.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._expiryDateAxis, "_expiryDateAxis");
            this._expiryDateAxis.MaximumSize = new System.Drawing.Size(318, 34);
            this._expiryDateAxis.Name = "_expiryDateAxis";
            this._expiryDateAxis.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _scrollbarScalePanel
            // 
            this._scrollbarScalePanel.Controls.Add(this._expiryScrollbar);
            resources.ApplyResources(this._scrollbarScalePanel, "_scrollbarScalePanel");
            this._scrollbarScalePanel.Name = "_scrollbarScalePanel";
            this._scrollbarScalePanel.ScaleDirection = Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.ScaleDirection.Horizontal;
            // 
            // _expiryScrollbar
            // 
            resources.ApplyResources(this._expiryScrollbar, "_expiryScrollbar");
            this._expiryScrollbar.MaximumSize = new System.Drawing.Size(318, 16);
            this._expiryScrollbar.Name = "_expiryScrollbar";
            // 
            // _titleScalePanel
            // 
            this._titleScalePanel.Controls.Add(this._title);
            resources.ApplyResources(this._titleScalePanel, "_titleScalePanel");
            this._titleScalePanel.Name = "_titleScalePanel";
            this._titleScalePanel.ScaleDirection = Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.ScaleDirection.Horizontal;
            // 
            // _title
            // 
            resources.ApplyResources(this._title, "_title");
            this._title.BackColor = System.Drawing.Color.Transparent;
            this._title.MaximumSize = new System.Drawing.Size(318, 23);
            this._title.Name = "_title";
            // 
            // _paddingPanel
            // 
            resources.ApplyResources(this._paddingPanel, "_paddingPanel");
            this._paddingPanel.Name = "_paddingPanel";
            // 
            // _gridScalePanel
            // 
            this._gridScalePanel.Controls.Add(this._optionGrid);
            resources.ApplyResources(this._gridScalePanel, "_gridScalePanel");
            this._gridScalePanel.Name = "_gridScalePanel";
            // 
            // _optionGrid
            // 
            this._optionGrid.BackColor = System.Drawing.SystemColors.Control;
            this._optionGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this._optionGrid, "_optionGrid");
            this._optionGrid.MaximumSize = new System.Drawing.Size(318, 315);
            this._optionGrid.ModuleContextMenuStrip = null;
            this._optionGrid.Name = "_optionGrid";
            // 
            // _strikeLabel
            // 
            resources.ApplyResources(this._strikeLabel, "_strikeLabel");
            this._strikeLabel.Name = "_strikeLabel";
            // 
            // OptionsBoardControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayout);
            this.Name = "OptionsBoardControl";
            this._tableLayout.ResumeLayout(false);
            this._strikeScalePanel.ResumeLayout(false);
            this._strikePanel.ResumeLayout(false);
            this._headerPanel.ResumeLayout(false);
            this._axisScalePanel.ResumeLayout(false);
            this._scrollbarScalePanel.ResumeLayout(false);
            this._titleScalePanel.ResumeLayout(false);
            this._gridScalePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel _tableLayout;
        private OptionTileGridControl _optionGrid;
        private DiscreteScalingPanel _strikeScalePanel;
        private DiscreteScalingPanel _titleScalePanel;
        private DiscreteScalingPanel _axisScalePanel;
        private DiscreteScalingPanel _scrollbarScalePanel;
        private DiscreteScalingPanel _gridScalePanel;
        private System.Windows.Forms.Label _strikeLabel;
        private System.Windows.Forms.Panel _strikePanel;
        private System.Windows.Forms.Panel _headerPanel;
        private System.Windows.Forms.Panel _paddingPanel;
    }
}
