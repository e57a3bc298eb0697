/*
 * Sends live requests through NewsManager to a news server on this machine and checks streaming
 * filters, historic paging, story fetching and the no-result error. The static Manager is created
 * and connected once and shared by all tests under the same user id. Deliveries starts one
 * subscription and turns its headline and error callbacks into items of a blocking queue, so a
 * test waits up to 15 seconds for each delivery through Next or Headlines. Tests stop their
 * subscriptions once they have what they need.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using News.Common;
using News.Feed.AcquireMedia;
using News.Feed.Common;
using News.Manager;
using Xunit;

namespace Dalneza.Tests
{
	/// <summary>
	/// The news library's (News) NewsManager over its AcquireMedia feed, logged in to the NewsEdge stand-in on this machine.
	/// </summary>
	public class NewsFeedTests
	{
		private const int UserId = 501;
		private static readonly NewsManager Manager = Connect();

		private static NewsManager Connect()
		{
			var manager = new NewsManager(NullLog.Instance, 0, 100);
			// The factory receives the manager's callback and log and hands back a feed on which
			// Connect has already been called.
			manager.Initialize((callback, log) =>
			{
				var feed = new AcquireMediaNewsFeed(log, callback, new AcquireMediaResources());
				feed.Connect(new AMConnectionSettings("127.0.0.1", "8443", 10, -300, true,
					new List<AMCredential> { new AMCredential { UserName = "demo", Password = "demo" } }));
				return feed;
			});
			return manager;
		}

		/// <summary>What one subscription delivers: pages of headlines, or an error.</summary>
		private class Deliveries
		{
			/// <summary>
			/// Each item holds headlines, page data and error text; a delivery sets either the
			/// headlines and page or only the error.
			/// </summary>
			private readonly BlockingCollection<Tuple<IList<Headline>, PageData, string>> _items = new BlockingCollection<Tuple<IList<Headline>, PageData, string>>();
			public string Id;

			public Deliveries(NewsSubscriptionQuery query, int pageSize)
			{
				// A headline delivery stores the list and page with no error. An error delivery
				// stores only "type: message", which is why the no-result test matches it by
				// prefix.
				Id = Manager.StartSubscription(UserId, query, pageSize, (headlines, clear, page) => _items.Add(Tuple.Create(headlines, page, (string)null)),
					(type, message, stops) => _items.Add(Tuple.Create((IList<Headline>)null, (PageData)null, type + ": " + message)), null, new PassThroughInstrumentTranslator());
			}

			public Tuple<IList<Headline>, PageData, string> Next()
			{
				Tuple<IList<Headline>, PageData, string> item;
				// Waits at most 15000 ms and fails the test with "nothing delivered" if no item
				// arrives.
				Assert.True(_items.TryTake(out item, 15000), "nothing delivered");
				return item;
			}

			public IList<Headline> Headlines()
			{
				Tuple<IList<Headline>, PageData, string> item = Next();
				// An error delivery has null headlines, so the error check has to come before
				// NotEmpty.
				Assert.Null(item.Item3);
				Assert.NotEmpty(item.Item1);
				return item.Item1;
			}
		}

		[Theory]
		[InlineData(@"3\211\AAPL:2", null, "AAPL:2")]
		[InlineData(null, "1003", "CMW")]
		public void StreamingDeliversOnlyHeadlinesMatchingTheFilter(string assets, string sources, string expected)
		{
			var deliveries = new Deliveries(new NewsSubscriptionQuery { Assets = assets, Sources = sources }, 50);
			IList<Headline> headlines = deliveries.Headlines();
			Manager.StopSubscription(deliveries.Id);

			// With an asset filter, each headline's Assets must contain the expected value; with a
			// source filter, its Provider must.
			Assert.All(headlines, h => Assert.Contains(expected, sources == null ? h.Assets : h.Provider));
		}

		[Fact]
		public void HistoricSearchPagesToOlderHeadlinesAndReadsAStory()
		{
			var deliveries = new Deliveries(new NewsSubscriptionQuery { FromDate = DateTime.UtcNow.AddDays(-30), ToDate = DateTime.UtcNow }, 5);
			Tuple<IList<Headline>, PageData, string> first = deliveries.Next();
			Assert.Equal(5, first.Item1.Count);
			// The first page has further pages after it and none before it.
			Assert.True(first.Item2.IsNextPageAvailable && !first.Item2.IsPreviousPageAvailable);

			// Paging passes the first page's boundary item ids, and the next page arrives on the
			// same subscription's queue.
			Manager.GoToPage(deliveries.Id, first.Item2.FirstItemId, first.Item2.LastItemId, PageMoveDirection.NextPage, 5);
			Tuple<IList<Headline>, PageData, string> second = deliveries.Next();
			Assert.Equal(5, second.Item1.Count);
			Assert.True(second.Item2.IsPreviousPageAvailable);
			// Pages run from newer to older: the second page's newest headline is no newer than
			// the first page's oldest.
			Assert.True(second.Item1.Max(h => h.DateTime) <= first.Item1.Min(h => h.DateTime));
			Manager.StopSubscription(deliveries.Id);

			Headline headline = first.Item1[0];
			var stories = new BlockingCollection<Story>();
			// Errors are turned into a Story carrying the error text, so a failed fetch fails the
			// title check instead of waiting out the timeout.
			Manager.FetchStory(UserId, headline.Id, headline.Provider, new NewsStoryParams(NewsStoryParts.All, new Dictionary<string, string>(), "en"),
				stories.Add, (type, message, stops) => stories.Add(new Story { StoryText = type + ": " + message }), null, new PassThroughInstrumentTranslator());
			Story story;
			Assert.True(stories.TryTake(out story, 15000), "no story");
			Assert.Equal(headline.HeadlineText, story.Title);
			Assert.Contains("<h1 class=\"headline\">", story.StoryText);
			Assert.Contains("related:sector/IS/", story.StoryText);
		}

		[Fact]
		public void SearchWithoutMatchesReportsNoResult()
		{
			var deliveries = new Deliveries(new NewsSubscriptionQuery { Filter = "zzyzx", FromDate = DateTime.UtcNow.AddDays(-30), ToDate = DateTime.UtcNow }, 5);

			// The error type's name starts the "type: message" text that Deliveries builds for
			// errors.
			Assert.StartsWith(NewsErrorType.NoResultError.ToString(), deliveries.Next().Item3);
		}
	}
}
