/*
 * Draws one group header on a board and turns mouse and keyboard input into group actions.
 * Painting happens entirely in OnPaintBackground: a background, an expand/collapse icon, the
 * header text, and the red guide lines set through ShowGuideTop and ShowGuideBottom. The
 * mouse-move handler records whether the pointer is over the icon or over a user group's text.
 * Click and DoubleClick act on those recorded flags rather than on the click position. Editing
 * places a TextBox over the text; pressing Enter passes the new name to the view model through the
 * BoardDisplay.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Drawing2D;

    public class BoardGroupHeader : UserControl
    {
        /// <summary>
        /// The group this header draws and toggles. Most members dereference it without checking,
        /// so only the constructor allows null.
        /// </summary>
        private IGridGroupItem _groupItem;
        private readonly GridViewGroupHeaderStyleCollection _styleCollection;
        private readonly GridViewGroupHeaderStyle _style;
        private readonly GridViewGroupHeaderStyle _nestedStyle;
        /// <summary>
        /// True for level-1 groups. It selects the gradient background, bold font, large icon,
        /// row-count suffix and the extra 3 px of height.
        /// </summary>
        private bool _firstLevelGroup;

        /// <summary>
        /// Vertical is 1 + 2 = 3. It is used only for the font-based fallback height in OnResize.
        /// </summary>
        private Padding _margins = new Padding(2, 1, 2, 2);
        private Color _gradientStartColor = System.Drawing.SystemColors.ControlDark;
        private Color _gradientStopColor = System.Drawing.SystemColors.ControlLight;
        private LinearGradientMode _gradientMode = LinearGradientMode.Vertical;

        /// <summary>
        /// Set by BoardGroupHeader_MouseOver and read by paint and the click handlers. Clicks
        /// therefore use the state left by the last mouse move.
        /// </summary>
        private bool _mouseOverExpandCollapseRegion;
        private bool _mouseOverUserGroupText;
        private bool _showGuide;
        private bool _showGuideTop;
        private BoardDisplay _display;
        private System.ComponentModel.IContainer components = null;

        private BoardGroupHeader()
        {
            InitializeComponent();
            // ResizeRedraw repaints the whole control on each resize, so the vertically centred
            // icon and the bottom line follow the new height.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public BoardGroupHeader(IGridGroupItem item, BoardDisplay display, GridViewGroupHeaderStyleCollection styleCollection)
            : this()
        {
            _display = display;
            _groupItem = item;
            _styleCollection = styleCollection;
            if (_groupItem != null) _firstLevelGroup = _groupItem.GroupInstanceValue.Level == 1;
            // The first style is for level-1 headers. The second is for nested headers, and the
            // first is reused when the collection has only one entry.
            _style = styleCollection[0];
            _nestedStyle = styleCollection.Count > 1 ? styleCollection[1] : _style;

            _style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _nestedStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // For example, a RowHeight of 20 gives a level-1 header 23 px and a nested header 20
            // px.
            Height = _firstLevelGroup ? _style.RowHeight + 3 : _nestedStyle.RowHeight;
        }

        [Browsable(true), Category("Appearance"), DefaultValue(typeof(Color), "ControlDark")]
        public Color GradientStartColor
        {
            get { return _gradientStartColor; }
            set
            {
                _gradientStartColor = value;
                Invalidate();
            }
        }

        [Browsable(true), Category("Appearance"), DefaultValue(typeof(Color), "ControlLight")]
        public Color GradientStopColor
        {
            get { return _gradientStopColor; }
            set
            {
                _gradientStopColor = value;
                Invalidate();
            }
        }

        [Browsable(true), Category("Appearance"), DefaultValue(typeof(LinearGradientMode), "Vertical")]
        public LinearGradientMode GradientMode
        {
            get { return _gradientMode; }
            set
            {
                _gradientMode = value;
                Invalidate();
            }
        }


        public IGridGroupItem GroupItem
        {
            get { return _groupItem; }
            set
            {
                _groupItem = value;
                // Height is not recalculated here. OnResize only raises it to the new minimum on
                // the next resize.
                _firstLevelGroup = _groupItem.GroupInstanceValue.Level == 1;
            }
        }

        public bool ShowGuideBottom
        {
            get { return _showGuide; }
            set
            {
                // Repaints only when the flag actually changes.
                if (_showGuide != value)
                {
                    _showGuide = value;
                    Invalidate();
                }
            }
        }

        public bool ShowGuideTop
        {
            get { return _showGuideTop; }
            set
            {
                if (_showGuideTop != value)
                {
                    _showGuideTop = value;
                    Invalidate();
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Fallback minimum is the font height plus 3, e.g. 13 + 3 = 16.
            var newRowHeight = Font.Height + _margins.Vertical;

            // _style is null while the private constructor runs InitializeComponent, whose Size
            // assignment already raises a resize. The fallback covers that moment.
            if (_style != null)
                newRowHeight = _firstLevelGroup ? _style.RowHeight + 3 : _nestedStyle.RowHeight;

            // Enforces a minimum height only and never shrinks the control.
            if (Height < newRowHeight)
                Height = newRowHeight;
        }

        public int GetIndent()
        {
            return GetIndent(false);
        }

        /// <summary>
        /// Width of one small icon per indent step beyond the first, plus half an icon for nested
        /// groups. With indentForHeader the level is reduced by one. For example, if
        /// GetIndentForGroup returns 3 and the icon is 9 px wide, a nested header gets 9 * 2 + 9 /
        /// 2 = 18 + 4 = 22.
        /// </summary>
        private int GetIndent(bool indentForHeader)
        {
            Size iconSize = BaseGroupHeaderRowRenderer.GetSmallExpandCollapseIconSize();
            var currGroupIndent = _styleCollection.GetIndentForGroup(_groupItem.GroupInstanceValue.Level - (indentForHeader ? 1 : 0)) - 1;
            return iconSize.Width * currGroupIndent + (_firstLevelGroup ? 0 : iconSize.Width / 2);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            var g = pevent.Graphics;
            var paintBounds = ClientRectangle;
            if (paintBounds.Height > 0 && paintBounds.Width > 0)
            {
                FontStyle fontStyle = Font.Style;
                var bounds = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
                if (_firstLevelGroup)
                {
                    BaseGroupHeaderRowRenderer.DrawBackground(g, paintBounds, _style.BackColor, _style.GradientBackColor);
                    fontStyle = UIHelper.GetBoldStyle(Font);
                    Size iconSize = BaseGroupHeaderRowRenderer.GetLargeExpandCollapseIconSize();
                    // "center" is really the icon's top-left corner, chosen to centre it
                    // vertically. A height of 23 and an icon 16 high give Y = 11 - 8 = 3.
                    var center = new Point(bounds.Location.X + GetIndent(true), bounds.Location.Y + (Height / 2 - iconSize.Height / 2));
                    BaseGroupHeaderRowRenderer.DrawLargeExpandCollapseIcon(g, center, _groupItem.Collapsed, _mouseOverExpandCollapseRegion);
                    // Text starts one and a half icon widths past the icon position. EditGroupName
                    // and the mouse hit tests repeat this offset.
                    bounds.Location = new Point(bounds.Location.X + GetIndent(true) + iconSize.Width * 3 / 2, bounds.Location.Y);
                }
                else
                {
                    using (var brush = new SolidBrush(BackColor))
                        g.FillRectangle(brush, paintBounds);
                    Size iconSize = BaseGroupHeaderRowRenderer.GetSmallExpandCollapseIconSize();
                    var center = new Point(bounds.Location.X + GetIndent(true), bounds.Location.Y + (Height / 2 - iconSize.Height / 2));
                    BaseGroupHeaderRowRenderer.DrawSmallExpandCollapseIcon(g, center, _groupItem.Collapsed, _mouseOverExpandCollapseRegion);
                    bounds.Location = new Point(bounds.Location.X + GetIndent(true) + iconSize.Width * 3 / 2, bounds.Location.Y);
                }

                using (var boldFont = new Font(Font, fontStyle))
                {
                    // Level-1 headers append the display row count, e.g. "Name (12)". Nested
                    // headers show the plain text.
                    var imageBounds = GridUtils.TextAndImageRenderAndMeasure(g,
                                                                             _display.GetGroupHeaderText(_groupItem) + (_firstLevelGroup ? " (" + _groupItem.DisplayRowCount + ")" : ""),
                                                                            boldFont,
                                                                            bounds,
                                                                             _firstLevelGroup ? _style : _nestedStyle,
                                                                             2,
                                                                             null,
                                                                             true,
                                                                             false,
                                                                             true,
                                                                             true);
                }
            }

            // draw bottom guide
            if (ShowGuideBottom)
            {
                // The 3 px red pen is centred on Bottom - 2, so it covers the last three pixel
                // rows.
                using (var pen = new Pen(Color.Red, 3))
                {
                    var ptLeft = new Point(ClientRectangle.Left, ClientRectangle.Bottom - 2);
                    var ptRight = new Point(ClientRectangle.Right, ClientRectangle.Bottom - 2);
                    g.DrawLine(pen, ptLeft, ptRight);
                }
            }
            else
            {
                // Without the bottom guide, a 1 px separator is drawn on the last pixel row
                // (Bottom is exclusive).
                using (var pen = new Pen(ClientStation.Resources.GetColor(ColorType.BoardSeparator), 1))
                {
                    var ptLeft = new Point(ClientRectangle.Left, ClientRectangle.Bottom - 1);
                    var ptRight = new Point(ClientRectangle.Right, ClientRectangle.Bottom - 1);
                    g.DrawLine(pen, ptLeft, ptRight);
                }
            }

            // draw top guide
            if (ShowGuideTop)
            {
                // The 3 px pen is centred on the top edge, so only the part inside the control
                // shows.
                using (var pen = new Pen(Color.Red, 3))
                {
                    var ptLeft = new Point(ClientRectangle.Left, ClientRectangle.Top);
                    var ptRight = new Point(ClientRectangle.Right, ClientRectangle.Top);
                    g.DrawLine(pen, ptLeft, ptRight);
                }
            }
        }

        /// <summary>
        /// Overlays a TextBox where the header text starts, sized to its text, and wires Enter,
        /// Escape and focus loss to end the edit.
        /// </summary>
        private void EditGroupName(string defaultText)
        {
            var box = new TextBox();
            box.Font = Font;
            Rectangle bounds = ClientRectangle;
            Size iconSize = _firstLevelGroup ? BaseGroupHeaderRowRenderer.GetLargeExpandCollapseIconSize() : BaseGroupHeaderRowRenderer.GetSmallExpandCollapseIconSize();
            box.Location = new Point(bounds.Location.X + GetIndent(true) + iconSize.Width * 3 / 2, bounds.Location.Y + (bounds.Height - box.Height) / 2);
            box.Width = Width / 3;

            box.Text = defaultText;

            // The suffix is measured together with the name so the box starts wide enough. Level-1
            // headers use the row-count text; nested ones use a fixed filler.
            string extraText = _firstLevelGroup ? " (" + _groupItem.DisplayRowCount + ") " : "xxxx";
            using (Graphics g = CreateGraphics())
                using (var font = new Font(box.Font, _firstLevelGroup ? UIHelper.GetBoldStyle(box.Font) : box.Font.Style))
                {
                    box.Width = (int)g.MeasureString(defaultText + extraText, font).Width;
                }

            // Becomes the floor for the TextChanged resizing, so the box grows with typing but
            // never gets narrower than its starting width.
            box.MinimumSize = new Size(box.Width, box.MinimumSize.Height);

            Controls.Add(box);

            // Losing focus discards the box without applying the name.
            box.Leave += (sender, e) =>
                              {
                                  var s = sender as Control;
                                  Controls.Remove(s);
                                  s.Dispose();
                              };

            box.KeyPress += (sender, e) =>
                                {
                                    // Enter applies the name through GroupName_Edited. Escape
                                    // (char 27) removes the box without applying it.
                                    if (e.KeyChar == '\r')
                                    {
                                        GroupName_Edited(sender, e);
                                    }
                                    else if (e.KeyChar == 27)
                                    {
                                        var s = sender as Control;
                                        Controls.Remove(s);
                                        s.Dispose();
                                    }
                                };

            box.TextChanged += (sender, e) =>
                                   {
                                       var s = sender as TextBox;
                                       using (Graphics g = CreateGraphics())
                                       {
                                           s.Width = Math.Max(box.MinimumSize.Width, (int)g.MeasureString(s.Text + extraText, s.Font).Width);
                                       }
                                   };
            box.Focus();
        }

        /// <summary>
        /// Fetches the items by the header text as it is currently shown. It then moves them to a
        /// user group with the typed name, unless the text is empty or equals the group
        /// description's DisplayValueIfNull. The editor is removed in every case.
        /// </summary>
        private void GroupName_Edited(object sender, EventArgs e)
        {
            var owner = sender as TextBox;

            var items = _display.Host.ViewModel.GetAllItemsInGroup(_display.GetGroupHeaderText(_groupItem));
            if (owner.Text.Length > 0 && owner.Text != _groupItem.GroupInstanceValue.GroupDescription.DisplayValueIfNull)
            {
                _display.Host.ViewModel.AddItemsToUserGroup(items, owner.Text);
            }

            Controls.Remove(owner);
            owner.Dispose();
            // The display scrolls this header back into view after the edit ends.
            _display.ScrollTileOrHeaderIntoView(this);
        }

        private void BoardGroupHeader_Click(object sender, EventArgs e)
        {
            // Toggles the group only when the last mouse move put the pointer over the icon.
            if (_mouseOverExpandCollapseRegion)
            {
                GroupItem.Collapsed = !GroupItem.Collapsed;
                Invalidate();
            }
        }

        private void BoardGroupHeader_DoubleClick(object sender, EventArgs e)
        {
            // Over a user group's text, a double click starts renaming. Anywhere else it toggles
            // the group.
            if (_mouseOverUserGroupText)
            {
                EditGroupName(_groupItem.GroupInstanceValue.Value.ToString());
                return;
            }

            GroupItem.Collapsed = !GroupItem.Collapsed;
            Invalidate();
        }

        public void Edit()
        {
            EditGroupName(_groupItem.GroupInstanceValue.Value.ToString());
        }

        /// <summary>
        /// Tests the pointer against the icon rectangle, which uses the same position as painting.
        /// It repaints only when the hover state flips, so the icon's hover look updates.
        /// </summary>
        protected void BoardGroupHeader_MouseOver(object sender, MouseEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            Size iconSize = _firstLevelGroup ? BaseGroupHeaderRowRenderer.GetLargeExpandCollapseIconSize() : BaseGroupHeaderRowRenderer.GetSmallExpandCollapseIconSize();
            var center = new Point(bounds.Location.X + GetIndent(true), bounds.Location.Y + (Height / 2 - iconSize.Height / 2));
            var oldValue = _mouseOverExpandCollapseRegion;
            var pt = new Rectangle(center, iconSize);
            _mouseOverExpandCollapseRegion = pt.Contains(new Point(e.X, e.Y));
            if (oldValue != _mouseOverExpandCollapseRegion)
            {
                Invalidate();
            }

            // The text hit test runs only off the icon and only for non-null user group items.
            // Otherwise the text flag is cleared.
            if (!_mouseOverExpandCollapseRegion && GroupItem.IsNonNullUserGroupItem)
            {
                bounds.Location = new Point(bounds.Location.X + GetIndent(), bounds.Location.Y);
                Image img = null;
                int imageIndex = _display.GetImageIndexForColumn(_groupItem);
                if (imageIndex > -1)
                {
                    img = ClientStation.Resources.Icons.Images[imageIndex];
                }

                using (var boldFont = new Font(Font, _firstLevelGroup ? UIHelper.GetBoldStyle(Font) : Font.Style))
                {
                    using (Graphics g = CreateGraphics())
                    {
                        // Measures the header text bounds with the column's icon, if any, using
                        // the same helper as painting.
                        var textBounds = GridUtils.TextAndImageRenderAndMeasure(g,
                                                                       _display.GetGroupHeaderText(_groupItem),
                                                                        Font,
                                                                        bounds,
                                                                        _firstLevelGroup ? _style : _nestedStyle,
                                                                        2,
                                                                        img,
                                                                        false,
                                                                        false,
                                                                        true,
                                                                        true);
                        _mouseOverUserGroupText = textBounds.Contains(new Point(e.X, e.Y));
                    }
                }
            }
            else
            {
                _mouseOverUserGroupText = false;
            }
        }

        private void BoardGroupHeader_MouseLeave(object sender, EventArgs e)
        {
            // Clears only the icon hover and repaints. The text-hover flag keeps its last value.
            _mouseOverExpandCollapseRegion = false;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the mouse handlers. The Size set here raises a resize before the public
        /// constructor has assigned the styles.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Name = "BoardGroupHeader";
            Size = new Size(361, 19);

            MouseLeave += BoardGroupHeader_MouseLeave;
            Click += BoardGroupHeader_Click;
            DoubleClick += BoardGroupHeader_DoubleClick;
            MouseMove += BoardGroupHeader_MouseOver;

            ResumeLayout(false);
        }
    }
}
