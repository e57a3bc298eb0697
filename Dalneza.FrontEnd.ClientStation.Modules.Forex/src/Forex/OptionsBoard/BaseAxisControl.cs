/*
 * Lays a single row or column of child tiles across the control, sized from the view model's
 * TileSize, and keeps the count equal to the view model's BoardSize count for the current
 * Orientation. Subclasses supply the tiles through CreateNewControl and fill them in
 * PopulateControls. RefreshDisplay runs the create-or-recycle step and then population. Assigning
 * ViewModel subscribes to its PropertyChanged and refreshes at once. A later BoardSize change
 * refreshes synchronously before the window handle exists, and is otherwise posted once through
 * BeginInvoke, with _refreshPending collapsing a burst of notifications into one refresh.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public class BaseAxisControl : UserControl
    {
        /// <summary>
        /// Tiles in creation order: the tile at index i is placed at GetControlLocation(i), and
        /// shrinking always removes from the end.
        /// </summary>
        private readonly IList<Control> _orderedControls = new List<Control>();
        /// <summary>
        /// True from the moment a refresh is posted with BeginInvoke until RefreshDisplay runs, so
        /// further BoardSize notifications in between post nothing more.
        /// </summary>
        private bool _refreshPending;
        private IOptionsBoardViewModel _viewModel;
        private Orientation _orientation;

        /// <summary>
        /// Read only by GetControlLocation, and only for horizontal layout.
        /// </summary>
        private bool _rightToLeftTiles;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected IList<Control> OrderedControls
        {
            get { return _orderedControls; }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool RightToLeftTiles
        {
            get
            {
                return _rightToLeftTiles;
            }
            set
            {
                _rightToLeftTiles = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOptionsBoardViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                if (_viewModel != value)
                {
                    if (_viewModel != null)
                        _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

                    _viewModel = value;

                    if (_viewModel != null)
                        _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                }

                // Runs even when the same view model is assigned again, or null; with null,
                // CreateOrRecycleControls returns early but PopulateControls is still called.
                RefreshDisplay();
            }
        }
        public Orientation Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                _orientation = value;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected virtual void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BoardSize")
            {
                // BeginInvoke needs a window handle, so before one exists the refresh runs
                // synchronously.
                if (!IsHandleCreated)
                {
                    RefreshDisplay();
                }
                else if (!_refreshPending)
                {
                    // Set before posting, so only the first of several quick BoardSize changes
                    // queues a refresh.
                    _refreshPending = true;
                    BeginInvoke(new MethodInvoker(RefreshDisplay));
                }
            }
        }

        /// <summary>
        /// The base returns null, and CreateOrRecycleControls sets Size on the result straight
        /// away, so a subclass whose board can grow must return a new control here.
        /// </summary>
        protected virtual Control CreateNewControl()
        {
            return null;
        }

        protected virtual void PopulateControls()
        { }

        /// <summary>
        /// Horizontal with tile width 50 and client width 300: right-to-left gives x = 300 - 50*1 =
        /// 250 for index 0 and 200 for index 1, while left-to-right gives 0 and 50; each tile spans
        /// the full height. Vertical gives y = tile height * index at full width. Needs a non-null
        /// view model.
        /// </summary>
        protected Rectangle GetControlLocation(int index)
        {
            if (_orientation == Orientation.Horizontal)
            {
                int x;
                if (_rightToLeftTiles)
                    x = ClientSize.Width - _viewModel.TileSize.Width*(index+1);
                else
                    x = _viewModel.TileSize.Width * index;
                return new Rectangle(new Point(x, 0), new Size(_viewModel.TileSize.Width, Height));
            }
            else
            {
                int y = _viewModel.TileSize.Height * index;
                return new Rectangle(new Point(0, y), new Size(Width, _viewModel.TileSize.Height));
            }

            
        }

        protected void CreateOrRecycleControls()
        {
            if (_viewModel == null)
                return;

            // The count that matters depends on Orientation: VerticalCount for vertical,
            // HorizontalCount for horizontal.
            BoardSize boardSize = _viewModel.BoardSize;

            while (
                (Orientation == Orientation.Vertical && _orderedControls.Count < boardSize.VerticalCount)
                || (Orientation == Orientation.Horizontal && _orderedControls.Count < boardSize.HorizontalCount)
                )
            {
                Control newControl = CreateNewControl();

                // Controls.Count is the next free slot as long as Controls holds only the tiles.
                Rectangle newControlLocation = GetControlLocation(Controls.Count);
                newControl.Size = newControlLocation.Size;
                newControl.Location = newControlLocation.Location;

                Controls.Add(newControl);
                _orderedControls.Add(newControl);
            }

            while (
                (Orientation == Orientation.Vertical && _orderedControls.Count > boardSize.VerticalCount)
                ||
                (Orientation == Orientation.Horizontal && _orderedControls.Count > boardSize.HorizontalCount)
                )
            {
                // Always trims the last tile, and disposes it only after it has been detached from
                // both lists.
                Control oldControl = _orderedControls[_orderedControls.Count - 1];

                Controls.Remove(oldControl);
                _orderedControls.Remove(oldControl);

                oldControl.Dispose();
            }

            // Every tile is placed again, so a new TileSize or client width also moves tiles that
            // already existed, for example right-to-left positions after a resize.
            for (int i = 0; i < Controls.Count; i++)
            {
                Rectangle controlLocation = GetControlLocation(i);
                
                _orderedControls[i].Location = controlLocation.Location;
                _orderedControls[i].Size = controlLocation.Size;
            }
        }

        public void RefreshDisplay()
        {
            // Cleared first, so a BoardSize change raised during this refresh can post another
            // one.
            _refreshPending = false;
            CreateOrRecycleControls();
            PopulateControls();
        }
    }
}
