using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	interface IExtendedControlReceivesKeyPressEvent
	{
		void SendKeyPress(KeyPressEventArgs keyPressEventArgs);
	}

	internal class CustomTextBox : TextBox, IExtendedControlReceivesKeyPressEvent
	{
		internal event EventHandler TabPressed;
		internal event EventHandler SendSearchEvent;

		/// <summary>
		/// Raises TabPressed when Shift+Tab is pressed, since that key press
		/// is not passed on to the text box as a regular key event.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg)
		{
			if (msg.Msg == 0x0100)      // WM_KEYDOWN = 0x0100 
			{
				int keyVal = ((int)msg.WParam.ToInt64()); // extract WPARAM const
				// catch the tab key pressed event and pass to TabPressed to the receivers
				// Technical note: never use this.BeginInvoke, since Message queue processing won't wait for 
				// task completed but continue to send messages to this control while it may alreaady be inactive
				if ((keyVal == 9) && (ModifierKeys == Keys.Shift))  // VK_TAB is TAB key, ignore any other ModifierKeys combinations 
					TabPressed.SafeInvoke(this, EventArgs.Empty);
			}
			return base.PreProcessMessage(ref msg);
		}

		/// <summary>
		/// http://stackoverflow.com/questions/1466060/capture-special-keys-within-windows-form-e-g-tab-and-enter
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool IsInputKey(Keys keyData)
		{
			// Only a plain Tab lands here. The base result is still returned, so Tab keeps its
			// normal behaviour and is not taken as text input.
			if (keyData == Keys.Tab)
				TabPressed.SafeInvoke(this, EventArgs.Empty);

			return base.IsInputKey(keyData);
		}

		public void SendKeyPress(KeyPressEventArgs e)
		{
			Focus();        // not the container control, which otherwises becomes highlighted in orange color.
			var tempChar = e.KeyChar;
			// Control characters such as backspace or enter fail this check and are never
			// appended.
			if (!char.IsControl(tempChar) && IsValidTextInput(tempChar))
				Text += "" + tempChar;

			// Moves the caret to the end so the next forwarded character follows the text.
			SelectionStart = Text.Length;

			// Raised even when the character was rejected, so KeyPress handlers see every
			// forwarded key.
			OnKeyPress(e);
		}

		private bool IsValidTextInput(char c)
		{
			return char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || char.IsPunctuation(c) || char.IsSymbol(c);
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// Runs the base handler first, so the search event sees the text after the cut or
			// paste is done. 770 is 0x302, next to WM_CUT's 0x300.
			var WM_PASTE = 770;
			var WM_CUT = 0x300;

			if (m.Msg == WM_PASTE || m.Msg == WM_CUT)
			{
				SendSearchEvent.SafeInvoke(this, EventArgs.Empty);
			}
		}
	}
}
