namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Provides mouse, keyboard, focus handling and raises Click event.
	/// </summary>
	[DefaultEvent("Click")]
	public abstract class ButtonBase : Control
	{
		private MouseStates _mouseStates;
		private KeyStates _keyStates;

		///<summary>
		/// Initializes a new instance of the <see cref="ButtonBase"/> class.
		///</summary>
		public ButtonBase()
		{
			// Built-in click handling is turned off so Click is raised only by the checks in
			// OnMouseUp and OnKeyUp, not on every press and release.
			this.SetStyle(ControlStyles.StandardClick|ControlStyles.StandardDoubleClick, false);
			this.SetStyle(ControlStyles.UserMouse, true);
		}

		#region properties
		/// <summary>
		/// Gets or sets whether mouse is over.
		/// </summary>
		protected bool MouseIsOver
		{
			get { return (_mouseStates & MouseStates.MouseOver) !=0; }
			set { SetMouseFlag(MouseStates.MouseOver, value); }
		}

		/// <summary>
		/// Gets or sets whether mouse is pressed.
		/// </summary>
		protected bool MouseIsPressed
		{
			get { return (_mouseStates& MouseStates.MousePressed) != 0; }
			set { SetMouseFlag(MouseStates.MousePressed, value); }
		}

		/// <summary>
		/// Gets or sets whether left mouse button is pressed.
		/// </summary>
		protected bool MouseIsDown
		{
			get { return (_mouseStates & MouseStates.MouseDown) != 0; }
			set { SetMouseFlag(MouseStates.MouseDown, value); }
		}

		/// <summary>
		/// Gets or sets whether space key is down.
		/// </summary>
		protected bool KeyIsDown
		{
			get { return (_keyStates & KeyStates.KeyDown) != 0; }
			set { SetKeyFlag(KeyStates.KeyDown, value); }
		}

		/// <summary>
		/// Gets or sets whether the control is selected by focus.
		/// </summary>
		protected bool KeyIsSelected
		{
			get { return (_keyStates & KeyStates.KeySelected) != 0; }
			set { SetKeyFlag(KeyStates.KeySelected, value); }
		}
		#endregion

		#region Mouse message handling

		///<summary>
		/// Raises the mouse leave event.
		///</summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			MouseIsDown = MouseIsOver = MouseIsPressed = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		///<summary>
		/// Raises the mouse enter event.
		///</summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			MouseIsOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}
		
		///<summary>
		/// Raises the mouse up event.
		///</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only a left release that follows a left press on this control can click. Other
			// releases just pass to the base.
			if (e.Button != MouseButtons.Left || !MouseIsPressed)
			{
				base.OnMouseUp(e);
				return; 
			}

			// Read before clearing: MouseIsDown is false if the pointer was dragged outside, so
			// releasing outside raises no click.
			bool isMouseDown = MouseIsDown;
			MouseIsDown = false;
			MouseIsPressed = false;
			Invalidate();

			// Raise OnClick if mouse was down
			if (isMouseDown && Enabled && Visible)
			{
				OnClick(EventArgs.Empty);
			}

			base.OnMouseUp(e);
		}

		///<summary>
		/// Raises the mouse down event.
		///</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Any mouse button takes focus, so the keyboard and focus state follow the mouse.
			if (!Focused)
			{
				Focus();
			}

			if (e.Button == MouseButtons.Left)
			{
				MouseIsPressed = true;
				MouseIsDown = true;
				// A new left press cancels a pending space press, so only one input source can
				// produce the click.
				KeyIsDown = false;
				Invalidate();
			}
			// Release state if another button is pressed while the left one is down.
			else if (MouseIsDown)
			{
				MouseIsPressed = false;
				MouseIsDown = false;
				Invalidate();
			}

			base.OnMouseDown(e);
		}

		///<summary>
		/// Raises the mouse move event.
		///</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// if user presses mouse button and move drags mouse, change state properly
			if (e.Button != MouseButtons.None && MouseIsPressed)
			{
				// While the button is held, MouseIsPressed stays set and MouseIsDown follows
				// whether the pointer is inside. Moving back in re-arms the click.
				if(!ClientRectangle.Contains(e.X, e.Y))
				{
					// if mouse moves outside the rectangle; release control (internally)
					MouseIsOver = false;

					if (MouseIsDown) 
					{
						MouseIsDown = false;
						Invalidate();
					}
				}
				else
				{
					// if mouse moves inside the rectangle then press control
					MouseIsOver = true;

					if (!MouseIsDown) 
					{
						MouseIsDown = true;
						Invalidate();
					}
				}
			}

			base.OnMouseMove(e);
		}
		
		#endregion

		#region Keyboard message handling

		///<summary>
		/// Raises the key up event.
		///</summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Any key released after a space press raises the click, not only space itself.
			if (KeyIsDown)
			{
				KeyIsDown = false;
				Invalidate();

				if (Enabled && Visible)
				{
					OnClick(EventArgs.Empty);
				}
				e.Handled = true;
			}

			base.OnKeyUp(e);
		}

		///<summary>
		/// Raises the key down event.
		///</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyData must equal Space exactly, so Shift+Space and other modified presses are
			// ignored. A space press is also ignored while a mouse press is active.
			if ((e.KeyData == Keys.Space) && !MouseIsDown && !MouseIsPressed)
			{
				KeyIsDown = true;
				Invalidate();
				e.Handled = true;
			}

			base.OnKeyDown(e);
		}
		#endregion

		#region Focus event handling
		///<summary>
		/// Raises the got focus event.
		///</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			KeyIsSelected = true;
			Invalidate();
			base.OnGotFocus(e);
		}

		///<summary>
		/// Raises the lost focus event.
		///</summary>
		protected override void OnLostFocus(EventArgs e)
		{
			MouseIsDown = false;
			MouseIsOver = false;
			KeyIsSelected = false;
			KeyIsDown = false;
			Invalidate();
			base.OnLostFocus(e);
		}
		#endregion

		#region Helper methods 
		/// <summary>
		/// Flags are combined bitwise. Setting or clearing one leaves the others unchanged, so
		/// MouseOver and MousePressed can both be set at once.
		/// </summary>
		private void SetMouseFlag(MouseStates state, bool value)
		{
			if (value)
			{
				_mouseStates |= state;
			}
			else
			{
				_mouseStates &= ~state;
			}
		}

		private void SetKeyFlag(KeyStates state, bool value)
		{
			if (value)
			{
				_keyStates |= state;
			}
			else
			{
				_keyStates &= ~state;
			}
		}
		#endregion
	}
}
