/*
 * Drives the news module through reflection against one NewsManager that is connected once and
 * shared by every test. Each test opens a module through a ModuleSocket whose shell is a
 * RealProxy, puts the shared manager into the module's private field, and then subscribes directly
 * on the manager. The manager's pages go into a BlockingCollection. A test takes each page with a
 * 15-second timeout and passes it to the module's private headline handler, so the grid changes
 * only when Show is called. Tests that read the static ClientStation.Shell swap it for a proxy and
 * restore it in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using News.Common;
using News.Feed.Common;
using News.Manager;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Xunit;

namespace Dalneza.Tests
{
	/// <summary>
	/// The news module (News2) over a news manager fed by its own AsyncNewsFeed, logged in to the
	/// NewsEdge stand-in as the app settings say (127.0.0.1:8443:NONE, demo/demo).
	/// </summary>
	[Collection("WinForms")]
	public class NewsTests
	{
		/// <summary>
		/// These are the rights passed to ValidateSources. The last theory shows that a selection
		/// is cut down to members of this list, and that an empty list gives null.
		/// </summary>
		private static readonly ReadOnlyCollection<int> Rights = new ReadOnlyCollection<int>(new[] { 1001, 1002, 1003, 1004 });

		/// <summary>
		/// Created by Connect when the class is first used and shared by all tests. Each test that
		/// subscribes ends its subscription with UnsubscribeNews.
		/// </summary>
		private static readonly NewsManager Manager = Connect();

		private static NewsManager Connect()
		{
			// The factory lambda below captures this connection info, so every feed the manager
			// creates gets the same values.
			var info = new AMConnectionInfo
			{
				ServerAddress = "127.0.0.1", Port = "8443", AuthenticationType = SessionTokenAuthType.NoAuth, UserId = "501", SessionCookie = "cookie",
				Credentials = new List<AMCredential> { new AMCredential { UserName = "demo", Password = "demo" } },
			};
			// Logs to NullLog, so the manager writes no log output during the tests.
			var manager = new NewsManager(News.Common.NullLog.Instance, 0, 500);
			// Initialize takes a factory, not a feed. The manager supplies its own callback and
			// log, and the lambda wraps them with the shared connection info in a new
			// AsyncNewsFeed.
			manager.Initialize((callback, log) => new AsyncNewsFeed(log, callback, info, null));
			return manager;
		}

		/// <summary>Answers the shell's calls with defaults and the services given.</summary>
		private class ShellProxy : RealProxy
		{
			/// <summary>
			/// Objects returned for GetService calls and for any member whose return type they fit.
			/// They are handed on to nested proxies, so every proxy in a call chain answers with
			/// the same objects.
			/// </summary>
			private readonly object[] _services;
			public ShellProxy(Type type, params object[] services) : base(type) { _services = services; }

			/// <summary>
			/// Resolves a call in this order. GetService returns the first service of the requested
			/// type, taken from the generic argument or from the Type passed first. Otherwise a
			/// service assignable to the return type is returned. An interface return type gets a
			/// fresh ShellProxy, and a non-void value type gets its default. Everything else
			/// returns null. For example, shell.A.B, where both members return interfaces not among
			/// the services, gives a nested proxy at each step.
			/// </summary>
			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				var method = (MethodInfo)call.MethodBase;
				object result = null;
				if (method.Name == "GetService")
					result = _services.FirstOrDefault((method.IsGenericMethod ? method.GetGenericArguments()[0] : (Type)call.Args[0]).IsInstanceOfType);
				else if (_services.Any(method.ReturnType.IsInstanceOfType))
					result = _services.First(method.ReturnType.IsInstanceOfType);
				else if (method.ReturnType.IsInterface)
					result = new ShellProxy(method.ReturnType, _services).GetTransparentProxy();
				else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
					result = Activator.CreateInstance(method.ReturnType);
				// Returns no out arguments. It echoes the original call and its call context so
				// the transparent proxy can unpack the result.
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		/// <summary>The news module as the socket creates it, using the manager.</summary>
		private static News2 OpenNews()
		{
			// The plug-in type name and assembly path come from News2 itself, so the socket loads
			// this class. The sizes, modes and attributes are defaults.
			var item = new ModuleItem(ClientModuleType.Module, 1230, 0, "News.Streaming.Display", "News", typeof(News2).FullName, typeof(News2).Assembly.Location, "",
				ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
			// Creating the socket creates the plug-in. The shell proxy has no services, so every
			// shell member returns a default value or a nested proxy.
			var news = (News2)new ModuleSocket(item, null, (IShellMethods)new ShellProxy(typeof(IShellMethods)).GetTransparentProxy()).PlugIn;
			// Replaces the module's manager with the shared, connected one before any headlines
			// flow.
			Set(news, "_newsManager", Manager);
			// The grid is initialized before any page is shown, with a ReadNewsService as its
			// second argument.
			Grid(news).Initialize(null, new ReadNewsService());
			return news;
		}

		/// <summary>
		/// Writes a private instance field by name. An unknown name makes GetField return null, and
		/// the SetValue call then throws.
		/// </summary>
		private static void Set(object o, string field, object value)
		{
			o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
		}

		/// <summary>
		/// Invokes a private instance method by name. Anything the method throws comes back wrapped
		/// in a TargetInvocationException.
		/// </summary>
		private static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		/// <summary>
		/// Reads the module's private grid field. The cast fails if the field holds another type.
		/// </summary>
		private static News2HeadlineGridView Grid(News2 news)
		{
			return (News2HeadlineGridView)typeof(News2).GetField("newsHeadlineGridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(news);
		}

		private static int Rows(News2 news)
		{
			// Counts only display-list entries that wrap a headline model item, so other kinds of
			// row are left out.
			return Grid(news).GridView.ViewModel.DisplayList.OfType<IGridRowItem>().Count(i => i.WrappedObject is News2HeadlineModelItem);
		}

		/// <summary>Subscribes as the module does, and hands each page the manager delivers to the module.</summary>
		private static BlockingCollection<Tuple<IList<Headline>, PageData>> Subscribe(News2 news, NewsSubscriptionQuery query, int pageSize)
		{
			// Unbounded queue between the manager's callbacks and the waiting test thread.
			var pages = new BlockingCollection<Tuple<IList<Headline>, PageData>>();
			// Subscribes as user 501. Every page callback queues its headlines together with the
			// page data. The error callback queues a pair of nulls, so a waiting test wakes at
			// once instead of timing out, and Show then fails on the null headlines.
			string id = Manager.StartSubscription(501, query, pageSize, (headlines, clear, page) => pages.Add(Tuple.Create(headlines, page)),
				(type, message, stops) => pages.Add(Tuple.Create((IList<Headline>)null, (PageData)null)), null, new PassThroughInstrumentTranslator());
			// Stores the id and query in the module's private fields so that UnsubscribeNews and
			// FetchMoreHistory act on this subscription.
			Set(news, "_activeNewsSubscriptionId", id);
			Set(news, "_activeNewsSubscriptionQuery", query);
			return pages;
		}

		private static PageData Show(News2 news, BlockingCollection<Tuple<IList<Headline>, PageData>> pages, bool clear)
		{
			Tuple<IList<Headline>, PageData> page;
			// Waits up to 15 seconds for the next page. A null entry from the error callback fails
			// the NotNull check below.
			Assert.True(pages.TryTake(out page, 15000), "no headlines");
			Assert.NotNull(page.Item1);
			// Hands the page to the module's handler as if the manager had called it. The tests
			// show that clear true starts the rows afresh and clear false adds to them.
			Call(news, "NewsManager_NewsHeadlinesReady", page.Item1, clear, page.Item2);
			return page.Item2;
		}

		[Fact]
		public void HeadlinesStreamIntoTheGridOfTheOpenedModule()
		{
			using (News2 news = OpenNews())
			{
				// With no selection, ValidateSources returns every right, so this subscription
				// covers all readable sources in pages of 50.
				var pages = Subscribe(news, new NewsSubscriptionQuery { Sources = News2.ValidateSources(null, Rights) }, 50);
				Show(news, pages, true);
				int shown = Rows(news);
				Assert.True(shown > 0);

				// The second page is shown with clear false, so the row count must rise above the
				// first page's.
				Show(news, pages, false);
				Assert.True(Rows(news) > shown);
				// Ends the subscription on the shared manager before the module is disposed.
				Call(news, "UnsubscribeNews");
			}
		}

		[Fact]
		public void AHistoricSearchPagesToOlderHeadlinesAsTheGridAsksForMore()
		{
			using (News2 news = OpenNews())
			{
				// A from/to range over the last 30 days. With a page size of 5, the first page
				// fills exactly five rows.
				var pages = Subscribe(news, new NewsSubscriptionQuery { FromDate = DateTime.UtcNow.AddDays(-30), ToDate = DateTime.UtcNow }, 5);
				Show(news, pages, true);
				Assert.Equal(5, Rows(news));

				// Asks for the next older page through the stored subscription id. That page
				// arrives in the same queue.
				Call(news, "FetchMoreHistory");
				Show(news, pages, false);
				Assert.True(Rows(news) > 5);
				Call(news, "UnsubscribeNews");
			}
		}

		[Fact]
		public void StreamingForOneInstrumentOrOneSourceShowsOnlyItsHeadlines()
		{
			// A share with Uic 211 on exchange 2. The asset string is built from these two values.
			var apple = new InstrumentData("AAPL:xnas", InstrumentTypes.Shares, new InstrumentBaseData { Uic = 211, Symbol = "AAPL:xnas", InstrumentTypes = InstrumentTypes.Shares },
				InstrumentTypes.Shares, InstrumentTypes.Shares, true, new ExchangeData(new ExchangeBaseData { ExchangeId = 2 }), null, null, null, null);
			IShell shell = ClientStation.Shell;
			// InstrumentDataToAssetString runs while the static shell is a proxy serving
			// InstrumentTypes.AllInstruments. The finally block restores the original, because
			// other tests share it.
			ClientStation.Shell = (IShell)new ShellProxy(typeof(IShell), InstrumentTypes.AllInstruments).GetTransparentProxy();
			string assets;
			try
			{
				assets = News2Utils.InstrumentDataToAssetString(new[] { apple });
			}
			finally
			{
				ClientStation.Shell = shell;
			}

			using (News2 news = OpenNews())
			{
				Tuple<IList<Headline>, PageData> byInstrument, bySource;
				// Only the first page of each subscription is taken, straight from the queue and
				// without going through the module.
				Assert.True(Subscribe(news, new NewsSubscriptionQuery { Assets = assets }, 50).TryTake(out byInstrument, 15000));
				Call(news, "UnsubscribeNews");
				Assert.True(Subscribe(news, new NewsSubscriptionQuery { Sources = News2.ValidateSources("1003", Rights) }, 50).TryTake(out bySource, 15000));
				Call(news, "UnsubscribeNews");

				// Every headline must name the share as symbol-before-colon and exchange id. Here
				// AAPL:xnas on exchange 2 gives AAPL:2.
				Assert.All(byInstrument.Item1, h => Assert.Contains("AAPL:2", h.Assets));
				Assert.All(bySource.Item1, h => Assert.Equal("CMW", h.Provider));
			}
		}

		[Fact]
		public void AnInstrumentWhoseTermIsPartOfAnEarlierOnesStillJoinsTheAssets()
		{
			var exchange = new ExchangeData(new ExchangeBaseData { ExchangeId = 2 });
			// Builds shares on the same exchange that differ only in Uic and symbol.
			Func<int, string, InstrumentData> share = (uic, symbol) => new InstrumentData(symbol, InstrumentTypes.Shares,
				new InstrumentBaseData { Uic = uic, Symbol = symbol, InstrumentTypes = InstrumentTypes.Shares }, InstrumentTypes.Shares, InstrumentTypes.Shares, true, exchange, null, null, null, null);
			IShell shell = ClientStation.Shell;
			ClientStation.Shell = (IShell)new ShellProxy(typeof(IShell), InstrumentTypes.AllInstruments).GetTransparentProxy();
			try
			{
				// The second symbol's text, APL, is contained in the first's, AAPL. The string
				// must still end with the second instrument: Uic 212, symbol APL and exchange id 2
				// give \212\APL:2.
				string assets = News2Utils.InstrumentDataToAssetString(new[] { share(211, "AAPL:xnas"), share(212, "APL:xnas") });
				Assert.EndsWith(@"\212\APL:2", assets);
			}
			finally
			{
				ClientStation.Shell = shell;
			}
		}

		[Fact]
		public void AStoryOpensInItsOwnWindowWithItsBodyAndRelatedNewsLinks()
		{
			var resources = new NewsResourcesLoader();
			// Resources load from the test's base directory, with a folder under the temp path as
			// the second argument.
			resources.Load(AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "news-tests"));
			using (News2 news = OpenNews())
			{
				// The story window is built from these resources.
				Set(news, "_newsResources", resources);
				var pages = Subscribe(news, new NewsSubscriptionQuery { FromDate = DateTime.UtcNow.AddDays(-30), ToDate = DateTime.UtcNow }, 5);
				Tuple<IList<Headline>, PageData> page;
				Assert.True(pages.TryTake(out page, 15000));
				// Uses the first headline of the first page. Its id is the key of the module's map
				// of opened stories.
				Headline headline = page.Item1[0];

				// ShowNewsStory receives a model item built from the headline's id, text and
				// provider.
				Call(news, "ShowNewsStory", new News2HeadlineModelItem { Id = headline.Id, HeadlineText = headline.HeadlineText, Provider = headline.Provider });
				var windows = (Dictionary<string, News2StoryWindow>)typeof(News2).GetField("_openedStories", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(news);
				// The window stored under the headline id takes the headline text as its title.
				Assert.Equal(headline.HeadlineText, windows[headline.Id].Text);

				var stories = new BlockingCollection<Story>();
				// Fetches the story straight from the manager with no ad and no header but with
				// the footer. The text must therefore contain a body element and no headline
				// element.
				Manager.FetchStory(501, headline.Id, headline.Provider, new NewsStoryParams(NewsStoryParts.NoAd | NewsStoryParts.NoHeader | NewsStoryParts.StoryFooter, new Dictionary<string, string>(), "en"),
					stories.Add, (type, message, stops) => { }, null, new PassThroughInstrumentTranslator());
				Story story;
				Assert.True(stories.TryTake(out story, 15000));
				Assert.DoesNotContain("class=\"headline\"", story.StoryText);
				Assert.Contains("class=\"body\"", story.StoryText);
				// QueryForRelatedLink turns a related-news link path into a query: sector/IS sets
				// Sectors to IS.
				Assert.Equal("IS", StoryBrowser.QueryForRelatedLink("sector/IS").Sectors);
				Call(news, "UnsubscribeNews");
			}
		}

		[Fact]
		public void ASavedSearchIsKeptInTheSettingsUnderItsName()
		{
			IShell shell = ClientStation.Shell;
			// Any shell member typed to NewsManager returns the shared manager while the dialog
			// runs. The original shell is restored in finally.
			ClientStation.Shell = (IShell)new ShellProxy(typeof(IShell), Manager).GetTransparentProxy();
			var query = new News2Query { SearchTerms = "rates", Sources = "1001" };
			ModuleSettings settings;
			try
			{
				var dialog = new AdvancedSearchDialog(new ModuleSettings(), Rights, null);
				dialog.Query = query;
				var control = dialog.Controls.OfType<AdvancedSearchControl>().Single();
				// Names the query by typing into the control's single combo box before the query
				// is saved.
				control.Controls.OfType<AdvancedSearchComboBox>().Single().Text = "Rates";
				control.SaveCurrentQuery();
				// Settings are taken from the dialog after the save, so they should include the
				// named query.
				settings = dialog.GetSettingsForSave();
			}
			finally
			{
				ClientStation.Shell = shell;
			}

			// Round-trips the settings through a persistable object into a fresh combo box. The
			// query is found by name only if it was written into the settings.
			var saved = new ModuleSettingsPersistable();
			saved.SetModuleSettings(settings);
			var combo = new AdvancedSearchComboBox();
			combo.UpdateState(saved);
			// The query found under "Rates" must equal the one that was saved.
			Assert.Equal(query, combo.GetQuery("Rates"));
		}

		[Theory]
		[InlineData("1003 1009", "1003")]
		[InlineData(null, "1001 1002 1003 1004")]
		public void SelectedSourcesAreCutToTheOnesTheUserMayRead(string selected, string expected)
		{
			// The selection is cut to the rights: with "1003 1009", 1003 stays and 1009 is
			// dropped. A null selection gives all four rights joined by spaces.
			Assert.Equal(expected, News2.ValidateSources(selected, Rights));
			// With no rights, the result is null whatever the selection.
			Assert.Null(News2.ValidateSources(selected, new ReadOnlyCollection<int>(new int[0])));
		}
	}
}
