/*
 * A drop-down-list combo box that paints its own closed face and item list with a visual style
 * renderer, plus an optional one-pixel highlight border. Items are expected to be DataRowView
 * rows, and their text is read from the DisplayMember column. Mouse, key and focus overrides keep
 * a hover flag and a pressed flag, which the State property combines with Enabled into the
 * ComboBoxState passed to the renderer. Each change invalidates the control so the face is
 * repainted. Without visual style support no renderer is created, user painting is not switched
 * on, and the stock combo painting is used.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Dalneza.FrontEnd.ClientStation.Controls {
    using Data = System.Data;
    using Drawing = System.Drawing;

    public class ComboBoxWithHighLight : ComboBox {
        private enum InternalMouseStates {
            NotHovering,
            Hovering
        }

        private enum InternalButtonStates {
            Pressed = 0,
            Released
        }

        private InternalMouseStates InternalMouseState { get; set; }
        /// <summary>
        /// Starts as Released because Pressed is the enum's zero value.
        /// </summary>
        private InternalButtonStates InternalButtonState { get; set; } = InternalButtonStates.Released;
        /// <summary>
        /// Null when visual styles are unsupported, in which case DrawDropDownListCombo returns the
        /// bounds unchanged.
        /// </summary>
        private readonly VisualStyleRenderer _renderer;
        private Drawing.Color _highLightColor = Drawing.Color.Transparent;

        public ComboBoxWithHighLight() {
            if (VisualStyleRenderer.IsSupported) {
                _renderer = new VisualStyleRenderer(VisualStyleElement.ComboBox.DropDownButton.Normal);
                // UserPaint routes the closed face through OnPaintBackground below, and
                // DropDownList keeps the text read-only so only the painted selected text is
                // shown.
                SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
                DrawMode = DrawMode.OwnerDrawFixed;
                DropDownStyle = ComboBoxStyle.DropDownList;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            // The closed box is drawn in OnPaintBackground, so item drawing here runs only for the
            // open list.
            if (!DroppedDown) return;
            e.DrawBackground();
            e.DrawFocusRectangle();
            Data.DataRowView dr = null;
            if (Items != null && Items.Count > 0 && e.Index >= 0)
                dr = (Data.DataRowView) Items[e.Index];
            if (dr != null) {
                string text = dr.Row[DisplayMember].ToString();
                TextRenderer.DrawText(e.Graphics, text, Font, e.Bounds, e.ForeColor,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }

            base.OnDrawItem(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            var labelBounds = DrawDropDownListCombo(e.Graphics, ClientRectangle, State);

            // The null-conditional chain leaves text null when nothing is selected.
            var text = ((Data.DataRowView) SelectedItem)?.Row[DisplayMember]?.ToString();
            TextRenderer.DrawText(e.Graphics, text, Font, labelBounds,
                                  ForeColor,
                                  TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            if (Focused && ShowFocusCues && !DroppedDown) {
                // Shrinks the label area by 3 pixels on each side so the focus rectangle sits
                // inside the frame; it is skipped while the list is open.
                labelBounds.Inflate(-3, -3);
                ControlPaint.DrawFocusRectangle(e.Graphics, labelBounds);
            }
        }

        private Drawing.Rectangle DrawDropDownListCombo(Drawing.Graphics graphics, Drawing.Rectangle bounds,
            ComboBoxState state) {
            if (_renderer == null) {
                return bounds;
            }

            _renderer.SetParameters("COMBOBOX", 5, (int) state);
            _renderer.DrawBackground(graphics, bounds);

            // Transparent marks that no highlight is wanted.
            if (HighLightColor != Drawing.Color.Transparent) {
                using (var p = new Drawing.Pen(HighLightColor, 1)) {
                    // Width and height minus one keep the 1-pixel pen inside the control, since
                    // DrawRectangle covers one extra pixel on the right and bottom edges.
                    var rc = new Drawing.Rectangle(0, 0, bounds.Width - 1, bounds.Height - 1);
                    graphics.DrawRectangle(p, rc);
                }
            }

            // Arrow button
            _renderer.SetParameters("COMBOBOX", 1, 1);
            var arrowButtonWidth = _renderer.GetPartSize(graphics, ThemeSizeType.True);
            _renderer.SetParameters("COMBOBOX", 7, 1);

            // Button bounds
            var buttonBounds = _renderer.GetPartSize(graphics, ThemeSizeType.True);

            // Drop down list bounds
            _renderer.SetParameters("COMBOBOX", 6, state == ComboBoxState.Disabled ? 4 : 1);
            var dropDownListBounds = _renderer.GetPartSize(graphics, ThemeSizeType.True);

            // Combo bounds (sum of everything)
            var comboBounds = new Drawing.Size(dropDownListBounds.Width + buttonBounds.Width + arrowButtonWidth.Width,
                arrowButtonWidth.Height);

            // The three measured part widths add up to the width of the button strip at the right
            // edge. For example, with a 120-pixel-wide control and a 20-pixel sum, the button
            // spans x 100 to 120 and the returned label area spans x 0 to 99.
            var buttonRectangle = Drawing.Rectangle.FromLTRB(bounds.Right - comboBounds.Width, bounds.Top,
                bounds.Right, bounds.Bottom);

            _renderer.DrawBackground(graphics, buttonRectangle);

            return Drawing.Rectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right - comboBounds.Width - 1,
                bounds.Bottom);
        }

        /// <summary>
        /// Setting this repaints only when the colour actually changes.
        /// </summary>
        public Drawing.Color HighLightColor {
            get { return _highLightColor; }
            set {
                if (_highLightColor != value) {
                    _highLightColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Priority runs disabled, then pressed, then hot, then normal, so a button held down stays
        /// drawn pressed while it is hovered.
        /// </summary>
        private ComboBoxState State {
            get {
                if (!Enabled) return ComboBoxState.Disabled;
                if (InternalButtonState == InternalButtonStates.Pressed) return ComboBoxState.Pressed;
                if (InternalMouseState == InternalMouseStates.Hovering) return ComboBoxState.Hot;
                return ComboBoxState.Normal;
            }
        }

        protected override void OnMouseMove(MouseEventArgs mevent) {
            // Invalidates only on the first move after the pointer enters, not on every move.
            if (InternalMouseState != InternalMouseStates.Hovering) {
                InternalMouseState = InternalMouseStates.Hovering;
                Invalidate();
            }

            base.OnMouseMove(mevent);
        }

        protected override void OnMouseLeave(EventArgs e) {
            InternalMouseState = InternalMouseStates.NotHovering;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent) {
            InternalButtonState = InternalButtonStates.Pressed;
            Invalidate();
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent) {
            InternalButtonState = InternalButtonStates.Released;
            Invalidate();
            base.OnMouseUp(mevent);
        }

        protected override void OnKeyDown(KeyEventArgs kevent) {
            // Return mimics a mouse press for drawing purposes, but every key still invalidates.
            if (kevent.KeyCode == Keys.Return) {
                InternalButtonState = InternalButtonStates.Pressed;
            }

            Invalidate();
            base.OnKeyDown(kevent);
        }

        protected override void OnKeyUp(KeyEventArgs kevent) {
            if (kevent.KeyCode == Keys.Return) {
                InternalButtonState = InternalButtonStates.Released;
            }

            Invalidate();
            base.OnKeyUp(kevent);
        }

        protected override void OnLostFocus(EventArgs e) {
            // Both flags are reset so the control is not left drawn hot or pressed after focus
            // moves away, e.g. when focus leaves between mouse down and mouse up.
            InternalMouseState = InternalMouseStates.NotHovering;
            InternalButtonState = InternalButtonStates.Released;
            Invalidate();
            base.OnLostFocus(e);
        }
    }
}
