/*
 * An abstract, self-painted control that tracks hover and pressed states from mouse, keyboard and
 * focus events, for derived buttons to draw. The states have private setters, so only these
 * overrides change them, and each change invalidates the control so the subclass's paint runs
 * again. Keyboard focus counts as hovering, Return acts as press and release, and a key press of
 * Space or Return raises Click.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls {
    public abstract class PlugInButton : Control {
        #region MouseStates enum

        protected enum InternalMouseStates {
            NotHovering,
            Hovering
        }

        #endregion

        #region State Properties

        protected InternalMouseStates InternalMouseState { get; private set; }

        #endregion

        #region ButtonStates enum

        protected enum InternalButtonStates {
            Pressed = 0,
            Released
        }

        #endregion

        #region Constructor

        public PlugInButton() {
            // Set explicitly because the enum's zero value is Pressed, so a new button would
            // otherwise be drawn pressed.
            InternalButtonState = InternalButtonStates.Released;
            // ResizeRedraw repaints the whole control on resize, and UserPaint with
            // AllPaintingInWmPaint leaves all painting to the subclass's OnPaint.
            SetStyle(
                ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
        }

        protected InternalButtonStates InternalButtonState { get; private set; }

        #endregion

        #region Event Overloads

        protected override void OnMouseMove(MouseEventArgs mevent) {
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

        protected override void OnKeyPress(KeyPressEventArgs e) {
            // Click handlers get null event args from this path. For Return, this runs after
            // KeyDown has set the pressed state and before KeyUp releases it, while Space raises
            // Click without ever setting the pressed state.
            if (e.KeyChar == ' ' || e.KeyChar == (char) Keys.Return) OnClick(null);
            base.OnKeyPress(e);
        }

        protected override void OnGotFocus(EventArgs e) {
            // Gaining focus sets the hover state, so a focused button is drawn as hot even when
            // the mouse is not over it.
            if (InternalMouseState != InternalMouseStates.Hovering) {
                InternalMouseState = InternalMouseStates.Hovering;
                Invalidate();
            }
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e) {
            // Resets both states, which also clears the hover state that focus had set.
            InternalMouseState = InternalMouseStates.NotHovering;
            InternalButtonState = InternalButtonStates.Released;
            Invalidate();
            base.OnLostFocus(e);
        }

        #endregion
    }
}
