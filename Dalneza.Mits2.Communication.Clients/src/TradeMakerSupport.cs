/*
 * Keeps a client-side, read-only list of trade ideas received from the server and delivers updates
 * to subscribers. List requests go out through SendRefreshTradeIdeaList, which is throttled by the
 * age of the last request. Replies arrive in TreatMessage, which builds a new list and raises
 * TradeIdeaListUpdated. The class's own handler for that event then recomputes every subscriber
 * cache element (the whole list, or one instrument's active ideas) and notifies the elements whose
 * content changed. A one-second timer re-requests the list once the last request is older than
 * three minutes. Single ideas are requested by id with a callback that is held until a reply with
 * that id arrives, and disconnect or invalidation resets the state so the next request goes out at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Data;
using Dalneza.Mits2.Communication.Clients.Internal;

using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
	internal class TradeMakerSupport: ConnectionSubObject, ITradeMakerSupport
	{
		/// <summary>
		/// Milliseconds. A list request younger than this is not sent again; see
		/// SendRefreshTradeIdeaList.
		/// </summary>
		private const int ListReplyTimeout = 2000;
		
		/// <summary>
		/// Milliseconds, that is three minutes. Each timer tick re-requests the list only once the
		/// last request is older than this.
		/// </summary>
		private const int CacheUpdateInterval = 180000;
		
		/// <summary>
		/// Timer period in milliseconds. A tick only checks the request age and does nothing more.
		/// </summary>
		private const int TimerInterval = 1000;
		
		/// <summary>
		/// Subscriber caches keyed by CacheElement.GetHashCode, which is the instrument's hash
		/// code, or 0 when no instrument is set. All whole-list handlers therefore share key 0, and
		/// handlers for the same instrument share one element.
		/// </summary>
		private Dictionary<int, CacheElement> _elements = new Dictionary<int, CacheElement>();
		
		/// <summary>
		/// Environment.TickCount of the last list request that was sent successfully. 0 means none
		/// since start, disconnect or invalidation, and makes the next request go out immediately.
		/// </summary>
		private int _tradeIdeaListRequestSent = 0;
		
		/// <summary>
		/// Set once a list reply has been processed; IsInitialized returns it.
		/// </summary>
		private bool _tradeIdeaListReceived = false;
		
		/// <summary>
		/// Null until the first reply or after a reset, when the TradeIdeaList getter supplies an
		/// empty read-only list. Updates replace the whole object instead of editing it.
		/// </summary>
		private TradeIdeaList _tradeIdeaList = null;
		
		/// <summary>
		/// Created lazily by StartTimer and set back to null by StopTimer.
		/// </summary>
		private System.Timers.Timer _timer = null;
		
		private readonly IInstrumentCache _instrumentCache;
		
		/// <summary>
		/// Pending single-idea requests. An entry leaves when a reply with its id arrives, when
		/// UnsubscribeAll matches its callback target, or on disconnect or cleanup.
		/// </summary>
		private readonly List<TradeIdeaRequest> _tradeIdeaRequests = new List<TradeIdeaRequest>();

		public TradeMakerSupport(Internal.IConnectionInternal connection)
			: base(connection)
		{
			// A server event message with subtype "TM" triggers a list refresh; see
			// connection_ServerEventMessageReceived.
			Connection.ServerEventMessageReceived += new EventHandler<ServerEventMessageEventArgs>(connection_ServerEventMessageReceived);

			// The class subscribes to its own event so that subscriber caches are recomputed after
			// every list change. TreatLogInCompleted relies on this handler always being present.
			TradeIdeaListUpdated += new EventHandler(this_TradeIdeaListUpdated);

			_instrumentCache = Connection.GetService<IInstrumentCache>();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CleanUpCache();

				Connection.ServerEventMessageReceived -= new EventHandler<ServerEventMessageEventArgs>(connection_ServerEventMessageReceived);
				
				TradeIdeaListUpdated = null;
			}

			base.Dispose(disposing);
		}

		public TradeIdeaList TradeIdeaList
		{
			get
			{
				// Never returns null and never sends a request; before the first reply, callers
				// get an empty read-only list.
				if (_tradeIdeaList == null) 
				{
					_tradeIdeaList = new TradeIdeaList();
					_tradeIdeaList.MakeReadOnly();
				}
				return _tradeIdeaList;
			}
		}

		public event System.EventHandler TradeIdeaListUpdated;

		public TradeIdea GetTradeIdea(int id)
		{
			CheckState();

			TradeIdea tr = TradeIdeaList.Find(id);

			return tr;
		}

		public TradeIdeaList GetTradeIdeaList(Instrument instrument)
		{
			return GetTradeIdeaList(instrument, false);
		}

		public TradeIdeaList GetTradeIdeaList(Instrument instrument, bool activeOnly)
		{
			CheckState();

			TradeIdeaList cache = TradeIdeaList;
			TradeIdeaList tl = new TradeIdeaList();

			// Filters the cache into a new read-only list, so later cache updates do not alter
			// what the caller holds. With activeOnly set, only ideas in the Active state are kept.
			int listCount = cache.FindAll(delegate(TradeIdea tr)
				{
					return tr.Instrument == instrument && (!activeOnly || tr.State == TradeIdeaState.Active);
				}, tl);

			tl.MakeReadOnly();

			return tl;
		}

		public RefreshStatus RefreshTradeIdeaList(bool forced)
		{
			CheckState();

			// Once a list has been received, an unforced call returns UpToDate without any network
			// traffic.
			if (IsInitialized() && !forced)
			{
				return RefreshStatus.UpToDate;
			}
			else
			{
				return SendRefreshTradeIdeaList();
			}
		}

        public void RefreshTradeIdeaList(EventHandler<TradeIdeasUpdatedEventArgs> handler)
        {
			CheckState();

            // An element without an instrument subscribes to the whole list.
            CacheElement element = new CacheElement();
            element.UpdatedEvent = handler;
			InternalRefreshTradeIdeaList(element);
		}

        public void RefreshTradeIdeaList(Instrument instrument, EventHandler<TradeIdeasUpdatedEventArgs> handler)
        {
			CheckState();

			CacheElement element = new CacheElement();
            element.UpdatedEvent = handler;
			element.Instrument = instrument;
			InternalRefreshTradeIdeaList(element);
		}

		public void UnsubscribeTradeIdeaListUpdated(EventHandler<TradeIdeasUpdatedEventArgs> handler)
		{
			CheckState();

			CacheElement element = new CacheElement();
            element.UpdatedEvent = handler;
			InternalUnsubscribeTradeIdeaListUpdated(element);
		}

		public void UnsubscribeTradeIdeaListUpdated(Instrument instrument, EventHandler<TradeIdeasUpdatedEventArgs> handler)
		{
			CheckState();

			CacheElement element = new CacheElement();
			element.UpdatedEvent = handler;
			element.Instrument = instrument;
			InternalUnsubscribeTradeIdeaListUpdated(element);
		}

		public bool UnsubscribeAll(object sender)
		{
			// After disposal this returns true without doing anything.
			if (IsDisposed)
				return true;

			CheckThread();

			if (sender == null)
			{
				throw new System.ArgumentNullException("sender");
			}

			if (_elements != null)
			{
				foreach (CacheElement e in _elements.Values)
				{
					UnsubscribeSenderFromCacheElement(e, sender);
				}

				RemoveUnusedCacheElements();
			}
			// Pending single-idea requests are dropped when their callback's Target is the sender
			// itself; RequestTradeIdea requires that target to be non-null.
			if (_tradeIdeaRequests != null)
			{
				_tradeIdeaRequests.RemoveAll(delegate(TradeIdeaRequest tir) 
					{
						return tir.Callback.Target == sender;
					});
			}
			return true;
		}

		private RefreshStatus SendRefreshTradeIdeaList()
		{
			CheckState();

			RefreshStatus st = RefreshStatus.RefreshRequested;

			// The age since the last request is taken from TicksSince. Example: a request sent
			// 1500 ms ago is not repeated, since 1500 does not exceed 2000; the call then reports
			// UpToDate only if a list has already arrived, and RefreshRequested otherwise.
			int age = TicksSince(_tradeIdeaListRequestSent);
			if (_tradeIdeaListRequestSent==0 || age > ListReplyTimeout)
			{
                MsgStream ms = new MsgStream(8);
                ms.WriteInt(Connection.UserId);
                ms.WriteInt(-1); // Was: Id
                bool sent = Send(MessageTypes.RecommendationList, ms);
				if (!sent)
				{
					st = RefreshStatus.SendFailed;
				}
				else
				{
					// The time is stamped only on a successful send, so a failed send can be
					// retried at once.
					_tradeIdeaListRequestSent = Environment.TickCount;
					st = RefreshStatus.RefreshRequested;
				}
			}
			else if (_tradeIdeaListReceived)
			{
				st = RefreshStatus.UpToDate;
			}
			return st;
		}

		public bool RequestTradeIdea(int id, EventHandler<TradeIdeaReceivedEventArgs> receivedCallback)
		{
			CheckState();

			if (receivedCallback == null)
			{
				throw new ArgumentNullException("receivedCallback");
			}

			// A non-null Target is required because UnsubscribeAll matches pending requests by
			// their callback target.
			if (receivedCallback.Target == null)
			{
				throw new ArgumentException("Target of a callback must not be null.");
			}

			if (id <= 0)
			{
				throw new ArgumentOutOfRangeException("id");
			}

			int userId = Connection.UserId;
			// With user id 0, nothing is queued or sent and the method returns false.
			if (userId == 0)
			{
				Log.Warn("TradeMakerSupport.RequestTradeIdea: UserId=0");
				return false;
			}

			// The request is queued before sending so the reply can find it. If Send fails, the
			// entry stays until a reply, an unsubscribe or a reset removes it.
			_tradeIdeaRequests.Add(new TradeIdeaRequest() { Id = id, Callback = receivedCallback });

			MsgStream ms = new MsgStream();
			ms.WriteByte((byte)RecommendationSubFunc.GetRecommendation);
			ms.WriteInt(userId);
			ms.WriteInt(id);
			bool sent = Send(MessageTypes.Recommendation, ms);
			return sent;
		}

		public override void TreatLogInCompleted()
		{
			if (!Connection.IsLoggedInStandard)
				return;

            // The handler added in the constructor is always in the list while the object is
            // alive, so a single handler means no outside subscriber exists; in that case no timer
            // is started and no list is requested.
            if (TradeIdeaListUpdated == null)
				return;

			Delegate[] handlers = TradeIdeaListUpdated.GetInvocationList();
			if (handlers == null || handlers.Length <= 1)
			{
				return;
			}

			StartTimer();
			SendRefreshTradeIdeaList();
		}

		public override void TreatDisconnected()
		{
			if (IsDisposed)
				return;

			StopTimer();
			// Resetting the stamp to 0 makes the next SendRefreshTradeIdeaList send immediately.
			// Cache elements and their handlers survive a disconnect.
			_tradeIdeaListRequestSent = 0;
			_tradeIdeaListReceived = false;
			_tradeIdeaList = null;
			if (_tradeIdeaRequests != null)
			{
				_tradeIdeaRequests.Clear();
			}
		}

		public void UpdateTradeIdeaUserState(int id, TradeIdeaUserState userState)
		{
			CheckState();

			if (id <= 0)
			{
				throw new System.ArgumentOutOfRangeException("id");
			}

			TradeIdea tr = GetTradeIdea(id);
			// An idea that is not in the cache (tr is null) still has its state update sent.
			if (tr != null && tr.UserState == userState)
			{
				return;
			}

            MsgStream ms = new MsgStream();
            ms.WriteByte((byte)RecommendationSubFunc.UserState);
			ms.WriteInt(Connection.UserId);
			ms.WriteInt(id);
			ms.WriteInt((int)userState);
			bool sent = Send(MessageTypes.Recommendation, ms);
			if (sent)
			{
				// The local list changes only after a successful send. A later UserState reply
				// with the same state finds nothing to change and raises no event.
				InternalUpdateUserState(id, userState);
			}
		}

		private void this_TradeIdeaListUpdated(object sender, System.EventArgs e)
		{
			// Pruning first keeps unsubscribed elements from being recomputed.
			RemoveUnusedCacheElements();

			foreach (CacheElement element in _elements.Values)
			{
				UpdateCacheElementList(element);
			}

			// StartTimer does nothing when the timer already exists, so each list update only
			// ensures that periodic refresh is running.
			StartTimer();
		}

		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			if (type == MessageTypes.Recommendation || type == MessageTypes.RecommendationList)
				return true;

			return false;
		}

		public override bool TreatMessage(MitsMessage message)
		{
			if (!IsMessageTypeSupported(message.Type))
				return false;

			// Reading starts from the beginning of the body.
			message.Body.Position = 0;
			int u;
			bool st = true;
			switch (message.Type)
			{
				case MessageTypes.Recommendation:
					{
						// 9 bytes: the sub-function byte, the user id int and the trade id int.
						if (!message.Body.CanReadBytes(9))
						{
							return false;
						}
						RecommendationSubFunc fun = (RecommendationSubFunc)message.Body.ReadByte();
						u = message.Body.ReadInt();
						// The sign of the user id is carried as st and passed on to
						// ReadDataTableFromMultipartAdoFormat, while the absolute value is
						// matched. For example, both -42 and 42 match user 42.
						if (u < 0)
						{
							st = false;
							u = Math.Abs(u);
						}
						// Returning false reports the message as not handled by this object.
						if (u != Connection.UserId)
						{
							// not mine
							return false;
						}

						int tradeId = message.Body.ReadInt();

						switch (fun)
						{
							case RecommendationSubFunc.GetRecommendation:
								{
									DataTable dtRec = null;
									if (!ReadDataTableFromMultipartAdoFormat(message.Body, st, null, "Recommendation", out dtRec))
									{
										return false;
									}
									if (dtRec != null)
									{
										RaiseTradeIdeaReceived(tradeId, dtRec);
									}
								}
								break;

							case RecommendationSubFunc.UserState:
								{
									if (!message.Body.CanReadBytes(4))
									{
										return false;
									}
									// A state reported by the server goes through the same
									// replace-and-notify path as a local change.
									TradeIdeaUserState state = (TradeIdeaUserState)message.Body.ReadInt();
									InternalUpdateUserState(tradeId, state);
								}
								break;
						}
					}
					break;

				case MessageTypes.RecommendationList:
					{
						// 8 bytes: the user id and the instrument type ints.
						if (!message.Body.CanReadBytes(8))
						{
							return false;
						}
						u = message.Body.ReadInt();
						if (u < 0)
						{
							st = false;
							u = Math.Abs(u);
						}
						if (u != Connection.UserId)
						{
							// not mine
							return false;
						}

						InstrumentTypes itp = (InstrumentTypes)message.Body.ReadInt();
						DataTable recommendationList;
						if (!ReadDataTableFromMultipartAdoFormat(message.Body, st, null, "RecommendationList", out recommendationList))
						{
							return false;
						}
						if (recommendationList != null)
						{
							HandleTradeIdeaListReceived(recommendationList);
						}
					}
					break;

				default:
					return false;
			}
			return true;
		}

		private void HandleTradeIdeaListReceived(DataTable recommendationList)
		{
			// The whole list is replaced. Subscribers see the change through the
			// TradeIdeaListUpdated handler.
			_tradeIdeaList = CreateTradeIdeaList(recommendationList);
			_tradeIdeaListReceived = true;
			RaiseTradeIdeaListUpdated();
		}

		private void RaiseTradeIdeaListUpdated()
		{
			RaiseConnectionEvent(TradeIdeaListUpdated, "TradeMakerSupport.TradeIdeaListUpdated");
		}

		private void RaiseTradeIdeaReceived(int id, DataTable recommendation)
		{
			// One reply answers every pending request for that id. Two calls to
			// RequestTradeIdea(5, …) both get their callbacks from a single reply with id 5.
			var requests = _tradeIdeaRequests.FindAll(delegate(TradeIdeaRequest tir) { return tir.Id == id; });
			_tradeIdeaRequests.RemoveAll(delegate(TradeIdeaRequest tir) { return tir.Id == id; });

			TradeIdeaReceivedEventArgs args;
			// When there is no row, the overload of the TradeIdeaReceivedEventArgs constructor that takes only the id is used,
			// so that the receiver still learns which trade idea was requested.
			if (recommendation != null && recommendation.Rows.Count > 0)
			{
				TradeIdea tr = new TradeIdea(recommendation.Rows[0], _instrumentCache);
				args = new TradeIdeaReceivedEventArgs(tr);
			}
			else
			{
				args = new TradeIdeaReceivedEventArgs(id);
			}

			foreach (TradeIdeaRequest req in requests)
				req.Callback.SafeInvoke(this, args);
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Example: once the last request is more than 180000 ms old, a refresh is sent. A
			// successful send restamps the time, so the following ticks stay quiet for another
			// three minutes.
			if (TicksSince(_tradeIdeaListRequestSent) > CacheUpdateInterval)
			{
				SendRefreshTradeIdeaList();
			}
		}

		private void connection_ServerEventMessageReceived(object sender, ServerEventMessageEventArgs e)
		{
			if (e.Message.MessageSubtype == "TM")
			{
				SendRefreshTradeIdeaList();
			}
		}

		#region Protected methods

		protected bool IsInitialized()
		{
			CheckState();

			return _tradeIdeaListReceived;
		}

		#endregion

		#region Internal methods

		private void InternalUpdateUserState(int id, TradeIdeaUserState userState)
		{
			TradeIdeaList cache = TradeIdeaList;
			// The index is kept so the replacement idea takes the same position, which preserves
			// the sort order.
			int ix = cache.FindIndex(delegate(TradeIdea ti)
				{
					return ti.Id == id;
				});

			if (ix >= 0)
			{
				TradeIdea t = cache[ix];
				if (t.UserState != userState)
				{
					// The cached list is read-only and may be held by callers and cache elements.
					// A new list is therefore built from it, the entry at ix is replaced with an
					// idea carrying the new user state, and the new list is swapped in.
					TradeIdeaList newCache = new TradeIdeaList(cache);
					newCache[ix] = new TradeIdea(t, userState);
					newCache.MakeReadOnly();

					_tradeIdeaList = newCache;
					RaiseTradeIdeaListUpdated();
				}
			}
		}

		private void StartTimer()
		{
			if (_timer == null)
			{
				_timer = new System.Timers.Timer();
				// Elapsed is raised through the connection's synchronizing object rather than
				// directly on a thread-pool thread.
				_timer.SynchronizingObject = Connection.SynchronizingObject;
				_timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
				_timer.Interval = TimerInterval;
				_timer.Enabled = true;
			}
		}

		private void StopTimer()
		{
			if (_timer != null)
			{
				_timer.Enabled = false;

				_timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);

				_timer.Dispose();
				_timer = null;
			}
		}

		internal override void InvalidateCachedData()
		{
			base.InvalidateCachedData();

			// Unlike TreatDisconnected, this also discards every subscriber element and pending
			// request.
			CleanUpCache();

			_tradeIdeaListRequestSent = 0;
			_tradeIdeaListReceived = false;
			_tradeIdeaList = null;
		}

		private void CleanUpCache()
		{
			StopTimer();

			if (_elements != null)
			{
				foreach (CacheElement e in _elements.Values)
				{
					e.Dispose();
				}
				_elements.Clear();
				_elements = new Dictionary<int, CacheElement>();
			}
			if (_tradeIdeaRequests != null)
			{
				_tradeIdeaRequests.Clear();
			}
		}

		private TradeIdeaList CreateTradeIdeaList(DataTable dt)
		{
			TradeIdeaList result = new TradeIdeaList();

			if (dt != null)
			{
				foreach (DataRow tiRow in dt.Rows)
				{
					TradeIdea ti = new TradeIdea(tiRow, _instrumentCache);

					// For server
					if ((ti.Instrument.Type & Connection.ClientVisibleInstruments) != InstrumentTypes.None)
					{
						result.Add(ti);
					}
				}

				// OrderBy
				result.Sort(delegate(TradeIdea tr1, TradeIdea tr2) { return tr2.UpdateTime.CompareTo(tr1.UpdateTime); });
			}
			result.MakeReadOnly();

			return result;
		}
		#endregion

		internal static bool CompareTradeIdeaList(TradeIdeaList trl1, TradeIdeaList trl2)
		{
			// The lists are equal when they have the same count and each idea of trl1, looked up
			// by id in trl2, compares equal with ==.
			if (trl1.Count != trl2.Count)
			{
				return false;
			}

			foreach (TradeIdea tr in trl1)
			{
				TradeIdea res = trl2.Find(tr.Id);
				if (tr != res)
				{
					return false;
				}
			}
			return true;
		}

		internal static bool CompareTradeIdeaList(int id, TradeIdeaList trl1, TradeIdeaList trl2)
		{
			if (id < 0 || trl1 == null || trl2 == null)
			{
				return false;
			}

			TradeIdea res1 = trl1.Find(id);
			TradeIdea res2 = trl2.Find(id);

			// An id that is missing from either list makes the result false, even when both lists
			// lack it.
			if (res1 == null || res2 == null)
			{
				return false;
			}
			return res1 == res2;
		}

		internal static bool CompareTradeIdeaList(Instrument instrument, TradeIdeaList trl1, TradeIdeaList trl2)
		{
			if (instrument == null || (trl1 == null && trl2 != null) || (trl1 != null && trl2 == null))
			{
				return false;
			}

			if (instrument != null && trl1 == null && trl2 == null)
			{
				return true;
			}

			TradeIdeaList res1 = new TradeIdeaList();
			trl1.FindAll(delegate(TradeIdea tr) { return tr.Instrument == instrument; }, res1);

			TradeIdeaList res2 = new TradeIdeaList();
			trl2.FindAll(delegate(TradeIdea tr) { return tr.Instrument == instrument; }, res2);

			return CompareTradeIdeaList(res1, res2);
		}

		#region Private methods

		/// <summary>
		/// One subscription target: an optional instrument filter (null means the whole list), the
		/// last list delivered, and the combined handlers.
		/// </summary>
		private class CacheElement: System.IDisposable
		{
			public TradeIdeaList List { get; set; }
			
			public System.EventHandler<TradeIdeasUpdatedEventArgs> UpdatedEvent { get; set; }
			
			public Instrument Instrument { get; set; }

			/// <summary>
			/// This hash code is the element's only identity, because _elements is keyed by it.
			/// </summary>
			public override int GetHashCode()
			{
				int res = Instrument != null ? Instrument.GetHashCode() : 0;
				return res;
			}

			#region IDisposable Members

			public void Dispose()
			{
				List = null;
				UpdatedEvent = null;
				Instrument = null;
			}

			#endregion
		}

		private void InternalRefreshTradeIdeaList(CacheElement element)
		{
			int hc = element.GetHashCode();
			CacheElement e;
			bool exists = _elements.TryGetValue(hc, out e);
			// For an existing element, the handler is added if it is not already present and is
			// immediately given the element's last list. That list is null if no list has been
			// delivered yet.
			if (exists && e != null)
			{
				SubscribeHandleToCacheElement(element.UpdatedEvent, e);
				RaiseCacheUpdatedEvent(element, e.List);
			}
			else
			{
				_elements.Add(hc, element);
				// Before the first reply, the new element keeps a null List. Its handlers are
				// called later from this_TradeIdeaListUpdated.
				if (!IsInitialized())
				{
					SendRefreshTradeIdeaList();
				}
				else
				{
					UpdateCacheElementList(element);
					RaiseCacheUpdatedEvent(element, element.List);
				}
			}
		}

		private static void UnsubscribeSenderFromCacheElement(CacheElement e, object sender)
		{
			if (e.UpdatedEvent != null)
			{
				Delegate[] subscribers = e.UpdatedEvent.GetInvocationList();
				foreach (Delegate d in subscribers)
				{
					// Because of the break, at most one matching handler is removed per element on
					// each call.
					if (sender.Equals(d.Target))
					{
						e.UpdatedEvent = (EventHandler<TradeIdeasUpdatedEventArgs>)System.Delegate.Remove(e.UpdatedEvent, (EventHandler<TradeIdeasUpdatedEventArgs>)d);
						break;
					}
				}
			}
		}

		private static void SubscribeHandleToCacheElement(EventHandler<TradeIdeasUpdatedEventArgs> handler, CacheElement e)
		{
			if (handler != null)
			{
				bool add = true;
				if (e.UpdatedEvent != null)
				{
					Delegate [] subscribers = e.UpdatedEvent.GetInvocationList();
					foreach (Delegate d in subscribers)
					{
						// add ends up true only when no existing delegate equals handler, so the
						// same handler is never combined twice.
						add = false;
						if (d.Equals(handler))
						{
							break;
						}
						add = true;
					}
				}
				if (add)
				{
					e.UpdatedEvent = (EventHandler<TradeIdeasUpdatedEventArgs>)System.Delegate.Combine(e.UpdatedEvent, handler);
				}
			}
		}

		private void RemoveUnusedCacheElements()
		{
			List<CacheElement> removed = new List<CacheElement>();
			foreach (CacheElement e in _elements.Values)
			{
				// Elements are collected first because the dictionary cannot be changed while it
				// is being enumerated.
				if (e.UpdatedEvent == null)
				{
					removed.Add(e);
				}
			}

			foreach (CacheElement e in removed)
			{
				_elements.Remove(e.GetHashCode());
			}
		}

		private bool InternalUnsubscribeTradeIdeaListUpdated(CacheElement element)
		{
			CheckState();

			int hc = element.GetHashCode();
			CacheElement e;
			bool exists = _elements.TryGetValue(hc, out e);
			if (exists && e != null && e.UpdatedEvent != null)
			{
				// Delegate.Remove leaves the combined handler unchanged when the given handler is
				// not part of it.
				e.UpdatedEvent = (EventHandler<TradeIdeasUpdatedEventArgs>)System.Delegate.Remove(e.UpdatedEvent, element.UpdatedEvent);
			}

			RemoveUnusedCacheElements();
			return true;
		}

		private void RaiseCacheUpdatedEvent(CacheElement element, TradeIdeaList list)
		{
            EventHandler<TradeIdeasUpdatedEventArgs> handler = element.UpdatedEvent;
			if (handler != null)
			{
				TradeIdeasUpdatedEventArgs args = new TradeIdeasUpdatedEventArgs(-1, element.Instrument, list);
				RaiseConnectionEvent(EventSynchronization.Empty, handler, args, "TradeMakerSupport.TradeIdeasUpdated");
			}
		}

		private void UpdateCacheElementList(CacheElement element)
		{
			TradeIdeaList res;
			if (element.Instrument != null)
			{
				// Instrument elements receive only Active ideas, while whole-list elements receive
				// every idea.
				res = GetTradeIdeaList(element.Instrument, true);
				// The handlers are raised only when the recomputed list differs from the one last
				// delivered, or when none has been delivered yet.
				if (element.List == null || !CompareTradeIdeaList(element.Instrument, res, element.List))
				{
					element.List = res;
					RaiseCacheUpdatedEvent(element, res);
				}
			}
			else
			{
				res = TradeIdeaList;
				if (element.List == null || !CompareTradeIdeaList(element.List, res))
				{
					element.List = res;
					RaiseCacheUpdatedEvent(element, res);
				}
			}
		}

		internal class TradeIdeaRequest
		{
			public int Id { get; set; }

			public EventHandler<TradeIdeaReceivedEventArgs> Callback { get; set; }
		}
		#endregion
	}
}
