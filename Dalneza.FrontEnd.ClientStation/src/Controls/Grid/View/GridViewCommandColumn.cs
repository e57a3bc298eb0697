/*
 * A grid column that shows a row of command icons in each cell and raises CommandInvoked when one
 * is clicked or chosen with the keyboard. ComputeCommandsDisplayInfo is the single source of icon
 * layout, and painting, mouse hit-testing and the focus rectangle all go through it. It raises
 * CommandCanInvoke for each command to learn whether that command is enabled for the row. State
 * kept on the column is shared by all of its cells: the hovered command, one keyboard-focused
 * command index and a tooltip shown after a timer delay. Tab and the arrow keys step through
 * invokable commands via FocusChanged, and Space invokes the focused command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewCommandColumn : GridViewColumn
    {
        /// <summary>
        /// Sentinel for "no command has keyboard focus". List.IndexOf also returns -1 for an
        /// unknown command, so SetFocussedCommand lands on this same value.
        /// </summary>
        private static readonly int NoCommandHasFocus = -1;
        /// <summary>
        /// Gap in pixels before, between and around the icons; both the preferred size and the
        /// layout use it.
        /// </summary>
        private static readonly int ImageMargin = 2;
        /// <summary>
        /// Set by mouse movement and shared by every row. Painting only shows the rollover icon in
        /// the row under the mouse.
        /// </summary>
        private GridViewCommand _highlightedCommand;
        /// <summary>
        /// List order is the left-to-right display order and the index space used by
        /// _focusCommandIndex.
        /// </summary>
        private List<GridViewCommand> _commands = new List<GridViewCommand>();
        /// <summary>
        /// A single index for the whole column, not one per row. It only has meaning in the current
        /// cell.
        /// </summary>
        private int _focusCommandIndex = NoCommandHasFocus;
        private ToolTip _tooltip;
        private bool _hideDisabledCommands;
        private Timer _tooltipTimer;
        /// <summary>
        /// Delay in milliseconds before a pending tooltip appears, and before a shown tooltip
        /// follows a cursor that has moved.
        /// </summary>
        private const int TooltipPopupTime = 500;
        /// <summary>
        /// Text and location waiting for the timer, or last shown. It is non-null whenever the
        /// timer runs, and HideTooltip clears it.
        /// </summary>
        private TooltipData _tooltipData;

        /// <summary>
        /// Command cells are read-only because they are not edited; clicks and keys are handled by
        /// the cell's own overrides.
        /// </summary>
        public GridViewCommandColumn() : base(new DGVCommandColumn())
        {
            ReadOnly = true;
        }

        /// <summary>
        /// Lets a subclass supply its own DGVCommandColumn, for example one with a different cell
        /// template.
        /// </summary>
        protected internal GridViewCommandColumn(DGVCommandColumn dgvColumn) : base(dgvColumn)
        {
        }

        public event EventHandler<CommandEventArgs> CommandInvoked;

        /// <summary>
        /// Handlers set CanInvoke for a given command and row item. The answer decides whether the
        /// icon is drawn enabled or disabled, or hidden, and whether keyboard focus may rest on it.
        /// </summary>
        public event EventHandler<CommandCanInvokeEventArgs> CommandCanInvoke;

        internal void OnCommandInvoked(CommandEventArgs args)
        {
            CommandInvoked.SafeInvoke(this, args);
        }

        internal void OnCommandCanInvoke(CommandCanInvokeEventArgs args)
        {
            CommandCanInvoke.SafeInvoke(this, args);
        }

        /// <summary>
        /// Created on first use. The WinForms Timer ticks on the UI thread, and it keeps repeating
        /// until Stop is called, which TooltipTimer_Tick does at once.
        /// </summary>
        [Browsable(false)]
        private Timer TooltipTimer
        {
            get
            {
                if (_tooltipTimer == null)
                {
                    _tooltipTimer = new Timer();
                    _tooltipTimer.Interval = TooltipPopupTime;
                    _tooltipTimer.Tick += TooltipTimer_Tick;
                }

                return _tooltipTimer;
            }
        }

        [Browsable(false)]
        private ToolTip Tooltip
        {
            get
            {
                if (_tooltip == null)
                {
                    _tooltip = new ToolTip();
                }

                return _tooltip;
            }
        }

        [DefaultValue(false)]
        public bool HideDisabledCommands
        {
            get { return _hideDisabledCommands; }
            set { _hideDisabledCommands = value; }
        }

        [Browsable(false)]
        internal int FocusCommandIndex
        {
            get { return _focusCommandIndex; }
            set { _focusCommandIndex = value; }
        }

        [Browsable(false)]
        internal GridViewCommand HighlightedCommand
        {
            get { return _highlightedCommand; }
            set { _highlightedCommand = value; }
        }

        public List<GridViewCommand> Commands
        {
            get { return _commands; }
            set { _commands = value; }
        }

        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            return CellDragMode.Always;
        }

        /// <summary>
        /// Moves keyboard focus to the next invokable command and returns false when it runs past
        /// either end. movingFromLeft true means stepping rightward. If focus is already in the
        /// cell, the step starts one past the current index; otherwise it starts at the first
        /// command (moving right) or the last (moving left). For example, with [A,B,C] and focus on
        /// A, moving right tries B. If B cannot be invoked it tries C, and if C cannot either,
        /// index 3 is out of range. Focus then becomes -1 and the method returns false.
        /// </summary>
        internal bool FocusChanged(int rowIndex, bool focusAlreadyInThisCell, bool movingFromLeft)
        {
            bool toReturn = true;

            // rowIndex must be a valid index into the view model's display list, because the row
            // item is passed to every CommandCanInvoke query.
            IGridItem rowItem = GridView.ViewModel.DisplayList[rowIndex];

            int increment = 1;

            if (!movingFromLeft)
            {
                increment = -1;
            }

            if (focusAlreadyInThisCell)
            {
                _focusCommandIndex += increment;
            }
            else
            {
                if (movingFromLeft)
                {
                    _focusCommandIndex = 0;
                }
                else
                {
                    _focusCommandIndex = Commands.Count - 1;
                }
            }

            bool canInvoke;

            do
            {
                // The range check runs on every pass, so the loop always ends, even when no
                // command can be invoked. An empty list gives a start index of -1 and returns
                // false at once.
                if (_focusCommandIndex < 0 || _focusCommandIndex >= _commands.Count)
                {
                    _focusCommandIndex = NoCommandHasFocus;
                    toReturn = false;
                    break;
                }

                CommandCanInvokeEventArgs args = new CommandCanInvokeEventArgs(Name, _commands[_focusCommandIndex],
                    rowItem, rowIndex);

                OnCommandCanInvoke(args);
                canInvoke = args.CanInvoke;

                if (!canInvoke)
                {
                    _focusCommandIndex += increment;
                }
            } while (!canInvoke);

            // Only a successful move repaints the current cell, so its focus rectangle follows the
            // new index.
            if (toReturn)
            {
                DataGridView dgv = DataGridColumn.DataGridView;
                dgv.InvalidateCell(dgv.CurrentCell);
            }

            return toReturn;
        }

        /// <summary>
        /// A command not in Commands yields -1, which means no command has focus.
        /// </summary>
        internal void SetFocussedCommand(GridViewCommand comand)
        {
            _focusCommandIndex = Commands.IndexOf(comand);
        }

        /// <summary>
        /// Clears both the shown tooltip and any pending one, so the next ShowTooltip starts over
        /// with the delay.
        /// </summary>
        internal void HideTooltip()
        {
            Tooltip.Hide(DataGridColumn.DataGridView.Parent);
            Tooltip.Tag = null;
            _tooltipData = null;
            TooltipTimer.Stop();
        }

        /// <summary>
        /// Three cases. If a tooltip is showing with different text, the new text is shown at once
        /// with no delay. If data is pending, or the same text is showing, a change of location
        /// only restarts the timer, so the tooltip (re)appears after the cursor rests for 500 ms.
        /// Otherwise the data is stored and the delay starts.
        /// </summary>
        internal void ShowTooltip(string text, Point location)
        {
            if (Tooltip.Tag != null && !Tooltip.Tag.Equals(text))
            {
                DisplayTooltip(text, location);
                TooltipTimer.Stop();
                _tooltipData = new TooltipData {Text = text, Location = location};
            }
            else if (_tooltipData != null)
            {
                if (_tooltipData.Location != location)
                {
                    _tooltipData.Location = location;
                    TooltipTimer.Stop();
                    TooltipTimer.Start();
                }
            }
            else
            {
                _tooltipData = new TooltipData {Text = text, Location = location};
                TooltipTimer.Start();
            }
        }

        /// <summary>
        /// Hides, then re-shows, over the grid's parent. Tag records the displayed text, and
        /// ShowTooltip compares against it to see what is on screen.
        /// </summary>
        private void DisplayTooltip(string text, Point location)
        {
            Tooltip.Hide(DataGridColumn.DataGridView.Parent);
            Tooltip.Show(text, DataGridColumn.DataGridView.Parent, location.X, location.Y);
            Tooltip.Tag = text;
        }

        /// <summary>
        /// The timer is stopped first, making each wait fire once. _tooltipData is set on every
        /// path that starts the timer.
        /// </summary>
        private void TooltipTimer_Tick(object sender, EventArgs e)
        {
            TooltipTimer.Stop();
            DisplayTooltip(_tooltipData.Text, _tooltipData.Location);
        }

        protected class TooltipData
        {
            public Point Location { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Layout result for one visible command. Bounds are in the same coordinates as the
        /// cellBounds given to ComputeCommandsDisplayInfo, and Enabled holds the CanInvoke answer.
        /// </summary>
        protected internal class CommandDisplayInfo
        {
            public GridViewCommand Command { get; set; }

            public Rectangle Bounds { get; set; }

            public bool Enabled { get; set; }
        }

        protected internal class DGVCommandColumn : DataGridViewColumn
        {
            internal DGVCommandColumn() : base(new DGVCommandCell())
            {
            }

            internal DGVCommandColumn(DGVCommandCell cellTemplate) : base(cellTemplate)
            {
            }
        }

        /// <summary>
        /// Derives from the link cell but draws its own icons. Painting and clipboard text go
        /// through GridUtils, and mouse and keyboard input are turned into command focus and
        /// invocation.
        /// </summary>
        protected internal class DGVCommandCell : DataGridViewLinkCell, IPaintableCell
        {
            /// <summary>
            /// Maps the WinForms column back to its GridViewCommandColumn through the column Tag.
            /// It hides the base OwningColumn inside this class.
            /// </summary>
            private GridViewCommandColumn OwningColumn
            {
                get { return base.OwningColumn.Tag as GridViewCommandColumn; }
            }

            private GridView GridView
            {
                get
                {
                    GridView gridView = DataGridView.Tag as GridView;
                    return gridView;
                }
            }

            public object GetClipboardContentForCellInternal(
                int rowIndex,
                bool firstCell,
                bool lastCell,
                bool inFirstRow,
                bool inLastRow,
                string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            public Size GetPreferredSizeInternal(
                Graphics graphics,
                DataGridViewCellStyle cellStyle,
                int rowIndex,
                Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex,
                Size constraintSize)
            {
                // Width is the margin plus each icon's width and margin, plus 1; height is the
                // tallest icon plus a margin above and below. Two icons of 16x16 and 20x16 give
                // 2+18+22+1 = 43 wide and 16+4 = 20 high. Every command is counted, including ones
                // that are hidden when disabled, and each must have an Icon.
                Size cellSize = new Size(ImageMargin, 0);

                foreach (GridViewCommand command in OwningColumn.Commands)
                {
                    cellSize.Width += command.Icon.Width + ImageMargin;

                    if (command.Icon.Height > cellSize.Height)
                    {
                        cellSize.Height = command.Icon.Height;
                    }
                }

                cellSize.Height += 2 * ImageMargin;
                // DGV bug: without adding an additional 1 to the width, the DataGridViewAutoSizeColumnModes.AllCells will not fit the image size, but rather the content width.
                cellSize.Width += 1;

                return cellSize;
            }

            /// <summary>
            /// Key handling applies only to the current cell while a command has focus; this
            /// handler never moves focus away from -1. KeyData includes the modifiers, so Right
            /// with Shift matches no case, while Shift+Tab is matched exactly.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
            {
                Point currentCellAddress = DataGridView.CurrentCellAddress;

                bool isCurrentCell = currentCellAddress.X == ColumnIndex && currentCellAddress.Y == rowIndex;

                IGridItem rowItem = GridView.ViewModel.DisplayList[rowIndex];

                switch (e.KeyData)
                {
                    case Keys.Space:
                        if (isCurrentCell && OwningColumn.FocusCommandIndex != NoCommandHasFocus)
                        {
                            OwningColumn.OnCommandInvoked(new CommandEventArgs
                            {
                                ColumnName = OwningColumn.Name,
                                GridItem = rowItem,
                                RowIndex = rowIndex,
                                Command = OwningColumn.Commands[OwningColumn.FocusCommandIndex]
                            });
                            // Marking the key handled keeps the base link cell from acting on it.
                            e.Handled = true;
                        }

                        break;
                    case Keys.Tab:
                    case Keys.Right:

                        if (isCurrentCell && OwningColumn.FocusCommandIndex != NoCommandHasFocus)
                        {
                            // FocusChanged returns false when it steps past the last command. The
                            // key then stays unhandled and goes on to the base handling.
                            e.Handled = OwningColumn.FocusChanged(rowIndex, true, true);
                        }

                        break;
                    case Keys.Left:
                    case Keys.Tab | Keys.Shift:

                        if (isCurrentCell && OwningColumn.FocusCommandIndex != NoCommandHasFocus)
                        {
                            e.Handled = OwningColumn.FocusChanged(rowIndex, true, false);
                        }

                        break;
                }

                // Keys not consumed above, including steps past either end, go to the base link
                // cell's own key handling.
                if (!e.Handled)
                {
                    base.OnKeyDown(e, rowIndex);
                }
            }

            /// <summary>
            /// Leaving the cell clears the shared highlight, repaints so the rollover icon reverts,
            /// and drops any tooltip.
            /// </summary>
            protected override void OnMouseLeave(int rowIndex)
            {
                base.OnMouseLeave(rowIndex);
                OwningColumn.HighlightedCommand = null;
                DataGridView.InvalidateCell(ColumnIndex, rowIndex);
                OwningColumn.HideTooltip();
            }

            /// <summary>
            /// The hit test uses the current cursor position. The cell is repainted only when the
            /// highlighted command changes, and tooltips appear only for rows whose item is an
            /// IGridRowItem.
            /// </summary>
            protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
            {
                CommandDisplayInfo info = GetCommandUnderCursor(e.RowIndex, e.ColumnIndex);

                bool hasTooltip = GridView.ViewModel.DisplayList[e.RowIndex] is IGridRowItem;

                if (info != null)
                {
                    if (!info.Command.Equals(OwningColumn.HighlightedCommand))
                    {
                        OwningColumn.HighlightedCommand = info.Command;
                        DataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
                    }

                    if (hasTooltip)
                    {
                        // The tooltip is placed one cursor height below the pointer, in grid
                        // client coordinates.
                        Point location = DataGridView.PointToClient(Cursor.Position);
                        location.Offset(0, Cursor.Current.Size.Height);
                        OwningColumn.ShowTooltip(info.Command.TooltipText, location);
                    }
                }
                else
                {
                    // Away from any icon, the tooltip is dropped and the highlight cleared. The
                    // cell is repainted on every such move.
                    OwningColumn.HideTooltip();

                    OwningColumn.HighlightedCommand = null;
                    DataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
                }
            }

            /// <summary>
            /// Rebuilds the full layout on each call, which raises CommandCanInvoke for every
            /// command. It returns the first visible command whose bounds contain the cursor, or
            /// null.
            /// </summary>
            private CommandDisplayInfo GetCommandUnderCursor(int rowIndex, int columnIndex)
            {
                Point position = DataGridView.PointToClient(Cursor.Position);
                Rectangle cellBounds = GridView.GetCellBounds(rowIndex,
                    DataGridView.Columns.IndexOf(OwningColumn.DataGridViewColumn));

                GridViewCellStyle style = GridView.ComputeCellStyle(columnIndex, rowIndex);

                Dictionary<GridViewCommand,
                    CommandDisplayInfo> commandsDisplayInfo = ComputeCommandsDisplayInfo(cellBounds, rowIndex, style);

                foreach (KeyValuePair<GridViewCommand, CommandDisplayInfo> kvp in commandsDisplayInfo)
                {
                    if (kvp.Value.Bounds.Contains(position))
                    {
                        return kvp.Value;
                    }
                }

                return null;
            }

            /// <summary>
            /// Lays out the visible commands in three steps: place the icons, optionally scale
            /// them, then shift them for alignment. A command is included when it can be invoked or
            /// when disabled commands are not hidden. Each icon is centred vertically; in a 24-high
            /// cell a 16-high icon gets y = top+4.
            /// </summary>
            protected Dictionary<GridViewCommand, CommandDisplayInfo> ComputeCommandsDisplayInfo(Rectangle cellBounds,
                int rowIndex, GridViewCellStyle style)
            {
                Dictionary<GridViewCommand, CommandDisplayInfo> commandsDisplayInfo =
                    new Dictionary<GridViewCommand, CommandDisplayInfo>();

                int x = cellBounds.Left + ImageMargin;

                int cX = cellBounds.Left + ImageMargin;

                int commandHeight = 0;

                foreach (GridViewCommand command in OwningColumn.Commands)
                {
                    IGridItem rowItem = GridView.ViewModel.DisplayList[rowIndex];

                    CommandCanInvokeEventArgs args = new CommandCanInvokeEventArgs(OwningColumn.Name, command, rowItem,
                        rowIndex);

                    OwningColumn.OnCommandCanInvoke(args);

                    if (args.CanInvoke || (!args.CanInvoke && !OwningColumn.HideDisabledCommands))
                    {
                        int y = cellBounds.Top + (cellBounds.Height - command.Icon.Height) / 2;

                        if (command.Icon.Height > commandHeight)
                        {
                            commandHeight = command.Icon.Height;
                        }

                        commandsDisplayInfo.Add(command, new CommandDisplayInfo
                        {
                            Command = command,
                            Bounds = new Rectangle
                            {
                                X = cX,
                                Y = y,
                                Width = command.Icon.Width,
                                Height = command.Icon.Height,
                            },
                            Enabled = args.CanInvoke
                        });

                        // cX advances only for included commands, so the icons shown stay packed
                        // without gaps.
                        cX += command.Icon.Width + ImageMargin;
                    }

                    // x advances for every command, hidden or not, so the width used for fitting
                    // below counts hidden commands too.
                    x += command.Icon.Width + ImageMargin;
                }

                int totalWidth = x - cellBounds.Left;

                // There is no ScaleMode with X==Y scaling, so the cell foreground drawing area is computed here
                // and the alignment is applied afterwards. This also keeps images that are not proportionally scaled from overflowing the cell.

                if (style.ImageScalingMode != ImageScalingMode.None &&
                    style.ImageScalingMode != ImageScalingMode.SizeToFit)
                {
                    // fit is the smaller of the width and height ratios. For a 100x40 cell and two
                    // 16x16 icons, totalWidth is 38, so fitWidth is 2.63 and fitHeight is 2.5,
                    // giving fit 2.5; integer scaling floors this to 2, never going below 1.
                    double fitWidth = (double) cellBounds.Width / totalWidth;
                    double fitHeight = (double) cellBounds.Height / commandHeight;
                    double fit = fitHeight < fitWidth ? fitHeight : fitWidth;

                    if (style.ImageScalingMode == ImageScalingMode.ProportionalIntegerScale)
                    {
                        fit = Math.Floor(fit);

                        if (fit < 1d)
                        {
                            fit = 1d;
                        }
                    }

                    // The icons are laid out again from the left edge using their scaled sizes.
                    // The keys are copied so the dictionary can be changed inside the loop.
                    cX = cellBounds.Left;

                    List<GridViewCommand> keys = new List<GridViewCommand>(commandsDisplayInfo.Keys);

                    foreach (GridViewCommand command in keys)
                    {
                        CommandDisplayInfo info = commandsDisplayInfo[command];
                        commandsDisplayInfo.Remove(command);
                        // Continuing the example, newHeight is 32 and delta is 8. Inflate grows
                        // both width and height by 2*delta and moves Y up by 8, so a 16x16 icon at
                        // top+12 becomes 32x32 at top+4. With fit 2, the icons land at left+2 and
                        // left+36.
                        int newHeight = (int) (info.Bounds.Height * fit);
                        int delta = (newHeight - info.Bounds.Height) / 2;
                        Rectangle bounds = info.Bounds;
                        bounds.Inflate(delta, delta);
                        bounds.X = cX + ImageMargin;
                        info.Bounds = bounds;
                        commandsDisplayInfo.Add(command, info);

                        cX = info.Bounds.Right;
                    }
                }

                // The width is recomputed from the icons shown (scaled or not); it is 70 in the
                // example above.
                totalWidth = cX + ImageMargin - cellBounds.Left;

                DataGridViewContentAlignment alignment = style.ImageAlignment;

                // ImageAlignment takes precedence, and the cell's general Alignment is used when
                // it is NotSet.
                if (alignment == DataGridViewContentAlignment.NotSet)
                {
                    alignment = style.Alignment;
                }

                int r = 0;

                // Right alignment shifts by the free width and centre alignment by half of it.
                // Left, or any other value, leaves r at 0. A 100-wide cell with 70 used and centre
                // alignment shifts every icon by 15.
                switch (alignment)
                {
                    case DataGridViewContentAlignment.TopRight:
                    case DataGridViewContentAlignment.MiddleRight:
                    case DataGridViewContentAlignment.BottomRight:
                        r = cellBounds.Width - totalWidth;
                        break;

                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.BottomCenter:
                        r = (cellBounds.Width - totalWidth) / 2;
                        break;
                }

                if (r != 0)
                {
                    List<GridViewCommand> keys = new List<GridViewCommand>(commandsDisplayInfo.Keys);

                    foreach (GridViewCommand command in keys)
                    {
                        CommandDisplayInfo info = commandsDisplayInfo[command];
                        commandsDisplayInfo.Remove(command);
                        Rectangle commandBounds = info.Bounds;
                        commandBounds.Offset(r, 0);
                        info.Bounds = commandBounds;
                        commandsDisplayInfo.Add(command, info);
                    }
                }

                return commandsDisplayInfo;
            }

            /// <summary>
            /// Pressing an enabled icon gives it keyboard focus and repaints the focus rectangle;
            /// disabled icons are ignored.
            /// </summary>
            protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
            {
                base.OnMouseDown(e);

                CommandDisplayInfo info = GetCommandUnderCursor(e.RowIndex, e.ColumnIndex);

                if (info != null && info.Enabled)
                {
                    OwningColumn.SetFocussedCommand(info.Command);
                    DataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
                }
            }

            /// <summary>
            /// The hit test is done again at the current cursor position. Only enabled commands are
            /// focused and invoked.
            /// </summary>
            protected override void OnClick(DataGridViewCellEventArgs e)
            {
                IGridItem rowItem = GridView.ViewModel.DisplayList[e.RowIndex];

                CommandDisplayInfo info = GetCommandUnderCursor(e.RowIndex, e.ColumnIndex);

                if (info != null && info.Enabled)
                {
                    OwningColumn.SetFocussedCommand(info.Command);
                    OnCommandInvoked(new CommandEventArgs
                    {
                        ColumnName = OwningColumn.Name,
                        GridItem = rowItem,
                        RowIndex = e.RowIndex,
                        Command = info.Command
                    });
                }
            }

            /// <summary>
            /// Virtual, so a subclass can intercept an invocation before the column raises
            /// CommandInvoked.
            /// </summary>
            protected virtual void OnCommandInvoked(CommandEventArgs args)
            {
                OwningColumn.OnCommandInvoked(args);
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue,
                    errorText, dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary>
            /// The base link cell paints the parts left after
            /// GridUtils.RemoveContentAndSelectionPaintParts, with Focus also removed. This stops
            /// the stock focus rectangle, because the per-command one is drawn below. Icons are
            /// then drawn from the same layout that mouse hit-testing uses.
            /// </summary>
            public void PaintInternal(CellPaintMethodArgs args)
            {
                GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;

                IGridItem rowItem = GridView.ViewModel.DisplayList[args.RowIndex];

                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);

                DataGridViewPaintParts clipParts = GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts);
                clipParts = clipParts & (~DataGridViewPaintParts.Focus);
                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                    args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle, clipParts);

                Dictionary<GridViewCommand, CommandDisplayInfo> commandsDisplayInfo = ComputeCommandsDisplayInfo(
                    args.CellBounds, args.RowIndex, style);

                foreach (KeyValuePair<GridViewCommand, CommandDisplayInfo> kvp in commandsDisplayInfo)
                {
                    Rectangle imageRectangle = kvp.Value.Bounds;
                    bool enabled = kvp.Value.Enabled;
                    GridViewCommand command = kvp.Key;

                    Image icon = command.Icon;

                    if (enabled)
                    {
                        // The rollover icon is used only in the row under the mouse, because the
                        // highlighted command is shared by every row.
                        if (command.Equals(OwningColumn.HighlightedCommand) &&
                            args.RowIndex == GridView.MouseOverRowIndex)
                        {
                            icon = command.GetRolloverIcon();
                        }
                    }
                    else
                    {
                        icon = command.GetDisabledIcon();
                    }

                    args.Graphics.DrawImage(icon, imageRectangle);
                }

                // The focus rectangle is drawn only in the current cell, with a command focused,
                // when the Focus part was requested and the grid shows focus cues and has focus.
                // The grid must be a DoubleBufferedDataGridView for the cast.
                Point currentCellAddress = DataGridView.CurrentCellAddress;

                bool isCurrentCell = currentCellAddress.X == ColumnIndex && currentCellAddress.Y == args.RowIndex;

                // Focus cues for focused command 
                if (isCurrentCell && OwningColumn.FocusCommandIndex != NoCommandHasFocus &&
                    (args.PaintParts & DataGridViewPaintParts.Focus) == DataGridViewPaintParts.Focus &&
                    ((DoubleBufferedDataGridView) DataGridView).ShowFocusCuesPublic && DataGridView.Focused)
                {
                    GridViewCommand focussedCommand = OwningColumn.Commands[OwningColumn.FocusCommandIndex];

                    CommandDisplayInfo displayInfo;
                    // displayInfo stays null when the focused command is hidden from the layout,
                    // and then no rectangle is drawn.
                    commandsDisplayInfo.TryGetValue(focussedCommand, out displayInfo);

                    if (displayInfo != null)
                    {
                        Rectangle rectangle = displayInfo.Bounds;
                        // Grows the rectangle by one pixel on each side, so the focus rectangle
                        // surrounds the icon instead of covering its edge.
                        rectangle.Inflate(1, 1);

                        ControlPaint.DrawFocusRectangle(args.Graphics, rectangle, Color.Empty,
                            args.DgvCellStyle.SelectionBackColor);
                    }
                }
            }

            /// <summary>
            /// The stock inherited style is computed first and then handed to
            /// GridUtils.GetInheritedStyle, which gives the style used for this cell.
            /// </summary>
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle,
                int rowIndex, bool includeColors)
            {
                DataGridViewCellStyle baseStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(baseStyle, rowIndex, DataGridView, ColumnIndex);
            }
        }
    }
}
