using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Panel hosting one child sized to a whole number of tiles, with layout computed by the nested
    /// engine.
    /// </summary>
    public class DiscreteScalingPanel : Panel
    {
        private readonly DiscreteScalingLayout _layoutEngine = new DiscreteScalingLayout();
        private IOptionsBoardViewModel _viewModel;

        /// <summary>
        /// Gets the control that is hosted within this <see cref="DiscreteScalingPanel"/>
        /// </summary>
        public Control HostedControl
        {
            get
            {
                if (Controls.Count == 0)
                {
                    return null;
                }

                // Only the first child is treated as hosted; further children are ignored by the
                // layout.
                return Controls[0];
            }
        }
        /// <summary>
        /// Gets or sets the direction that this control may scale in
        /// </summary>
        [DefaultValue(ScaleDirection.Vertical | ScaleDirection.Horizontal)]
        [Category("Behavior")]
        public ScaleDirection ScaleDirection
        {
            get
            {
                return _layoutEngine.ScaleDirection;
            }
            set
            {
                _layoutEngine.ScaleDirection = value;
            }
        }

        /// <summary>
        /// Gets or sets the location to which the hosted control is docked.
        /// </summary>
        [DefaultValue(DiscreteScalePanelDock.TopLeft)]
        [Category("Behavior")]
        public DiscreteScalePanelDock DockLocation
        {
            get
            {
                return _layoutEngine.DockLocation;
            }
            set
            {
                _layoutEngine.DockLocation = value;
            }
        }


        /// <summary>
        /// Gets or sets the viewmodel for the discrete scaling panel
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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
            }
        }

        /// <summary>
        /// Handing back the custom engine makes every PerformLayout on this panel use the
        /// tile-based sizing.
        /// </summary>
        public override LayoutEngine LayoutEngine
        {
            get
            {
                return _layoutEngine;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BoardSize")
            {
                LayoutChildren();
            }
        }

        private void LayoutChildren()
        {
            // Example: 60x30 tiles on an 8 by 5 board give a child size of 480x150.
            _layoutEngine.ChildSize = new Size(_viewModel.TileSize.Width * _viewModel.BoardSize.HorizontalCount, _viewModel.TileSize.Height * _viewModel.BoardSize.VerticalCount);
            PerformLayout();
        }

        /// <summary>
        /// Layout engine for discrete scaling panels
        /// </summary>
        private class DiscreteScalingLayout : LayoutEngine
        {
            private Size _childSize = Size.Empty;
            private ScaleDirection _scaleDirection = ScaleDirection.Vertical | ScaleDirection.Horizontal;
            private DiscreteScalePanelDock _dockLocation;

            /// <summary>
            /// Gets or sets the direction in which the layout engine should scale (if at all)
            /// </summary>
            public ScaleDirection ScaleDirection
            {
                get
                {
                    return _scaleDirection;
                }
                set
                {
                    _scaleDirection = value;
                }
            }

            /// <summary>
            /// Gets or sets the location to which the hosted control is docked.
            /// </summary>
            public DiscreteScalePanelDock DockLocation
            {
                get
                {
                    return _dockLocation;
                }
                set
                {
                    _dockLocation = value;
                }
            }

            /// <summary>
            /// Gets or sets the size of the contained control that represents a single unit
            /// </summary>
            public Size ChildSize
            {
                get { return _childSize; }
                set
                {
                    _childSize = value;
                }
            }

            /// <summary>
            /// Computes the layout of control
            /// </summary>
            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                // The container is expected to be a Control; anything else throws at the Controls
                // access.
                var containerControl = container as Control;

                // In a design situation, which we do not really support, we expect there to be no container
                // as none is inserted; callers may supply another control, but if so, not our problem
                if (containerControl.Controls.Count == 0)
                    return false;

                Control childControl = containerControl.Controls[0];

                Rectangle containerDisplayRectangle = containerControl.DisplayRectangle;

                // The difference between the child's outer size and its display area, such as
                // borders, is added so the display area itself matches the tile grid.
                var paddingSize = new Size(childControl.Size.Width - childControl.DisplayRectangle.Size.Width,
                                                childControl.Size.Height - childControl.DisplayRectangle.Size.Height);
  
                // Make sure if the container control has a non zero size, it overrides whatever we are using as a default:
                if (_childSize == Size.Empty)
                {
                    _childSize = containerDisplayRectangle.Size;
                }

                Size displaySize = _childSize + paddingSize;

                // Set the child size differently according to our automatic scaling mode:
                if ((_scaleDirection & ScaleDirection.Horizontal) != ScaleDirection.Horizontal)
                {
                    displaySize.Width = containerDisplayRectangle.Width;
                }

                if ((_scaleDirection & ScaleDirection.Vertical) != ScaleDirection.Vertical)
                {
                    displaySize.Height = containerDisplayRectangle.Height;
                }

                // Spare space can be negative when the grid is larger than the container, which
                // moves a right or bottom docked child past the top-left edge.
                Size spareSpace = new Size(containerDisplayRectangle.Width - displaySize.Width,
                                           containerDisplayRectangle.Height - displaySize.Height);

                // Caps the child at the container size minus its padding.
                childControl.MaximumSize = containerDisplayRectangle.Size - paddingSize;

                switch (_dockLocation)
                {
                    case DiscreteScalePanelDock.TopLeft:
                        childControl.Location = (containerDisplayRectangle.Location);
                        break;
                    case DiscreteScalePanelDock.TopRight:
                        childControl.Location = (new Point(containerDisplayRectangle.Location.X + spareSpace.Width, containerDisplayRectangle.Location.Y));
                        break;
                    case DiscreteScalePanelDock.BottomLeft:
                        childControl.Location = (new Point(containerDisplayRectangle.Location.X, containerDisplayRectangle.Location.Y + spareSpace.Height));
                        break;
                    case DiscreteScalePanelDock.BottomRight:
                        childControl.Location = (new Point(containerDisplayRectangle.Location.X + spareSpace.Width, containerDisplayRectangle.Location.Y + spareSpace.Height));
                        break;
                }

                // Size is set after MaximumSize, so it may be clamped to that cap.
                childControl.Size = displaySize;

                // Return false, meaning that our parent does not need layout.
                // If this creates issues, return true, which will cause container to perform layout on its children.
                return false;
            }
        }
    }
}
