/*
 * Paints a small close button in the theme's SmallCloseButton look when visual styles are
 * supported and the element is defined, and otherwise as a classic caption close button. The
 * renderer is created once and retargeted on each paint to the element for the current state.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Small close button ("x") drawn like a window's close caption button, with hot, pressed and
    /// disabled states.
    /// </summary>
    public class CloseButton : PlugInButton
    {
        private VisualStyleRenderer _renderer;

        /// <summary>
        /// Headers and price controls give it a transparent back colour.
        /// </summary>
        public CloseButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Any state other than Released counts as pressed.
            bool pressed = InternalButtonState != InternalButtonStates.Released;
            bool hot = InternalMouseState == InternalMouseStates.Hovering;

            if (VisualStyleRenderer.IsSupported)
            {
                // Precedence is disabled, then pressed, then hot, then normal; a hovered button
                // that is pressed draws as pressed.
                VisualStyleElement element = !Enabled ? VisualStyleElement.Window.SmallCloseButton.Disabled
                    : pressed ? VisualStyleElement.Window.SmallCloseButton.Pressed
                    : hot ? VisualStyleElement.Window.SmallCloseButton.Hot
                    : VisualStyleElement.Window.SmallCloseButton.Normal;
                // A theme without this element falls through to the classic drawing below.
                if (VisualStyleRenderer.IsElementDefined(element))
                {
                    if (_renderer == null)
                    {
                        _renderer = new VisualStyleRenderer(element);
                    }
                    // The cached renderer is pointed at the element for this paint, since the
                    // state can change between paints.
                    _renderer.SetParameters(element);
                    _renderer.DrawBackground(pevent.Graphics, ClientRectangle);
                    return;
                }
            }

            // In the classic look hovering draws the raised Normal state and an idle button draws
            // Flat.
            ButtonState state = !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : hot ? ButtonState.Normal : ButtonState.Flat;
            ControlPaint.DrawCaptionButton(pevent.Graphics, ClientRectangle, CaptionButton.Close, state);
        }
    }
}
