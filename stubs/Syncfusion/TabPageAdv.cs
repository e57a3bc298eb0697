// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: a page of a
// TabControlAdv, whose header can be hidden and which asks before it is closed.

using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public delegate void TabPageAdvClosingEventHandler(object sender, TabPageAdvClosingEventArgs args);

	/// <summary>Raised by a page before its close button removes it; Cancel keeps it.</summary>
	public class TabPageAdvClosingEventArgs : CancelEventArgs
	{
		public TabPageAdvClosingEventArgs(TabPageAdv tabPageAdv)
		{
			TabPageAdv = tabPageAdv;
		}

		public TabPageAdv TabPageAdv { get; private set; }
	}

	/// <summary>A page of a TabControlAdv. A page whose TabVisible is false stays in TabPages without a header.</summary>
	public class TabPageAdv : Panel
	{
		private int _imageIndex = -1;
		private bool _tabVisible = true;

		public event TabPageAdvClosingEventHandler Closing;

		/// <summary>Index of the header image in the TabControlAdv's ImageList.</summary>
		public int ImageIndex
		{
			get { return _imageIndex; }
			set { _imageIndex = value; RedrawHeader(); }
		}

		public bool TabVisible
		{
			get { return _tabVisible; }
			set { _tabVisible = value; RedrawHeader(); }
		}

		internal void OnClosing(TabPageAdvClosingEventArgs args)
		{
			if (Closing != null)
			{
				Closing(this, args);
			}
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			RedrawHeader();
		}

		private void RedrawHeader()
		{
			if (Parent != null)
			{
				Parent.Invalidate();
			}
		}
	}
}
