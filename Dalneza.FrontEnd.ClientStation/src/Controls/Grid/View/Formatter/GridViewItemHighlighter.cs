/*
 * Colors a grid row, or only one named column of it, for a set duration after HighlightItem is
 * called with the row's key. HighlightItem stores the current tick count per key in a dictionary.
 * The paint handler reads that dictionary to pick each cell's back color, and a 100 ms timer
 * repaints the affected rows and drops expired keys. In fade mode every visible tracked item is
 * repainted on each tick, so its color changes step by step. Otherwise an item is repainted only
 * when it is first added and when it expires.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// Использует стратегию выделения ячейки, записывая в меняющийся ключ запись, которая не затирается
    /// для анимирования не обязательно использовать этот класс, можно сделать просто inherited IGridItemPropertyFormatter, который в paint будет
    /// менять ColorInterpolate ячейки на основании времени (Environment.TickCount)
    /// </summary>
    public class GridViewItemHighlighter
    {

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread, as painting does.
        /// </summary>
        private Timer _timer;
        private ItemHighlightDuration _itemHighlightDuration = ItemHighlightDuration.Short;
        /// <summary>
        /// Starts in step with the Short default, which is 2000.
        /// </summary>
        private uint _itemHighlightTicks = GetHighlightTicks(ItemHighlightDuration.Short);

        /// <summary>
        /// Maps each item key to the TimerHelper tick count at which it was last highlighted.
        /// </summary>
        private Dictionary<Object, UInt32> _highlightedItems = new Dictionary<object, uint>();
        private bool _fadeHighlight = true;
        private string _highlightColumnName;

        private readonly GridView _gridView;

        public GridViewItemHighlighter(GridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            _gridView = gridView;

            gridView.CellPaintingInternal += GridView_CellPaintingInternal;
            gridView.Disposed += GridView_Disposed;

            _timer = new Timer();
            _timer.Tick += HighlightTimer_Tick;
            _timer.Interval = 100;
            _timer.Start();
        }

        /// <summary>
        /// Stops and disposes the timer and detaches both handlers once the grid is gone, so no
        /// later tick touches the disposed grid.
        /// </summary>
        private void GridView_Disposed(object sender, EventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= HighlightTimer_Tick;
                _timer.Dispose();
                _timer = null;
            }

            if (_gridView != null)
            {
                _gridView.CellPaintingInternal -= GridView_CellPaintingInternal;
                _gridView.Disposed -= GridView_Disposed;
            }
        }

        private void HighlightTimer_Tick(object sender, EventArgs e)
        {
            if (_highlightedItems.Count == 0)
            {
                return;
            }

            // Expired keys are collected here and removed after the loop, because a Dictionary
            // cannot be changed while it is being enumerated.
            List<Object> elements = new List<Object>();
            foreach (var kvp in _highlightedItems)
            {
                IGridItem item = _gridView.ViewModel != null ? _gridView.ViewModel.FindItemForKey(kvp.Key) : null;
                if (_fadeHighlight && item != null && item.Visible)
                {
                    Invalidate(item);
                }

                UInt32 tickValue = kvp.Value;

                UInt32 delta = TimerHelper.GetElapsedTicks(tickValue);

                // With Short (2000), an entry highlighted 2100 ticks ago is dropped. Without
                // fading, its row is also repainted so the solid color goes away.
                if (delta > _itemHighlightTicks)
                {
                    elements.Add(kvp.Key);
                    if (!_fadeHighlight && item != null)
                    {
                        Invalidate(item);
                    }
                }
            }

            foreach (var key in elements)
            {
                _highlightedItems.Remove(key);
            }
        }

        private void Invalidate(IGridItem gridItem)
        {
            if (gridItem != null)
            {
                // With no highlight column, the whole row is repainted whether visible or not.
                // With a column, only that cell is repainted, and only for a visible item.
                if (string.IsNullOrEmpty(_highlightColumnName))
                {
                    _gridView.InvalidateRow(gridItem.DisplayListIndex);
                    return;
                }

                if (gridItem.Visible)
                {
                    _gridView.InvalidateCell(_highlightColumnName, gridItem.DisplayListIndex);
                }
            }
        }

        private void GridView_CellPaintingInternal(object sender, CellPaintingInternalEventArgs e)
        {
            // Zero means None or an unlisted duration: nothing is colored, even though entries may
            // still be in the dictionary.
            if (_itemHighlightTicks == 0)
            {
                return;
            }

            IGridRowItem rowItem = e.GridItem as IGridRowItem;

            if (rowItem == null)
            {
                return;
            }

            // When a column is named, every other column keeps its normal color.
            if (!string.IsNullOrEmpty(_highlightColumnName) && _highlightColumnName != _gridView.GetColumnByDGVColumnIndex(e.ColumnIndex).Name)
            {
                return;
            }

            object key = rowItem.ItemKey;

            uint tickValue;

            if (_highlightedItems.TryGetValue(key, out tickValue))
            {
                uint delta = TimerHelper.GetElapsedTicks(tickValue);

                if (delta < _itemHighlightTicks)
                {
                    if (_fadeHighlight)
                    {
                        // The color comes from InterpolateColor, given the cell's base color, the
                        // highlight color, the full duration and the elapsed ticks. It therefore
                        // changes each time the timer repaints the cell.
                        e.DGVCellStyle.BackColor = ColorHelper.InterpolateColor(e.Style.BackColor, ClientStation.Resources.GetColor(ColorType.Highlight), (int)_itemHighlightTicks, (int)delta);
                    }
                    else
                    {
                        e.DGVCellStyle.BackColor = ClientStation.Resources.GetColor(ColorType.Highlight);
                    }
                }
            }
        }

        public void HighlightItem(Object key)
        {
            // Highlighting a key that is already tracked restarts its period from now.
            uint tickValue = TimerHelper.TickCount;
            if (!_fadeHighlight)
            {
                // ensure item was not already highlighted
                bool wasHighlighted = _highlightedItems.ContainsKey(key);

                _highlightedItems[key] = tickValue;

                // A key that was already highlighted is already painted solid, so only a new key
                // needs an immediate repaint. In fade mode the next tick repaints it instead.
                if (!wasHighlighted)
                {
                    IGridItem item = _gridView.ViewModel != null ? _gridView.ViewModel.FindItemForKey(key) : null;
                    if (item != null && item.Visible)
                    {
                        Invalidate(item);
                    }
                }
            }
            else
            {
                _highlightedItems[key] = tickValue;
            }
        }

        public ItemHighlightDuration HighlightDuration
        {
            get
            {
                return _itemHighlightDuration;
            }
            set
            {
                _itemHighlightDuration = value;
                _itemHighlightTicks = GetHighlightTicks(value);
                // None stops the timer and repaints the whole grid. Because painting returns early
                // at zero ticks, any existing highlights disappear. Any other value restarts the
                // timer.
                if (_itemHighlightDuration == ItemHighlightDuration.None)
                {
                    _timer.Stop();
                    _gridView.Invalidate();
                }
                else
                {
                    _timer.Start();
                }
            }
        }

        public bool FadeHighlight
        {
            get
            {
                return _fadeHighlight;
            }
            set
            {
                _fadeHighlight = value;
                // Repaints the whole grid so current highlights switch between solid and faded
                // color.
                _gridView.Invalidate();
            }
        }

        public string HighlightColumnName
        {
            get
            {
                return _highlightColumnName;
            }
            set
            {
                // Nothing is repainted here; the new column takes effect from the next paint and
                // tick.
                _highlightColumnName = value;
            }
        }
        private static uint GetHighlightTicks(ItemHighlightDuration value)
        {
            // Any value not listed here, including None, maps to 0, which turns highlighting off.
            // For example, Moderate gives 5000.
            switch (value)
            {
                default:
                    return 0;
                case ItemHighlightDuration.VeryShort:
                    return 1000;
                case ItemHighlightDuration.Short:
                    return 2000;
                case ItemHighlightDuration.Moderate:
                    return 5000;
                case ItemHighlightDuration.Long:
                    return 10000;
                case ItemHighlightDuration.VeryLong:
                    return 20000;
            }
        }
    }
}
