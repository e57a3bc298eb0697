/*
 * A PlugInButton that draws its BackgroundImage centred on a themed button face, which is chosen
 * from the inherited hover and pressed states. For each state it first asks for a ComboBox-class
 * theme element, and falls back to the matching standard push-button element when the current
 * theme does not define one. When visual styles are unsupported or there is no image, painting is
 * left to the base control.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Dalneza.FrontEnd.ClientStation.Controls {
    using Drawing = System.Drawing;

    public class DialogueButton : PlugInButton {
        #region Image & States Functions

        // Set button states based on control visual styes
        private VisualStyleRenderer _renderer;

        #endregion

        #region Paint Override

        protected override void OnPaint(PaintEventArgs pevent) {
            if (VisualStyleRenderer.IsSupported && BackgroundImage != null) {
                VisualStyleElement state;
                if (!Enabled) {
                    // Set the button status to disabled
                    state = VisualStyleElement.CreateElement("ComboBox", 5, 4);
                    if (!VisualStyleRenderer.IsElementDefined(state)) {
                        state = VisualStyleElement.Button.PushButton.Disabled;
                    }
                }
                else {
                    // Get the state
                    if (InternalButtonState == InternalButtonStates.Released) {
                        if (InternalMouseState == InternalMouseStates.Hovering) {
                            // A hover state
                            state = VisualStyleElement.CreateElement("ComboBox", 5, 2);
                            if (!VisualStyleRenderer.IsElementDefined(state)) {
                                state = VisualStyleElement.Button.PushButton.Hot;
                            }
                        }
                        else {
                            // A normal state
                            state = VisualStyleElement.CreateElement("ComboBox", 5, 1);
                            if (!VisualStyleRenderer.IsElementDefined(state)) {
                                state = VisualStyleElement.Button.PushButton.Normal;
                            }
                        }
                    }
                    else {
                        // Pressed button
                        state = VisualStyleElement.CreateElement("ComboBox", 5, 3);
                        if (!VisualStyleRenderer.IsElementDefined(state)) {
                            state = VisualStyleElement.Button.PushButton.Pressed;
                        }
                    }
                }

                if (_renderer == null) {
                    _renderer =
                        new VisualStyleRenderer(VisualStyleElement.ComboBox.DropDownButton.Normal);
                }

                _renderer.SetParameters(state);
                _renderer.DrawBackground(pevent.Graphics, ClientRectangle);
                Drawing.Rectangle contentRectangle = _renderer.GetBackgroundContentRectangle(pevent.Graphics, ClientRectangle);
                // The image size is scaled from 96 DPI so the image keeps its physical size on
                // high-DPI displays.
                var dpiScaleFactor = UIHelper.Get96DpiScaleFactor(this);
                Drawing.Rectangle imageBounds = Drawing.Rectangle.Ceiling(
                    new Drawing.RectangleF(
                        0f,
                        0f,
                        BackgroundImage.Width * dpiScaleFactor.Width,
                        BackgroundImage.Height * dpiScaleFactor.Height));
                // Inflating by half the size difference re-centres the content rectangle at the
                // image size. For example, a 16x16 content area and a 24x24 image grow by 4 on
                // each side to 24x24 around the same centre. Integer division drops a pixel when
                // the difference is odd, and a content area larger than the image shrinks instead.
                contentRectangle.Inflate((imageBounds.Width - contentRectangle.Width) / 2,
                    (imageBounds.Height - contentRectangle.Height) / 2);
                _renderer.DrawImage(pevent.Graphics, contentRectangle, BackgroundImage);
                if (Focused && ShowFocusCues) {
                    // The focus rectangle covers the whole client area rather than just the image
                    // area.
                    ControlPaint.DrawFocusRectangle(pevent.Graphics, ClientRectangle);
                }
            }
            else {
                base.OnPaint(pevent);
            }
        }

        #endregion
    }
}
