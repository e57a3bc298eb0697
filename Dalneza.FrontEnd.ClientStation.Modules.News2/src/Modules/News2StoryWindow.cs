/*
 * Shows one news story in a form that does not take focus when shown, with a StoryBrowser filling
 * it and an info bar for errors. The constructor picks the window icon from the provider's
 * headline image and wires the browser's events. Its owner then feeds it through
 * NewsManager_NewsStoryReady, which sets the browser's HTML, or NewsManager_NewsErrorOccurred,
 * which shows an error in the info bar. Escape closes the window, and user refreshes are
 * cancelled. F3, the added close-all menu item and related-news clicks are passed on as this
 * window's own events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;
using Dalneza.FrontEnd.ClientStation.Statistics;
using News.Common;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public class News2StoryWindow : Form
	{
		private readonly StoryBrowser _storyBrowser;
		private readonly INewsResourcesLoader _newsResources;

		public event KeyEventHandler F3Pressed;

		protected virtual void OnF3Pressed(KeyEventArgs e)
		{
			if (F3Pressed != null)
				F3Pressed(this, e);
		}

		public event EventHandler CloseAllStoryWindowsClicked;

		protected virtual void OnCloseAllStoryWindowsClicked()
		{
			CloseAllStoryWindowsClicked.SafeInvoke(this, EventArgs.Empty);
		}

		public event EventHandler<News2QueryEventArgs> ShowRelatedNewsClicked;

		protected virtual void OnShowRelatedNewsClicked(News2QueryEventArgs args)
		{
			ShowRelatedNewsClicked.SafeInvoke(this, args);
		}

		/// <summary>
		/// Returning true lets the window appear without pulling focus from the form the user is
		/// working in.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		internal string Provider { get; private set; }

		public News2StoryWindow()
		{
			InitializeComponent();
		}

		public News2StoryWindow(string headerText, string provider, Control owner, INewsResourcesLoader newsResources, ModuleItem item, IStatisticsContext stats)
			: this()
		{
			Provider = provider;
			_newsResources = newsResources;
			// The image list is keyed by provider name, and a missing key gives null. In that case
			// the default small news image is used, and with neither image the form keeps its
			// default icon.
			Image headerIcon = newsResources.HeadlineIconImageList.Images[provider];
			if (headerIcon == null)
				headerIcon = newsResources.DefaultSmallNewsImage;
			if (headerIcon != null)
			{
				using (Bitmap bitmap = new Bitmap(headerIcon))
				{
					// GetHicon creates an unmanaged icon handle that Icon.FromHandle does not own.
					// The icon is therefore cloned into a managed copy before the handle is
					// destroyed below.
					IntPtr Hicon = bitmap.GetHicon();
					using (Icon tempIcon = Icon.FromHandle(Hicon))
						Icon = (Icon)tempIcon.Clone();
					try
					{
						DestroyIcon(Hicon);
					}
					catch (EntryPointNotFoundException)
					{
						// Where user32 has no DestroyIcon (Mono), the handle is left to the runtime.
					}
				}
			}

			_storyBrowser = new StoryBrowser(owner, item, _newsResources.LoadingURL, stats);
			_storyBrowser.Initialize();
			_storyBrowser.Dock = DockStyle.Fill;
			_storyBrowser.PreviewKeyDown += storyBrowser_PreviewKeyDown;
			_storyBrowser.UserRefresh += storyBrowser_Refresh;
			_storyBrowser.RequestContextMenuItems += storyBrowser_RequestContextMenuItems;
			_storyBrowser.ShowRelatedNewsClicked += storyBrowser_ShowRelatedNewsClicked;
			Controls.Add(_storyBrowser);
			Text = headerText;
		}

		private void storyBrowser_ShowRelatedNewsClicked(object sender, News2QueryEventArgs e)
		{
			OnShowRelatedNewsClicked(e);
		}

		private void storyBrowser_Refresh(object sender, WebBrowserWithContextMenu.RefreshEventArgs e)
		{
			// Every user refresh is cancelled, so the page shown stays the one set through
			// DocumentText.
			e.Cancel = true;
		}

		private void storyBrowser_RequestContextMenuItems(object sender, WebBrowserWithContextMenu.ContextMenuEventArgs e)
		{
			// A separator and the close-all item are appended to the browser's menu each time it
			// asks for extra items.
			_storyBrowser.ContextMenuStrip.Items.Add(new ToolStripSeparator());

			ToolStripMenuItem mnuCloseAllWindows = new ToolStripMenuItem_WithClickCleanup(
				Strings.ContextMenuCloseAllStoryWindows, null,
				MnuCloseAllStoryWindows_Click);
			_storyBrowser.ContextMenuStrip.Items.Add(mnuCloseAllWindows);
		}

		private void MnuCloseAllStoryWindows_Click(object sender, EventArgs e)
		{
			OnCloseAllStoryWindowsClicked();
		}

		public void NewsManager_NewsStoryReady(Story storyToShow)
		{
			if (storyToShow == null)
			{
				ClientStation.Log.ErrorFormat("Failed to show story window - NewsManager_NewsStoryReady passed null");
				return;
			}
			// The raw story text goes through the resource loader's GetStory before it becomes the
			// browser's document.
			_storyBrowser.DocumentText = _newsResources.GetStory(storyToShow.StoryText);
		}

		public void NewsManager_NewsErrorOccurred(NewsErrorType errorType, string message, bool errorStopsSubscription)
		{
			ClientStation.Log.WarnFormat("Error retrieving news story: {0}", message);
			// The detailed message reaches only the log; the user sees the generic fetch-error
			// text.
			ShowMessage(Strings.ErrorFetchingStory);
		}

		private void ShowMessage(string message)
		{
			// The icon list is assigned once, on first use, and never in the designer.
			if (infoBar.ImageList == null && !DesignMode)
				infoBar.ImageList = ClientStation.Resources.Icons;
			infoBar.ImageIndex = ClientStation.Resources.GetIconIndex(StatusIcon.ErrorMember);
			infoBar.Text = message;
			infoBar.Show();
			// WinForms docks the frontmost control last, so the fill-docked browser is laid out
			// after the info bar that was just shown.
			_storyBrowser.BringToFront();
		}

		private void storyBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					Close();
					break;
				case Keys.F3:
					OnF3Pressed(new KeyEventArgs(e.KeyCode));
					break;
			}
		}

		public bool TryActivate()
		{
			// Returns false instead of throwing when the window is gone or Activate fails, so
			// callers can tell whether the window can still be used.
			if (Disposing || IsDisposed)
				return false;
			// Window may be closing				
			try
			{
				Activate();
			}
			catch
			{
				return false;
			}

			return true;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool DestroyIcon(IntPtr hIcon);

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private IContainer components = null;
		private InfoBar infoBar;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(News2StoryWindow));
			this.infoBar = new Dalneza.FrontEnd.ClientStation.Controls.InfoBar();
			this.SuspendLayout();

			resources.ApplyResources(this.infoBar, "infoBar");
			this.infoBar.Name = "infoBar";

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.infoBar);
			this.Name = "News2StoryWindow";
			this.ShowInTaskbar = false;

			this.ResumeLayout(false);
		}

		#endregion
	}
}
