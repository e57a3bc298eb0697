using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Static class that takes the place of System.Windows.Forms.MessageBox for use in the ClientStation.
	/// It operates in the same manner as MessageBox, except that it displays the message in a Win95 style
	/// modal Form rather than a Windows 3.x style message box.
	/// </summary>
	public class UserMessageBox : Form
	{
		/// <summary>
		/// Each value maps in SetButton to one localized caption and one DialogResult.
		/// </summary>
		enum ButtonType
		{
			OK = 0,
			Cancel, 
			Yes,
			No, 
			Abort, 
			Retry, 
			Ignore,
		}

		private const int XMargin = 8;
		private const int YMargin = 8;
		private const int XTextMargin = 8;
		private const int YTextMargin = 12;
		private const int LinkMargin = 16;

		/// <summary>
		/// Top of the painted message. Load moves it down to center short text beside a taller
		/// icon.
		/// </summary>
		private int m_yPos = 8;

		private readonly string m_message;
		private readonly MessageBoxButtons m_MessageBoxButtons;
		private readonly MessageBoxDefaultButton m_DefaultButton;
		/// <summary>
		/// False only for AbortRetryIgnore, which has no Cancel button, so Esc and the close box
		/// cannot dismiss it.
		/// </summary>
		private bool m_allowCancel = true;
		/// <summary>
		/// Result substituted when the dialog closes as Cancel through Esc or the close box. It
		/// becomes OK for OK-only boxes and No for YesNo, and stays Cancel where a real Cancel
		/// button exists.
		/// </summary>
		private DialogResult m_convertCancel = DialogResult.Cancel;
		private System.Exception _exception;
		private readonly string _linkMessage;
		private readonly string _linkUrl;
		private readonly Func<DialogResult> _linkDelegate;

		private int m_buttonWidth;

		private readonly Icon m_messageIcon;

		private readonly bool _useRTL;

		
		/// <summary>
		/// Every Show overload ends up here. A null or empty title falls back to the localized
		/// application name.
		/// </summary>
		private UserMessageBox(string message, string title, 
			MessageBoxButtons buttons, MessageBoxIcon icon, 
			MessageBoxDefaultButton defaultButton, Exception exception, string linkMessage, string linkUrl, Func<DialogResult> linkDelegate)
		{
			components = null;
			m_message = message;
			m_MessageBoxButtons = buttons;
			m_DefaultButton = defaultButton;
			_exception = exception;
			_linkMessage = linkMessage;
			_linkUrl = linkUrl;
			_linkDelegate = linkDelegate;

			InitializeComponent();

			// Detect if this message needs to be aligned to the right. This is to handle 
			// languagues with "right-to-left" text direction.
			_useRTL = !string.IsNullOrEmpty(message) && RtlUtil.IsRTLCharacter(message[0]);
			// Only the first character decides the direction. A message that starts with a digit
			// or Latin text stays left-to-right even if the rest is right-to-left.
			if (_useRTL)
			{
				this.RightToLeft = RightToLeft.Yes;
				this.RightToLeftLayout = true;
			}

			// None leaves m_messageIcon null and plays the default beep. Information, Error/Stop
			// and Warning share values with Asterisk, Hand and Exclamation, so default is reached
			// only for undefined values.
			var style = MessageBeepType.Default;
			switch (icon)
			{
			case MessageBoxIcon.Asterisk:
				m_messageIcon = SystemIcons.Information;
				style = MessageBeepType.Information;
				break;
			case MessageBoxIcon.Question:
				m_messageIcon = SystemIcons.Question;
				style = MessageBeepType.Question;
				break;
			case MessageBoxIcon.Hand:
				m_messageIcon = SystemIcons.Error;
				style = MessageBeepType.Error;
				break;
			case MessageBoxIcon.Exclamation:
				m_messageIcon = SystemIcons.Warning;
				style = MessageBeepType.Warning;
				break;
			case MessageBoxIcon.None:
				break;
			default:
				m_messageIcon = SystemIcons.Exclamation;
				style = MessageBeepType.Warning;
				break;
			}
			// A failed beep or title lookup must not stop the message from showing. Only
			// exceptions that Util.IsCriticalException reports are rethrown.
			try
			{
				Util.MessageBeep(style);
				if (string.IsNullOrEmpty(title))
				{
					Text = ClientStation.Resources.GetString("Application_Name", CultureInfo.CurrentUICulture);
				}
				else
				{
					Text = title;
				}
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// Displays a UserMessageBox with the message
		/// </summary>
		public static DialogResult Show(string message)
		{
			return Show(null, message);
		}

		/// <summary>
		/// Displays a UserMessageBox in front of the owner window with the message
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message)
		{
			UserMessageBox umb = new UserMessageBox(message, "", MessageBoxButtons.OK, 
				MessageBoxIcon.None, MessageBoxDefaultButton.Button1, null, null, null, null);
			return ShowInternal(owner, umb);
		}

		/// <summary>
		/// Displays a UserMessageBox with the message and Exception
		/// </summary>
		public static DialogResult Show(string message, Exception e)
		{
			return Show(null, message, e);
		}

		/// <summary>
		/// Displays a UserMessageBox with the message and Exception
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, Exception e)
		{
			UserMessageBox umb = new UserMessageBox(message, "", MessageBoxButtons.OK, 
				MessageBoxIcon.None, MessageBoxDefaultButton.Button1, e, null, null, null);
			return ShowInternal(owner, umb);
		}
		
		/// <summary>
		/// Displays a UserMessageBox with the specified message and buttons.
		/// </summary>
		public static DialogResult Show(string message, MessageBoxButtons buttons)
		{
			return Show(null, message, buttons);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message and buttons.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, MessageBoxButtons buttons)
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, MessageBoxIcon.None, 
				MessageBoxDefaultButton.Button1, null, null, null, null);
			return ShowInternal(owner, umb);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message, buttons, and exception
		/// </summary>
		public static DialogResult Show(string message, MessageBoxButtons buttons, Exception e)
		{
			return Show(null, message, buttons, e);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message, buttons, and exception
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, MessageBoxButtons buttons, Exception e)
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, MessageBoxIcon.None, 
				MessageBoxDefaultButton.Button1, e, null, null, null);
			return ShowInternal(owner, umb);
		}
		
		/// <summary>
		/// Displays a UserMessageBox with the specified message and with icon and Ok button.
		/// </summary>
		public static DialogResult Show(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show((IWin32Window)null, message, buttons, icon);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message and with icon and Ok button.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, icon, 
				MessageBoxDefaultButton.Button1, null, null, null, null);
			return ShowInternal(owner, umb);
		}
		/// <summary>
		/// Displays a UserMessageBox with the specified title, message, and with icon and Ok button.
		/// </summary>
		public static DialogResult Show(string message, string title, 
			MessageBoxButtons buttons, MessageBoxIcon icon) 
		{
			return Show(null, message, title, buttons, icon);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified title, message, and with icon and Ok button.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, string title, 
			MessageBoxButtons buttons, MessageBoxIcon icon) 
		{
			UserMessageBox umb = new UserMessageBox( message, title, 
				buttons, icon, 
				MessageBoxDefaultButton.Button1, null, null, null, null);
			return ShowInternal(owner, umb);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message, linkMessage, func and url.
		/// </summary>
		public static DialogResult Show(string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, 
			string linkMessage, string linkUrl, Func<DialogResult> linkDelegate = null)
		{
			return Show(null, message, buttons, icon, linkMessage, linkUrl, linkDelegate);
		}

		/// <summary>
		/// Displays a UserMessageBox with the specified message, linkMessage, func and url.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, 
			string linkMessage, string linkUrl, Func<DialogResult> linkDelegate)
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, icon, 
				MessageBoxDefaultButton.Button1, null, linkMessage, linkUrl, linkDelegate);
			return ShowInternal(owner, umb);
		}



		public static DialogResult Show(string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, Exception e)
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, icon, 
				MessageBoxDefaultButton.Button1, e, null, null, null);
			return ShowInternal( null, umb);
		}
		public static DialogResult Show(string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return Show(message, "", buttons, icon, defaultButton);
		}
		public static DialogResult Show(string message, string title, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) 
		{
			return Show(null, message, title, buttons, icon, defaultButton);
		}
		public static DialogResult Show(IWin32Window owner, string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) 
		{
			UserMessageBox umb = new UserMessageBox(message, "", 
				buttons, icon, 
				defaultButton, null, null, null, null);
			return ShowInternal(owner, umb);
		}
		public static DialogResult Show(IWin32Window owner, string message, string title, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) 
		{
			UserMessageBox umb = new UserMessageBox( message, title, 
				buttons, icon, 
				defaultButton, null, null, null, null);
			return ShowInternal(owner, umb);
		}
		public static DialogResult Show(string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, Exception e) 
		{
			return Show(null, message, buttons, icon, defaultButton, e);
		}
		public static DialogResult Show(IWin32Window owner, string message, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, Exception e) 
		{
			UserMessageBox umb = new UserMessageBox( message, "", 
				buttons, icon, 
				defaultButton, e, null, null, null);
			return ShowInternal(owner, umb);
		}

		/// <summary>
		/// With no owner, the shell's main window is used when a shell exists. Otherwise the box is
		/// shown unowned and centered on the screen.
		/// </summary>
		private static DialogResult ShowInternal(IWin32Window owner, UserMessageBox umb)
		{
			if (owner == null && ClientStation.Shell != null)
			{
				owner = ClientStation.Shell.MainWindow;
			}

            // If there's an active topmost form, it's likely an application wait form or
            // splash screen and we need to make it not topmost or it will obscure this window.
            bool bOldTopMost = false;
            Form activeForm = ActiveForm;
            // Only a modal, topmost active form is demoted, and its TopMost is restored once
            // ShowDialog returns.
            if (activeForm != null && activeForm.Modal && activeForm.TopMost)
            {
                activeForm.TopMost = false;
                bOldTopMost = true;
            }
            DialogResult result;
            if (owner != null)
				result = umb.ShowDialog(owner);
			else
				result = umb.ShowDialog();
            
			if (bOldTopMost)
            {
                activeForm.TopMost = true;
            }
            return result;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = 0;
			// draw the icon
			if (m_messageIcon != null)
			{
				e.Graphics.DrawIcon(m_messageIcon, XMargin, YMargin);
				x = m_messageIcon.Width;
			}
			// The message is painted only when it fits. When it overflows, the scrolling text box
			// shows it instead.
			if (!this.textBoxMessage.Visible)
			{
				using (StringFormat sf = new StringFormat(StringFormatFlags.NoClip | (_useRTL ? StringFormatFlags.DirectionRightToLeft : 0)))
				{
					// Tab stops every XMargin pixels must match GetTextSize, or measured and drawn
					// widths disagree.
					sf.SetTabStops((float)XMargin, new float[] { XMargin, XMargin, XMargin, XMargin, XMargin });
					// With a 32-pixel icon, xPos = 8 + 32 + 8 = 48; without one it is 8. For RTL
					// the anchor becomes the same distance in from the right edge.
					int xPos = XMargin + (x > 0 ? x + XMargin : 0);
					if (_useRTL)
					{
						xPos = ClientSize.Width - xPos;
					}
					// draw the message
					e.Graphics.DrawString(m_message, Font, Brushes.Black, new PointF(xPos, m_yPos), sf);
				}
			}
		}

		/// <summary>
		/// Order matters. Buttons are set first because their visibility and widths feed the
		/// minimum width, and the client size is set before CenterButtons, which centers against
		/// the final width.
		/// </summary>
		private void UserMessageBox_Load(object sender, EventArgs e)
		{
			int iconWidth = 0;
			int iconHeight = 0;
			if (m_messageIcon != null)
			{
				iconWidth = m_messageIcon.Width;
				iconHeight = m_messageIcon.Height;
			}

			SetButtons();

			// Setup bounds of box
			int maxWidth = Screen.PrimaryScreen.Bounds.Width * 3 / 5;
			// Capped at 3/5 of the primary screen width and half its height, e.g. 1152 x 540 on a
			// 1920 x 1080 screen. Anything larger scrolls.
			int maxHeight = Screen.PrimaryScreen.Bounds.Height / 2;
			
			int minWidth = this.MinimumSize.Width;
			int minHeight = this.MinimumSize.Height;

			bool hasLink = !string.IsNullOrEmpty(_linkMessage) && (!string.IsNullOrEmpty(_linkUrl) || _linkDelegate != null);

			int buttonAreaHeight;
			if (hasLink)
			{
				// Height reserved below the message: from the link (or first button) top to the
				// client bottom, plus 8 + 12 = 20 pixels.
				buttonAreaHeight = ClientRectangle.Bottom - linkLabel.Top + YMargin + YTextMargin;
			}
			else
			{
				buttonAreaHeight = ClientRectangle.Bottom - button1.Top + YMargin + YTextMargin;
			}

			// Left edge of the text: 32 + 8 + 8 + 8 = 56 with a 32-pixel icon, 8 + 8 = 16 without.
			int x = iconWidth + XMargin + XTextMargin;
			if (iconWidth > 0)
			{
				x += XMargin;
			}
			
			Size msgSize;

			using (Graphics g = CreateGraphics())
			{
				msgSize = GetTextSize(g, m_message, 0);
				// Compute the size the message would be if we wrapped at maxSize lines
				Size maxMsgSize = GetTextSize(g, m_message, maxWidth - x);
				// The width comes from the unwrapped measure, so a long line keeps its full width
				// and trips the width cap below. The height comes from the wrapped measure plus
				// half a line of slack.
				if (maxMsgSize.Height > msgSize.Height)
				{
					msgSize.Height = maxMsgSize.Height + (Font.Height / 2);
				}
			}

			// fix y sizes for icons
			if (iconHeight > msgSize.Height)
			{
				if (minHeight < iconHeight + buttonAreaHeight)
				{
					minHeight = iconHeight + buttonAreaHeight;
				}
				// Centers the text against the icon, e.g. icon 32 and text 16 give m_yPos = 8 + 8
				// = 16.
				m_yPos = YMargin + (iconHeight - msgSize.Height) / 2;
			}
			else if (minHeight < buttonAreaHeight + msgSize.Height)
			{
				minHeight = buttonAreaHeight + msgSize.Height;
			}

			// Figure out min width by buttons or icon/margins
			if (minWidth < x + msgSize.Width)
			{
				minWidth = x + msgSize.Width;
			}

			if (m_buttonWidth > minWidth)
			{
				minWidth = m_buttonWidth;
			}

			// fix ClientRectangle
			bool needScroll = false;
			// Hitting either cap switches from painted text to the scrolling text box.
			if (minWidth > maxWidth)
			{
				minWidth = maxWidth;
				needScroll = true;
			}
			if (minHeight > maxHeight)
			{
				minHeight = maxHeight;
				needScroll = true;
			}

			SetClientSizeCore(minWidth, minHeight);

			CenterButtons();

			if (needScroll)
			{
				// The text box fills the area right of the icon and above the button area.
				textBoxMessage.Left = XMargin + iconWidth;
				textBoxMessage.Top = YMargin;
				textBoxMessage.Width = minWidth - (XMargin * 2);
				if (iconWidth > 0)
				{
					textBoxMessage.Left += XMargin;
					textBoxMessage.Width -= iconWidth + XMargin;
				}

				textBoxMessage.Height = minHeight - buttonAreaHeight;
				textBoxMessage.Text = m_message;
				textBoxMessage.Visible = true;
			}

			linkLabel.Visible = hasLink;
			linkLabel.Text = _linkMessage;
			// The link follows the text box's left edge even when the box stays hidden. It sits
			// LinkMargin (16) pixels above the buttons.
			linkLabel.Left = textBoxMessage.Left;
			linkLabel.Top = button1.Top - linkLabel.Height - LinkMargin;

			if (this.Parent != null)
				CenterToParent();
			else if (Owner != null)
				CenterToParent();
			else
				CenterToScreen();
		}

		protected override void OnShown(EventArgs e)
		{
			// Fix for BTS19461. Force the app to bring itself to front (vs. mimizing itself).
			// This way alert popups will display on top-most.
			base.OnShown(e);
			this.BringToFront();
		}

		/// <summary>
		/// Esc and the close box arrive here as Cancel. AbortRetryIgnore blocks the close; other
		/// sets may convert the result via m_convertCancel.
		/// </summary>
		private void UserMessageBox_Closing(object sender, CancelEventArgs e)
		{
			if (DialogResult == DialogResult.Cancel)
			{
				if (!m_allowCancel)
				{
					e.Cancel = true;
				}
				else if (m_convertCancel != DialogResult.Cancel)
				{
					DialogResult = m_convertCancel;
				}
			}
		}

		/// <summary>
		/// A default of Button3 on a two-button set falls through to button2. Non-first defaults
		/// are also given focus with Select.
		/// </summary>
		private void SetButtons()
		{
			m_allowCancel = true;
			if (m_MessageBoxButtons == MessageBoxButtons.OK)
			{
				SetButton(this.button1, ButtonType.OK);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				this.AcceptButton = this.button1;
				this.CancelButton = this.button1;
				this.m_convertCancel = DialogResult.OK;
			}
			else if (m_MessageBoxButtons == MessageBoxButtons.OKCancel)
			{
				SetButton(this.button1, ButtonType.OK);
				SetButton(this.button2, ButtonType.Cancel);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1) + GetButtonSize(this.button2);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				if (m_DefaultButton == MessageBoxDefaultButton.Button1)
				{
					this.AcceptButton = this.button1;
				}
				else
				{
					this.AcceptButton = this.button2;
					this.button2.Select();
				}
				this.CancelButton = this.button2;
			}
			else if (m_MessageBoxButtons == MessageBoxButtons.RetryCancel)
			{
				SetButton(this.button1, ButtonType.Retry);
				SetButton(this.button2, ButtonType.Cancel);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1) + GetButtonSize(this.button2);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				if (m_DefaultButton == MessageBoxDefaultButton.Button1)
				{
					this.AcceptButton = this.button1;
				}
				else
				{
					this.AcceptButton = this.button2;
					this.button2.Select();
				}
				this.CancelButton = this.button2;
			}
			else if (m_MessageBoxButtons == MessageBoxButtons.YesNo)
			{
				SetButton(this.button1, ButtonType.Yes);
				SetButton(this.button2, ButtonType.No);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1) + GetButtonSize(this.button2);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				if (m_DefaultButton == MessageBoxDefaultButton.Button1)
				{
					this.AcceptButton = this.button1;
				}
				else
				{
					this.AcceptButton = this.button2;
					this.button2.Select();
				}
				this.CancelButton = this.button2;
				this.m_convertCancel = DialogResult.No;
			}
			else if (m_MessageBoxButtons == MessageBoxButtons.YesNoCancel)
			{
				SetButton(this.button1, ButtonType.Yes);
				SetButton(this.button2, ButtonType.No);
				SetButton(this.button3, ButtonType.Cancel);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1) + GetButtonSize(this.button2) + GetButtonSize(this.button3);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				if (m_DefaultButton == MessageBoxDefaultButton.Button1)
				{
					this.AcceptButton = this.button1;
				}
				else if (m_DefaultButton == MessageBoxDefaultButton.Button2)
				{
					this.AcceptButton = this.button2;
					this.button2.Select();
				}
				else
				{
					this.AcceptButton = this.button3;
					this.button3.Select();
				}
				this.CancelButton = this.button3;
			}
			else if (m_MessageBoxButtons == MessageBoxButtons.AbortRetryIgnore)
			{
				SetButton(this.button1, ButtonType.Abort);
				SetButton(this.button2, ButtonType.Retry);
				SetButton(this.button3, ButtonType.Ignore);
				// Compute minimum size for form.
				m_buttonWidth = GetButtonSize(this.button1) + GetButtonSize(this.button2) + GetButtonSize(this.button3);
				// Calculate the width of buttons if they are all positioned in the default poisition.
				CalcButtonWidth();
				if (m_DefaultButton == MessageBoxDefaultButton.Button1)
				{
					this.AcceptButton = this.button1;
				}
				else if (m_DefaultButton == MessageBoxDefaultButton.Button2)
				{
					this.AcceptButton = this.button2;
					this.button2.Select();
				}
				else
				{
					this.AcceptButton = this.button3;
					this.button3.Select();
				}
				m_allowCancel = false;
			}
			else
			{
				// Other MessageBoxButtons values throw from the Load handler, so the error
				// surfaces inside ShowDialog rather than at the Show call.
				throw new System.ComponentModel.InvalidEnumArgumentException();
			}
		}

		private Size GetTextSize(Graphics g, string text, float maxWidth)
		{
			// Exactly 0 means one unwrapped line in a 10000-pixel box. A negative width also gets
			// 10000 but still wraps.
			float mw = maxWidth > 0 ? maxWidth : 10000;
			SizeF sizeMax = new SizeF( mw, 10000);

			StringFormatFlags style = StringFormatFlags.FitBlackBox;
			if (maxWidth == 0)
				style |= StringFormatFlags.NoWrap;

			SizeF size;
			using (StringFormat sf = new StringFormat(style))
			{
				sf.SetTabStops((float)XMargin, new float[] {XMargin, XMargin, XMargin, XMargin, XMargin});
				size = g.MeasureString(text, Font, sizeMax, sf);
			}
			return size.ToSize();
		}

		/// <returns>width of button + spacing</returns>
		private int GetButtonSize(System.Windows.Forms.Button btn)
		{
			// 11 pixels of spacing are counted per button.
			return btn.Width + 11;
		}
		private void CenterButtons()
		{
			int width = ClientRectangle.Width;
			// The gap between buttons comes from the designer positions. Three-button sets keep
			// their designer layout and are not centered.
			int xBtn = button2.Left - button1.Right;
			if (!button3.Visible)
			{
				if (button2.Visible)
				{
					button1.Left = (width - (button1.Width + xBtn + button2.Width)) / 2;
					button2.Left = button1.Right + xBtn;
				}
				else
				{
					button1.Left = (width - button1.Width) / 2;
				}
			}
		}

		// Calculate the width of buttons if they are all positioned in the default poisition.
		private int CalcButtonWidth()
		{
			int xBtn = button2.Left - button1.Right;
			int buttonWidth = button1.Width + XMargin * 2;
			if (button2.Visible)
			{
				buttonWidth += xBtn + button2.Width;
			}
			if (button3.Visible)
			{
				buttonWidth += xBtn + button3.Width;
			}
			return buttonWidth;
		}

		private void SetButton(System.Windows.Forms.Button btn, ButtonType buttonId)
		{
			btn.Visible = true;
			if (buttonId == ButtonType.OK)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxOK;
				btn.DialogResult = DialogResult.OK;
			}
			else if (buttonId == ButtonType.Cancel)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxCancel;
				btn.DialogResult = DialogResult.Cancel;
			}
			else if (buttonId == ButtonType.Yes)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxYes;
				btn.DialogResult = DialogResult.Yes;
			}
			else if (buttonId == ButtonType.No)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxNo;
				btn.DialogResult = DialogResult.No;
			}
			else if (buttonId == ButtonType.Abort)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxAbort;
				btn.DialogResult = DialogResult.Abort;
			}
			else if (buttonId == ButtonType.Retry)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxRetry;
				btn.DialogResult = DialogResult.Retry;
			}
			else if (buttonId == ButtonType.Ignore)
			{
				btn.Text = ClientStation.Strings.UserMessageBoxIgnore;
				btn.DialogResult = DialogResult.Ignore;
			}
			else
			{
				throw new System.ComponentModel.InvalidEnumArgumentException();
			}
		}

		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			//BTS18596 - Allow form used as message display to invoke a method to "fix" the issue before the message is closed
			if (_linkDelegate  != null)
			{
			    DialogResult result = _linkDelegate();
			    if (result != DialogResult.Ignore)
			    {
			        // Any result but Ignore closes the box with that result, and Ignore keeps it
			        // open. m_allowCancel is raised so a Cancel result is not blocked, but
			        // m_convertCancel still applies, e.g. Cancel becomes OK on an OK-only box.
			        DialogResult = result;
			        m_allowCancel = true;
			        Close();
			    }	
			}

            // If we do not have a specified Url then do nothing
            if (!String.IsNullOrEmpty(_linkUrl))
            {
                // Opened through the shell's default handler. This runs even when the delegate
                // above has already closed the box.
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = _linkUrl;
                p.Start();
            }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.TextBox textBoxMessage;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserMessageBox));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.textBoxMessage = new System.Windows.Forms.TextBox();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			// 
			// textBoxMessage
			// 
			resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
			this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxMessage.Name = "textBoxMessage";
			this.textBoxMessage.ReadOnly = true;
			this.textBoxMessage.TabStop = false;
			// 
			// linkLabel
			// 
			resources.ApplyResources(this.linkLabel, "linkLabel");
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.TabStop = true;
			this.linkLabel.UseMnemonic = false;
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// UserMessageBox
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.textBoxMessage);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserMessageBox";
			this.ShowInTaskbar = false;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.UserMessageBox_Closing);
			this.Load += new System.EventHandler(this.UserMessageBox_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	} // class UserMessageBox
} // namespace Dalneza.FrontEnd.ClientStation
