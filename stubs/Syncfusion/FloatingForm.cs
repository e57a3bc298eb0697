// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the window a floating
// docked control (or tab group) lies in.

using System;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Tool window holding a floating unit; closing it hides its controls.</summary>
	public class FloatingForm : Form
	{
		private readonly DockingManager _manager;

		internal FloatingForm(DockingManager manager)
		{
			_manager = manager;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
		}

		/// <summary>Enables the window and shows it when it was floated without being shown.</summary>
		public void Enable()
		{
			Enabled = true;
			if (!Visible)
			{
				_manager.ShowForm(this);
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			_manager.FloatingFormActivated(this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				_manager.CloseFloatingForm(this);
			}
		}
	}
}
