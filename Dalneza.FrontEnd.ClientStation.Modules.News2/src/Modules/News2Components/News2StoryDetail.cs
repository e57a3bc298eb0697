/*
 * Hosts a StoryBrowser that fills the control: selecting a story shows a loading page, and the
 * story's HTML replaces it once the news manager delivers that story. ChangeStory records the
 * requested id and navigates to the loading URL. NewsManager_NewsStoryReady renders only a story
 * whose Id equals that recorded id, so replies for earlier selections are dropped. Initialize must
 * run before ChangeStory or a delivered story, since both read the resources loader it stores.
 * User refreshes are cancelled, and related-news clicks from the browser are raised again as this
 * control's own ShowRelatedNewsClicked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;
using News.Common;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	/// <summary>
	/// Shows the detail of the selected news story.
	/// </summary>
	public class News2StoryDetail : UserControl
	{
		/// <summary>
		/// Id of the story last asked for through ChangeStory; Clear sets it to empty, and
		/// delivered stories are matched against it.
		/// </summary>
		private string _id;
		private StoryBrowser storyBrowser;

		/// <summary>
		/// False from ChangeStory or Clear until the text of the matching story has been rendered.
		/// </summary>
		private bool _received;
		public event EventHandler<News2QueryEventArgs> ShowRelatedNewsClicked;

		protected virtual void OnShowRelatedNewsClicked(News2QueryEventArgs args)
		{
			ShowRelatedNewsClicked.SafeInvoke(this, args);
		}

		private int _activeSize = 155;

		[Browsable(false)]
		public int ActivePageSize
		{
			get
			{
				return _activeSize;
			}
		}

		/// <summary>
		/// Helps find if the story shown is the one last selected
		/// </summary>
		[Browsable(false)]
		public string CurrentNewsId
		{
			get
			{
				return _id;
			}
		}

        /// <summary>
        /// Whether the text of the current story has been received.
        /// </summary>
        [Browsable(false)]
        public bool CurrentNewsReceived
        {
            get
            {
				return _received;
            }
        }

		INewsResourcesLoader _newsResources;

		private System.ComponentModel.IContainer components;

		public News2StoryDetail()
		{
			InitializeComponent();
			storyBrowser = new StoryBrowser(this);
			storyBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			// Every user refresh is cancelled in storyBrowser_Refresh, so only ChangeStory, Clear
			// and a delivered story change the page.
			storyBrowser.UserRefresh += new EventHandler<WebBrowserWithContextMenu.RefreshEventArgs>(storyBrowser_Refresh);
			storyBrowser.ShowRelatedNewsClicked += new System.EventHandler<Events.News2QueryEventArgs>(storyBrowser_ShowRelatedNewsClicked);
			Controls.Add(storyBrowser);
		}

		private void storyBrowser_ShowRelatedNewsClicked(object sender, Events.News2QueryEventArgs e)
		{
			OnShowRelatedNewsClicked(e);
		}

		public void Initialize(INewsResourcesLoader newsResources, ModuleItem moduleItem)
		{
			storyBrowser.Initialize();
			storyBrowser.ModuleItem = moduleItem;

			// The stored loader supplies the loading URL in ChangeStory and the styled story HTML
			// in NewsManager_NewsStoryReady.
			_newsResources = newsResources;
		}

		/// <summary>
		/// Change story to the specified.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="owner"></param>
		public void ChangeStory(string id, Control owner)
		{
			_id = id;
			storyBrowser.Owner = owner;

			// The loading page stays up until NewsManager_NewsStoryReady receives a story with
			// this id.
			storyBrowser.Navigate(_newsResources.LoadingURL);
			_received = false;
		}

		public void Clear()
		{
			_id = string.Empty;
			_received = false;
			storyBrowser.Navigate(WebBrowserWithContextMenu.AboutBlank);
		}


		private void storyBrowser_Refresh(object sender, WebBrowserWithContextMenu.RefreshEventArgs e)
		{
			e.Cancel = true;
		}

		public void NewsManager_NewsStoryReady(News.Common.Story storyToShow)
		{
			if (storyToShow == null)
			{
				ClientStation.Log.ErrorFormat("Failed to show story window - NewsManager_NewsStoryReady passed null");
				return;
			}

			// A story for any other id, such as an earlier selection arriving late, is ignored.
			// GetStory adds the stylesheet link before the HTML is shown.
			if (storyToShow.Id == _id)
			{
				storyBrowser.DocumentText = _newsResources.GetStory(storyToShow.StoryText);
				_received = true;
			}
		}

		public void NewsManager_NewsErrorOccurred(NewsErrorType errorType, string message)
		{
			// Any error, whatever its type or message, empties the view and forgets the current
			// id.
			Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(News2StoryDetail));
			this.SuspendLayout();
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "NewsHeadlineDetail";
			this.ResumeLayout(false);
		}
	}
}
