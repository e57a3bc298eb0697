/*
 * Paints the button as a combo-box drop-down arrow. It uses the current visual style when one is
 * supported and ControlPaint's classic combo button otherwise. The look follows Enabled plus the
 * press and hover state that PlugInButton keeps.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls {
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.VisualStyles;

	public class DropDownButton : PlugInButton {
		/// <summary>
		/// Part and state numbers for the ComboBox visual-style class; when the theme does not
		/// define a combination, the stock DropDownButton element is used instead.
		/// </summary>
		const int DropDownButtonRightPart = 6;
		const int NormalState = 1;
		const int HotState = 2;
		const int PressedState = 3;
		const int DisabledState = 4;

		/// <summary>
		/// Created on the first styled paint and reused afterwards; each paint only swaps its
		/// element through SetParameters.
		/// </summary>
		VisualStyleRenderer _renderer;

		protected override void OnPaint(PaintEventArgs pevent) {
			if (VisualStyleRenderer.IsSupported) {
				VisualStyleElement adjustedElement;
				// Disabled wins over everything else; press and hover state are only consulted
				// when enabled.
				if (Enabled == false) {
					adjustedElement = VisualStyleElement.CreateElement("ComboBox", DropDownButtonRightPart, DisabledState);
					if (!VisualStyleRenderer.IsElementDefined(adjustedElement)) {
						adjustedElement = VisualStyleElement.ComboBox.DropDownButton.Disabled;
					}
				}
				else {
					if (InternalButtonState == InternalButtonStates.Released) {
						if (InternalMouseState == InternalMouseStates.Hovering) {
							adjustedElement = VisualStyleElement.CreateElement("ComboBox", DropDownButtonRightPart, HotState);
							if (!VisualStyleRenderer.IsElementDefined(adjustedElement)) {
								adjustedElement = VisualStyleElement.ComboBox.DropDownButton.Hot;
							}
						}
						else {
							adjustedElement = VisualStyleElement.CreateElement("ComboBox", DropDownButtonRightPart, NormalState);
							if (!VisualStyleRenderer.IsElementDefined(adjustedElement)) {
								adjustedElement = VisualStyleElement.ComboBox.DropDownButton.Normal;
							}
						}
					}
					else {
						// Any state other than Released draws as pressed, wherever the mouse is.
						adjustedElement = VisualStyleElement.CreateElement("ComboBox", DropDownButtonRightPart, PressedState);
						if (!VisualStyleRenderer.IsElementDefined(adjustedElement)) {
							adjustedElement = VisualStyleElement.ComboBox.DropDownButton.Pressed;
						}
					}
				}
				if (_renderer == null) {
					_renderer = new VisualStyleRenderer(VisualStyleElement.ComboBox.DropDownButton.Normal);
				}
				_renderer.SetParameters(adjustedElement);
				// The area is grown vertically by one pixel each side and widened by one: a 17x21
				// client area at (0,0) becomes (0,-1,18,23) before the renderer fits its extent.
				Rectangle extent = this._renderer.GetBackgroundExtent(pevent.Graphics, new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y - 1, this.ClientRectangle.Width + 1, this.ClientRectangle.Height + 2));
				this._renderer.DrawBackground(pevent.Graphics, extent);
				return;
			}
			if (this.ClientRectangle.Width <= 0 || this.ClientRectangle.Height <= 0) {
				return;
			}
			// The classic path has no hover look, only released versus pushed.
			if (this.InternalButtonState == InternalButtonStates.Released) {
				ControlPaint.DrawComboButton(pevent.Graphics, this.ClientRectangle, ButtonState.Normal);
				return;
			}
			ControlPaint.DrawComboButton(pevent.Graphics, this.ClientRectangle, ButtonState.Pushed);
		}
	}
}
