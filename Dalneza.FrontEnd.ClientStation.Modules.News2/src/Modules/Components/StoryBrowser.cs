using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
	/// <summary>
	/// The browser a news story is shown in. Its context menu offers copy and select all, and its
	/// owner adds its own items through RequestContextMenuItems. A click on a related-news link of
	/// the story (related:company|sector|subject|region/CODE, as the story style sheet writes them)
	/// is not navigated: it raises ShowRelatedNewsClicked with the query the link stands for.
	/// </summary>
	public class StoryBrowser : WebBrowserWithContextMenu
	{
		private const string RelatedLinkScheme = "related:";

		/// <summary>The control the context menu and launched modules are placed by.</summary>
		public Control Owner { get; set; }

		public ModuleItem ModuleItem { get; set; }

		public event EventHandler<ContextMenuEventArgs> RequestContextMenuItems;

		public event EventHandler<News2QueryEventArgs> ShowRelatedNewsClicked;

		public StoryBrowser(Control owner)
		{
			Owner = owner;
		}

		public StoryBrowser(Control owner, ModuleItem item, string loadingUrl, IStatisticsContext stats)
			: base(loadingUrl)
		{
			Owner = owner;
			ModuleItem = item;
		}

		public void Initialize()
		{
			IsWebBrowserContextMenuEnabled = false;
			WebBrowserShortcutsEnabled = true;
			ContextMenuStrip = new ContextMenuStrip();
			RequestContextMenu += StoryBrowser_RequestContextMenu;
			Navigating += StoryBrowser_Navigating;
		}

		private void StoryBrowser_RequestContextMenu(object sender, ContextMenuEventArgs e)
		{
			ContextMenuStrip.Items.Clear();
			ContextMenuStrip.Items.Add(ContextMenuHelper.MakeModuleMenuCopyItem((s, a) => CopySelectionToClipboard()));
			ContextMenuStrip.Items.Add(ContextMenuHelper.MakeModuleMenuSelectAllItem((s, a) => SelectAll()));
			RequestContextMenuItems.SafeInvoke(this, e);
			ContextMenuStrip.Show(this, PointToClient(e.Location));
		}

		private void StoryBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			string url = e.Url.OriginalString;
			if (!url.StartsWith(RelatedLinkScheme, StringComparison.OrdinalIgnoreCase))
				return;

			e.Cancel = true;
			News2Query query = QueryForRelatedLink(url.Substring(RelatedLinkScheme.Length));
			if (query != null)
				ShowRelatedNewsClicked.SafeInvoke(this, new News2QueryEventArgs(query));
		}

		/// <summary>
		/// The query of a link "kind/CODE": the company's instruments, or the sector, subject or
		/// region code. Null for a kind it does not know.
		/// </summary>
		internal static News2Query QueryForRelatedLink(string link)
		{
			string[] parts = Uri.UnescapeDataString(link).Split(new[] { '/' }, 2);
			if (parts.Length != 2)
				return null;

			var query = new News2Query();
			switch (parts[0])
			{
				case "company":
					query.Instruments = new List<InstrumentPersistData>();
					foreach (InstrumentData instrument in News2Utils.AssetStringToInstrumentData(parts[1]))
						query.Instruments.Add(instrument.GetPersistData());
					break;
				case "sector":
					query.Sectors = parts[1];
					break;
				case "subject":
					query.Subjects = parts[1];
					break;
				case "region":
					query.Countries = parts[1];
					break;
				default:
					return null;
			}
			return query;
		}
	}
}
