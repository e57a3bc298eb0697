/*
 * Caches net positions, open positions, netting details, open orders and multi-leg order links,
 * keyed by calculation entity id or by client id. A Refresh* call does one of three things: it
 * answers from a fresh entry, it postpones the call until both the client info and the account
 * list have arrived, or it sends a server request. TreatMessage parses the ADO-format replies,
 * rebuilds read-only model lists and raises events through each table's CacheElementHelper. Once
 * initialized, a one-second timer runs MaintainCache, which drops unused entries, re-requests due
 * ones and replays postponed calls. Trade fills and trade confirmations cut refresh delays to 300
 * ms. Get* methods only read and filter cached data.
 */
namespace Dalneza.Mits2.Communication.Clients
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Globalization;
	using System.Linq;

	using Dalneza.Mits2.Communication.Clients;
	using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication.Clients.Internal;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using System.Collections;

	#region PositionsAndOrdersCache
	/// <summary>
	/// Each table is a dictionary of CacheElement entries paired with a CacheElementHelper that
	/// holds handler subscriptions and pending-request bookkeeping. Every entry point calls
	/// CheckState or CheckThread first, and the timer raises Elapsed through the connection's
	/// SynchronizingObject, so cache state is touched from one context.
	/// </summary>
	internal class PositionsAndOrdersCache : ConnectionSubObject, IPositionsAndOrdersCache
	{
		/// <summary>
		/// Each table has four limits. The _Long/_Short pair is the staleness limit passed to
		/// IsDataValid and the AutomaticUpdateAfter written when an entry is served; _Long (28800 s
		/// × 1000 = 8 h) applies only while _alwaysReceiveEvents is true. ReplyTimeout becomes the
		/// helper's CacheReplyTimeout.
		/// </summary>
		private const int NetPositionsCacheUpdateAfter_Long =  28800 * 1000;    /// 8 Hours
		private const int NetPositionsCacheUpdateAfter_Short = 2000;            /// 2 Seconds
		private const int NetPositionsCacheReplyTimeout = 30000;                /// 30 Seconds
		/// <summary>
		/// MinUpdateDelay is what the InternalSchedule* methods write into AutomaticUpdateAfter, so
		/// an entry hit by a trade is due again after 300 ms instead of 2 s.
		/// </summary>
		private const int NetPositionsCacheMinUpdateDelay = 300;                /// 300 milliseconds - only for delayed update

		private const int PositionsCacheUpdateAfter_Long = 28800 * 1000;    /// 8 Hours
		private const int PositionsCacheUpdateAfter_Short = 2000;           /// 2 Seconds
		private const int PositionsCacheReplyTimeout = 30000;               /// 30 Seconds
		private const int PositionsCacheMinUpdateDelay = 300;               /// 300 milliseconds - only for delayed update

		private const int NettingDetailsCacheUpdateAfter_Long = 28800 * 1000;   /// 8 Hours
		private const int NettingDetailsCacheUpdateAfter_Short = 2000;          /// 2 Seconds
		private const int NettingDetailsCacheReplyTimeout = 30000;              /// 30 Seconds
		private const int NettingDetailsCacheMinUpdateDelay = 300;				/// 300 milliseconds - only for delayed update

		private const int OrdersCacheUpdateAfter_Long =  28800 * 1000;    /// 8 Hours
		private const int OrdersCacheUpdateAfter_Short = 2000;            /// 2 Seconds
		private const int OrdersCacheReplyTimeout = 30000;                /// 30 seconds
		private const int OrdersCacheMinUpdateDelay = 300;                /// 300 milliseconds - only for delayed update

		/// <summary>
		/// Used both as the maintenance timer period and as every helper's DelayTimerInterval, so
		/// helper timing and MaintainCache ticks share the same 1 s grid.
		/// </summary>
		private const int DelayTimerInterval = 1000;        ///< Delay timer interval (1s)

		/// <summary>
		/// Null while stopped; StartTimer creates it only when null and StopTimer disposes and
		/// clears it.
		/// </summary>
		private System.Timers.Timer _timer;

		private IClientInformation _clientInformation;
		private IAlgorithmicOrderStrategiesCache _algorithmicOrdersCache;
		private ITradeInfoSupport _tradeInfoSupport;

		/// <summary>
		/// Both start true and are reset to true by CleanUpCache; ClientInformation_ClientsUpdated
		/// derives them from the client type. _isPartner gates per-account client resolution in
		/// GetClientId, and _isNonTrial short-circuits IsTrialAmongNonTrialAccounts.
		/// </summary>
		private bool _isPartner = true;
		private bool _isNonTrial = true;
		/// <summary>
		/// Selects the _Long or _Short interval everywhere; every assignment in this class sets it
		/// to false.
		/// </summary>
		private bool _alwaysReceiveEvents;

		/// <summary>
		/// IsInitialized needs both flags. Until both callbacks have fired, Refresh* calls are
		/// postponed and the maintenance timer is not started.
		/// </summary>
		private bool _clientDataReceived;
		private bool _accountListReceived;

		/// <summary>
		/// Each dictionary stays null until the first Refresh* call for its table creates it, and
		/// CleanUpCache disposes the entries and sets it back to null. The Internal* and Get* paths
		/// therefore treat a null dictionary as "nothing cached".
		/// </summary>
		private Dictionary<string, CacheElement<NetPositionInfoList>> _netPositions;
		private Dictionary<string, CacheElement<PositionInfoList>> _positions;
		private Dictionary<string, CacheElement<NettingDetailsList>> _nettingDetails;
		/// <summary>
		/// Orders and order links are keyed by client id, not by entity id; readers fall back to
		/// the top client's entry when it holds newer data.
		/// </summary>
		private Dictionary<int, CacheElement<OrderInfoList>> _orders;
		private Dictionary<int, CacheElement<MultiLegOrderInfoList>> _orderLinks;

		/// <summary>
		/// Keyed by table plus entity id or client id, see PostponeRequest; emptied and nulled
		/// after MaintainCache replays it.
		/// </summary>
		private Dictionary<string, PostponedRequest> _postponedRequests;

		private CacheElementHelper<string, CacheElement<NetPositionInfoList>, CacheUpdatedEventArgs> _netPositionCacheElementHelper;
		private CacheElementHelper<string, CacheElement<PositionInfoList>, CacheUpdatedEventArgs> _positionCacheElementHelper;
		private CacheElementHelper<string, CacheElement<NettingDetailsList>, CacheUpdatedEventArgs> _nettingDetailsCacheElementHelper;
		private CacheElementHelper<int, CacheElement<OrderInfoList>, CacheUpdatedEventArgs> _orderCacheElementHelper;
		private CacheElementHelper<int, CacheElement<MultiLegOrderInfoList>, CacheUpdatedEventArgs> _orderLinkCacheElementHelper;

		private IInstrumentCache _instrumentCache;


		// ///////////////////////////////////////////////////////////////
		// INIT ETC.
		//

		public PositionsAndOrdersCache ( Dalneza.Mits2.Communication.Clients.Internal.IConnectionInternal connection )
			: base ( connection )
		{
			// Helpers are built before InvalidateCache(null) runs. At that point every dictionary
			// is still null, so the call does no more than CheckState and the four Invalidate*
			// early returns.
			_netPositionCacheElementHelper = new CacheElementHelper<string, CacheElement<NetPositionInfoList>, CacheUpdatedEventArgs>(connection)
			{
				DelayTimerInterval = DelayTimerInterval,
				CacheReplyTimeout = NetPositionsCacheReplyTimeout,
			};

			_positionCacheElementHelper = new CacheElementHelper<string, CacheElement<PositionInfoList>, CacheUpdatedEventArgs>(connection)
			{
				DelayTimerInterval = DelayTimerInterval,
				CacheReplyTimeout = PositionsCacheReplyTimeout,
			};

			_nettingDetailsCacheElementHelper = new CacheElementHelper<string, CacheElement<NettingDetailsList>, CacheUpdatedEventArgs>(connection)
			{
				DelayTimerInterval = DelayTimerInterval,
				CacheReplyTimeout = NettingDetailsCacheReplyTimeout,
			};

			_orderCacheElementHelper = new CacheElementHelper<int, CacheElement<OrderInfoList>, CacheUpdatedEventArgs>(connection)
			{
				DelayTimerInterval = DelayTimerInterval,
				CacheReplyTimeout = OrdersCacheReplyTimeout,
			};

			_orderLinkCacheElementHelper = new CacheElementHelper<int, CacheElement<MultiLegOrderInfoList>, CacheUpdatedEventArgs>(connection)
			{
				DelayTimerInterval = DelayTimerInterval,
				CacheReplyTimeout = OrdersCacheReplyTimeout,
			};

			InvalidateCache(null);

			// RefreshAccounts and RefreshClients register the callbacks that set
			// _accountListReceived and _clientDataReceived; the cache becomes initialized only
			// after both have fired.
			_clientInformation = ((IServiceProviderExt)Connection).GetService<IClientInformation>();
			if (_clientInformation != null)
			{
				_clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
				_clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
			}

			_tradeInfoSupport = ((IServiceProviderExt)Connection).GetService<ITradeInfoSupport>();
			if (_tradeInfoSupport != null)
			{
				// Subscribes to fill trade infos so that TradeInfo_TradeInfoUpdated can shorten
				// refresh delays for the affected accounts.
				_tradeInfoSupport.RefreshTradeInfoList(TradeInfoTypes.FillTradeInfo, 0, 0, TradeInfo_TradeInfoUpdated);
			}

			// Supplies the strategies and strategy groups used by CreateOrderInfoList and
			// CreatePositionInfoList when TreatMessage builds models.
			_algorithmicOrdersCache = ((IServiceProviderExt)Connection).GetService<IAlgorithmicOrderStrategiesCache>();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// CleanUpCache runs first because it stops the timer, so no tick can call
				// MaintainCache on helpers that are disposed below.
				CleanUpCache();

				if (_clientInformation != null)
				{
					// Both services are unsubscribed from this instance before being disposed, and
					// each field is nulled so later callbacks see no service.
					_clientInformation.UnsubscribeAll(this);
					_clientInformation.Dispose();
					_clientInformation = null;
				}

				if (_tradeInfoSupport != null)
				{
					_tradeInfoSupport.UnsubscribeAll(this);
					_tradeInfoSupport.Dispose();
					_tradeInfoSupport = null;
				}

				if (_algorithmicOrdersCache != null)
				{
					_algorithmicOrdersCache.Dispose();
					_algorithmicOrdersCache = null;
				}

				// The five helpers are disposed only after the cache entries have been disposed by
				// CleanUpCache.
				if (_netPositionCacheElementHelper != null)
				{
					_netPositionCacheElementHelper.Dispose();
					_netPositionCacheElementHelper = null;
				}

				if (_positionCacheElementHelper != null)
				{
					_positionCacheElementHelper.Dispose();
					_positionCacheElementHelper = null;
				}

				if (_nettingDetailsCacheElementHelper != null)
				{
					_nettingDetailsCacheElementHelper.Dispose();
					_nettingDetailsCacheElementHelper = null;
				}

				if (_orderCacheElementHelper != null)
				{
					_orderCacheElementHelper.Dispose();
					_orderCacheElementHelper = null;
				}

				if (_orderLinkCacheElementHelper != null)
				{
					_orderLinkCacheElementHelper.Dispose();
					_orderLinkCacheElementHelper = null;
				}
			}

			// Call the base in the end!!!
			base.Dispose(disposing);
		}

		private void StartTimer ()
		{
			// Calling it again while a timer exists does nothing. This matters because both
			// ClientInformation_ClientsUpdated and ClientInformation_AccountsUpdated call it once
			// initialized.
			if (_timer == null)
			{
				// SynchronizingObject makes Elapsed run on the connection's synchronizing object
				// rather than on a thread-pool thread.
				_timer = new System.Timers.Timer
				{
					SynchronizingObject = Connection.SynchronizingObject,
					Interval = DelayTimerInterval,
				};

				_timer.Elapsed += Timer_Elapsed;

				_timer.Enabled = true;
			}
		}

		private void StopTimer ()
		{
			// Disabled and detached before disposal so a pending Elapsed no longer reaches
			// Timer_Elapsed; with no timer the method does nothing.
			if (_timer != null)
			{
				_timer.Enabled = false;
				_timer.Elapsed -= Timer_Elapsed;
				_timer.SynchronizingObject = null;
				_timer.Dispose();
				_timer = null;
			}
		}

		internal override void InvalidateCachedData ()
		{
			base.InvalidateCachedData();

			// Clears all tables and resets both received flags, so the cache counts as
			// uninitialized and postpones requests until accounts and clients arrive again.
			CleanUpCache();
		}


		// ///////////////////////////////////////////////////////////////
		// CLIENT AND ACCOUNT DATA
		//

		private bool HasAccessToId (string id)
		{
			// Access means GetAccount resolves the id to a non-null account. While the account
			// list has not been loaded, every id is refused.
			if (_clientInformation != null &&
				_clientInformation.Accounts != null)
			{
				Account account = _clientInformation.GetAccount(id);
				if (account != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Decides whether an account keeps its own entity id in MapToClientIfNeeded. The result is
		/// true when account data is missing or the account is null, and false for any non-trial
		/// account. For a trial-only account it is true when the login itself is non-trial;
		/// otherwise it is true only if some non-trial account shares its client id. Example: a
		/// trial account of client 17 in a trial login returns true when client 17 also owns a
		/// non-trial account, and false when it does not.
		/// </summary>
		private bool IsTrialAmongNonTrialAccounts (Account thisAccount)
		{
			if (_clientInformation == null ||
				_clientInformation.Accounts == null)
			{
				return true;
			}

			if (thisAccount == null)
			{
				return true;
			}

			if (thisAccount.IsTrialOnly == false)
			{
				return false;
			}

			if (_isNonTrial == true)
			{
				return true;
			}

			// Resolves the trial account's client and scans every loaded account for a non-trial
			// sibling of the same client.
			int thisClientId = this.GetClientId(thisAccount.AccountId);
			foreach (Account thatAccount in _clientInformation.Accounts)
			{
				if (thatAccount.IsTrialOnly == false &&
					thatAccount.ClientId == thisClientId)
				{
					return true;
				}
			}

			return false;
		}

		private string MapToClientIfNeeded (string calculationEntityId)
		{
			// An empty id maps to the entity id of the top client as a whole, using Account.None.
			if (String.IsNullOrEmpty(calculationEntityId))
			{
				return _clientInformation.GetCalculationEntityId(Account.None, this.TopClientId);
			}

			Account account = _clientInformation.GetAccountFromCalculationEntityId(calculationEntityId);

			// Unknown ids, account groups and accounts for which IsTrialAmongNonTrialAccounts is
			// true keep their own entity id. Only the remaining accounts are folded into their
			// client's entity id.
			if (account == Account.None)
			{
				return calculationEntityId;
			}

			if (account.IsGroup)
			{
				return calculationEntityId;
			}


			if (IsTrialAmongNonTrialAccounts(account) == true)
			{
				return calculationEntityId;
			}


			// Example: a plain non-trial account of client 17 is looked up under client 17's
			// client-level entity id. Positions for all of that client's accounts therefore share
			// one cache entry.
			return _clientInformation.GetCalculationEntityId(Account.None, account.ClientId);
		}

		private bool HasAccessToClientId (int clientId)
		{
			if (_clientInformation != null &&
				_clientInformation.Accounts != null)
			{
				// Access to a client means at least one loaded account carries that client id;
				// with no account list it is refused.
				Account account = _clientInformation.Accounts.Find(delegate (Account a) { return a.ClientId == clientId; });
				if (account != null)
				{
					return true;
				}
			}

			return false;
		}

		private int GetClientId ( string id )
		{
			// Only partner logins resolve sub-clients. First the account list is tried, then the
			// entity id as a client. Anything unresolved, and every non-partner call, falls back
			// to the connection's own client id.
			if ( _isPartner && _clientInformation != null )
			{
				if ( _clientInformation.Accounts != null )
				{
					Account account = _clientInformation.GetAccount ( id );

					if ( account != null && account != Account.None )
					{
						return account.ClientId;
					}
				}

				Client client = _clientInformation.GetClientFromCalculationEntityId ( id );
				if ( client != null && client != Client.None )
				{
					return client.ClientId;
				}
			}

			return TopClientId;
		}

		private int TopClientId
		{
			get
			{
				// CheckState runs on every access, so TopClientId can only be read in a state that
				// CheckState accepts.
				CheckState();
				return Connection.ClientId;
			}
		}


		// ///////////////////////////////////////////////////////////////
		// CLEAN-UP
		//

		private void CleanUpCache ()
		{
			// Resets flags to their constructor defaults and disposes every entry before dropping
			// each dictionary. Postponed requests are discarded without calling their handlers.
			StopTimer();

			_isPartner = true;
			_isNonTrial = true;

			_alwaysReceiveEvents = false;
			_clientDataReceived = false;
			_accountListReceived = false;

			if (_netPositions != null )
			{
				foreach ( CacheElement<NetPositionInfoList> e in _netPositions.Values )
				{
					e.Dispose ();
				}

				_netPositions.Clear();
				_netPositions = null;
			}

			if (_positions != null )
			{
				foreach ( CacheElement<PositionInfoList> e in _positions.Values )
				{
					e.Dispose ();
				}

				_positions.Clear();
				_positions = null;
			}

			if ( _nettingDetails != null )
			{
				foreach ( var e in _nettingDetails.Values )
				{
					e.Dispose ();
				}

				_nettingDetails.Clear();
				_nettingDetails = null;
			}

			if ( _orders != null )
			{
				foreach ( CacheElement<OrderInfoList> e in _orders.Values )
				{
					e.Dispose ();
				}

				_orders.Clear();
				_orders = null;
			}

			if ( _orderLinks != null )
			{
				foreach ( CacheElement<MultiLegOrderInfoList> e in _orderLinks.Values )
				{
					e.Dispose ();
				}

				_orderLinks.Clear();
				_orderLinks = null;
			}

			if ( _postponedRequests != null )
			{
				_postponedRequests.Clear();
				_postponedRequests = null;
			}
		}

		/// <summary>
		/// Returns true only when work was done. With a message, only a trade confirmation carrying
		/// an account id on an initialized cache schedules refreshes for that account's client in
		/// the four position and order tables. With null, every entry in those four tables is
		/// marked stale; order links are left as they are.
		/// </summary>
		public bool InvalidateCache (NotificationMessage message)
		{
			CheckState();

			if (message != null)
			{
				if (message.IsTradeConfirmation == false)
				{
					return false;
				}

				if (message.AccountId != null && message.AccountId.Length > 0)
				{
					// GetClientId and the scheduling filters need the account and client data, so
					// confirmations arriving before initialization are ignored.
					if (IsInitialized() == false)
					{
						return false;
					}

					int clientId = GetClientId(message.AccountId);

					// schedule updates
					this.InternalScheduleRefreshNetPositionsList(clientId, message.AccountId);
					this.InternalScheduleRefreshPositionsList(clientId, message.AccountId);
					this.InternalScheduleRefreshNettingDetailsList(clientId, message.AccountId);
					this.InternalScheduleRefreshOrdersList(clientId, message.AccountId);
					return true;
				}

				return false;
			}
			else
			{
				// -1 selects every client and skips the access check; each Invalidate* zeroes
				// DataReceived without removing entries or subscriptions.
				this.InvalidateNetPositionsList(-1);
				this.InvalidatePositionsList(-1);
				this.InvalidateNettingDetailsList(-1);
				this.InvalidateOrdersList(-1);
			}

			return true;
		}

		/// <summary>
		/// True when exactly one side is null or the counts differ. Examples: null versus an empty
		/// list gives true, two nulls give false, and 3 rows versus 3 rows gives false.
		/// </summary>
		private bool DataRowCountDiffer(IEnumerable<PositionInfo> t1, IEnumerable<PositionInfo> t2)
		{
			if (t1 == null || t2 == null)
			{
				return ((t1 != null) || (t2 != null));
			}

			if (t1.Count() != t2.Count())
			{
				return true;
			}

			return false;
		}


		// ///////////////////////////////////////////////////////////////
		// GENERAL CACHING SUPPORT
		//

		private CacheResult PostponeRequest ( CacheInputData<CacheUpdatedEventArgs> cid, ListId table )
		{
			// CheckState runs before anything else, so a postponed call fails the same way a
			// direct one would in a bad state.
			CheckState();

			if ( IsInitialized() )
			{
				// PostponeRequest got called despite the fact
				// that the cache is initialized.

				// The reason for this is that Cache.IsInitialized
				// is not thread safe
				return CacheResult.RequestRejected;
			}

			if ( _postponedRequests == null )
			{
				_postponedRequests = new Dictionary<string, PostponedRequest>();
			}

			// Example keys: "Orders#17" for an order request by client 17, or the table name, "%"
			// and the entity id when an entity id is present. Different separators keep the two
			// kinds of key apart.
			string key;

			if ( string.IsNullOrEmpty(cid.CalculationEntityId) == false )
			{
				key = table.ToString() + "%" + cid.CalculationEntityId;
			}
			else
			{
				key = table.ToString() + "#" + cid.ClientId.ToString(CultureInfo.InvariantCulture);
			}

			PostponedRequest request;
			bool found = _postponedRequests.TryGetValue(key, out request);

			// A second request for the same key is appended to the existing entry's CidList, so
			// MaintainCache replays every handler in arrival order.
			if (found == true && request != null)
			{
				request.CidList.Add(cid);
			}
			else
			{
				request = new PostponedRequest(cid, table);
				_postponedRequests.Add(key, request);
			}

			return CacheResult.RequestPostponed;
		}


		// ///////////////////////////////////////////////////////////////
		// TABLE NetPositionsList
		//

		private bool TryGetNetPositionCacheElement(string calculationEntityId, out CacheElement<NetPositionInfoList> e)
		{
			// Dictionary.TryGetValue throws on a null key, so a null entity id is reported as "not
			// found" instead.
			if (_netPositions == null || calculationEntityId == null)
			{
				e = null;
				return false;
			}

			return _netPositions.TryGetValue(calculationEntityId, out e);
		}

		/// <summary>
		/// Sends or joins a net-positions request for one entity. A missing entry is created, the
		/// caller is subscribed, and the method returns early while a request is pending. Otherwise
		/// the access check runs and the request frame is sent. RequestSend holds the send tick
		/// while the request is pending and is cleared when the send fails.
		/// </summary>
		private CacheResult InternalRefreshNetPositions(CacheInputData<CacheUpdatedEventArgs> cid)
		{
			if ( IsDisposed == true )
			{
				// that may happen upon dispose of the connection.
				return CacheResult.CommandError;
			}

			if ( _netPositions == null || cid == null )
			{
				return CacheResult.CommandError;
			}

			// The client is resolved before any entry is created, so an unknown entity produces
			// CommandError and leaves the dictionary unchanged.
			Client client = _clientInformation.GetClientFromCalculationEntityId(cid.CalculationEntityId);
			if (client == null)
			{
				return CacheResult.CommandError;
			}

			CacheElement<NetPositionInfoList> e;
			bool found = TryGetNetPositionCacheElement(cid.CalculationEntityId, out e);
			if (found == false || e == null)
			{
				e = new CacheElement<NetPositionInfoList>
				{
					ClientId = client.ClientId,
					CalculationEntityId = cid.CalculationEntityId,
				};

				_netPositions.Add(cid.CalculationEntityId, e);
			}

			// Subscribing happens before the pending check, so a caller that arrives while a reply
			// is outstanding is still notified when that reply lands.
			_netPositionCacheElementHelper.SubscribeHandleToCacheElement(cid, e);

			if ( _netPositionCacheElementHelper.IsRequestSend( e ) == true )
			{
				return CacheResult.UpdateCall;
			}

			if (HasAccessToId(cid.CalculationEntityId) == false)
			{
				// Setting AutomaticUpdateAfter to 0 on refusal keeps the created entry from being
				// treated as due for an automatic update.
				e.AutomaticUpdateAfter = 0;
				return CacheResult.RequestRejected;
			}

			/// Request positions from server
			///

			MsgStream data = new MsgStream();
			// Frame layout: list type byte, entity id as a Unicode string, client id as an int.
			// TreatMessage reads the type and entity id back from the reply to find the entry.
			data.WriteByte((byte)PositionsListType.NetPositions);
			data.WriteUnicodeString(cid.CalculationEntityId);
			data.WriteInt(client.ClientId);


			if (Send( MessageTypes.MSG_TR_POSITIONTABLE_REQUEST, data))
			{
				// ErrorCode is cleared when a new request goes out, so an earlier server error
				// stops being reported by InternalGetNetPositionsList.
				e.RequestSend = Environment.TickCount;
				e.ErrorCode = 0;
				return CacheResult.UpdateCall;
			}
			else
			{
				e.RequestSend = 0;
			}

			return CacheResult.CommandError;
		}


		// ///////////////////////////////////////////////////////////////
		// TABLE PositionsList
		//

		private bool TryGetPositionCacheElement(string calculationEntityId, out CacheElement<PositionInfoList> e)
		{
			if (_positions == null || calculationEntityId == null)
			{
				e = null;
				return false;
			}

			return _positions.TryGetValue(calculationEntityId, out e);
		}

		/// <summary>
		/// Same flow as InternalRefreshNetPositions for open positions. The difference is that
		/// SkipSend leaves the caller subscribed to the entry but sends nothing and still reports
		/// UpdateCall.
		/// </summary>
		private CacheResult InternalRefreshPositionsList ( CacheInputData<CacheUpdatedEventArgs> cid )
		{
			if ( IsDisposed == true )
			{
				// that may happen upon dispose of the connection.
				return CacheResult.CommandError;
			}

			if ( _positions == null || cid == null )
			{
				return CacheResult.CommandError;
			}

			// An unknown client yields CommandError before an entry exists for the entity.
			Client client = _clientInformation.GetClientFromCalculationEntityId(cid.CalculationEntityId);
			if (client == null)
			{
				return CacheResult.CommandError;
			}

			CacheElement<PositionInfoList> e;
			bool found = TryGetPositionCacheElement(cid.CalculationEntityId, out e);
			if (found == false || e == null)
			{
				e = new CacheElement<PositionInfoList>
				{
					ClientId = client.ClientId,
					CalculationEntityId = cid.CalculationEntityId,
				};

				_positions.Add(cid.CalculationEntityId, e);
			}

			_positionCacheElementHelper.SubscribeHandleToCacheElement( cid, e ) ;

			if ( _positionCacheElementHelper.IsRequestSend( e ) == true )
			{
				// This means that another UpdateCall was issued after the Cache has been checked to contain the required data
				// and before it has been answered.

				// Subscribe the supplied Cache call to the pending event.

				// If several other requests have been sent in the meantime and the first answer to one of those requests just arrived,
				// we may be notified about data which is not the data we requested, but something slightly different.
				// However, this is a level of asynchronicity over which we have no potential of control and it is low probability.

				return CacheResult.UpdateCall;
			}

			if (HasAccessToId(cid.CalculationEntityId) == false)
			{
				e.AutomaticUpdateAfter = 0;
				return CacheResult.RequestRejected;
			}

			if (cid.SkipSend == true)
			{
				return CacheResult.UpdateCall;
			}

			/// Request positions from server
			///

			MsgStream data = new MsgStream();
			// OpenPositions selects which entry TreatMessage fills when the reply comes back under
			// the same entity id.
			data.WriteByte((byte)PositionsListType.OpenPositions);
			data.WriteUnicodeString(cid.CalculationEntityId);
			data.WriteInt(client.ClientId);


			if (Send( MessageTypes.MSG_TR_POSITIONTABLE_REQUEST, data))
			{
				e.RequestSend = Environment.TickCount;
				e.ErrorCode = 0;
				return CacheResult.UpdateCall;
			}
			else
			{
				e.RequestSend = 0;
			}

			return CacheResult.CommandError;
		}


		// ///////////////////////////////////////////////////////////////
		// TABLE NettingDetailsList
		//

		private bool TryGetNettingDetailsCacheElement(string calculationEntityId, out CacheElement<NettingDetailsList> e)
		{
			if (_nettingDetails == null || calculationEntityId == null)
			{
				e = null;
				return false;
			}

			return _nettingDetails.TryGetValue(calculationEntityId, out e);
		}

		/// <summary>
		/// Unlike the other position tables, the client is resolved only when the entry is first
		/// created; later requests reuse e.ClientId in the frame.
		/// </summary>
		private CacheResult InternalRefreshNettingDetails ( CacheInputData<CacheUpdatedEventArgs> cid )
		{
			if ( IsDisposed == true )
			{
				// that may happen upon dispose of the connection.
				return CacheResult.CommandError;
			}

			if ( _nettingDetails == null || cid == null )
			{
				return CacheResult.CommandError;
			}

			CacheElement<NettingDetailsList> e;
			bool found = TryGetNettingDetailsCacheElement(cid.CalculationEntityId, out e);
			if (found == false || e == null)
			{
				Client client = _clientInformation.GetClientFromCalculationEntityId(cid.CalculationEntityId);
				if (client == null)
				{
					return CacheResult.CommandError;
				}

				e = new CacheElement<NettingDetailsList>
				{
					ClientId = client.ClientId,
					CalculationEntityId = cid.CalculationEntityId,
				};

				_nettingDetails.Add(cid.CalculationEntityId, e);
			}

			_nettingDetailsCacheElementHelper.SubscribeHandleToCacheElement( cid, e ) ;

			if ( _nettingDetailsCacheElementHelper.IsRequestSend( e ) == true )
			{
				// This means that another UpdateCall was issued after the Cache has been checked to contain the required data
				// and before it has been answered.

				// Subscribe the supplied Cache call to the pending event.

				// If several other requests have been sent in the meantime and the first answer to one of those requests just arrived,
				// we may be notified about data which is not the data we requested, but something slightly different.
				// However, this is a level of asynchronicity over which we have no potential of control and it is low probability.

				return CacheResult.UpdateCall;
			}

			if (HasAccessToId(cid.CalculationEntityId) == false)
			{
				e.AutomaticUpdateAfter = 0;
				return CacheResult.RequestRejected;
			}

			/// Request nettingDetails from server
			///

			if (cid.SkipSend == true)
			{
				return CacheResult.UpdateCall;
			}

			MsgStream data = new MsgStream();
			data.WriteByte((byte)PositionsListType.NettingDetails);
			data.WriteUnicodeString(cid.CalculationEntityId);
			// The stored client id is sent instead of a fresh lookup, which is why an existing
			// entry needs no client resolution.
			data.WriteInt( e.ClientId );


			if (Send( MessageTypes.MSG_TR_POSITIONTABLE_REQUEST, data))
			{
				e.RequestSend = Environment.TickCount;
				e.ErrorCode = 0;
				return CacheResult.UpdateCall;
			}
			else
			{
				e.RequestSend = 0;
			}

			/// CommandError or NoCommand
			///
			return CacheResult.CommandError;
		}


		// ///////////////////////////////////////////////////////////////
		// TABLE OpenOrdersList
		//

		private bool TryGetOrderCacheElement(int clientId, out CacheElement<OrderInfoList> e)
		{
			// Client ids are value keys, so only the missing dictionary needs guarding.
			if ( _orders == null )
			{
				e = null;
				return false;
			}

			return _orders.TryGetValue(clientId, out e);
		}

		/// <summary>
		/// Order requests are per client. ClientId 0 is refused with a warning because orders are
		/// keyed by client id and 0 names none. Postponed requests made by account carry 0, but
		/// MaintainCache replays those through the account overload, which resolves a real id.
		/// </summary>
		private CacheResult InternalRefreshOrdersList ( CacheInputData<CacheUpdatedEventArgs> cid )
		{
			if ( IsDisposed == true )
			{
				// that may happen upon dispose of the connection.
				return CacheResult.CommandError;
			}

			if ( _orders == null || cid == null )
			{
				return CacheResult.CommandError;
			}

			if (cid.ClientId == 0)
			{
				Log.Warn("PositionsAndOrdersCacheSupport.InternalRefreshOrdersList: ClientId=0");
				return CacheResult.CommandError;
			}

			CacheElement<OrderInfoList> e;
			bool found = TryGetOrderCacheElement(cid.ClientId, out e);
			if (found == false || e == null)
			{
				e = new CacheElement<OrderInfoList>{ ClientId = cid.ClientId };

				_orders.Add(cid.ClientId, e);
			}

			_orderCacheElementHelper.SubscribeHandleToCacheElement( cid, e ) ;

			if ( _orderCacheElementHelper.IsRequestSend( e ) == true )
			{
				// This means that another UpdateCall was issued after the Cache has been checked to contain the required data
				// and before it has been answered.

				// Subscribe the supplied Cache call to the pending event.

				// If several other requests have been sent in the meantime and the first answer to one of those requests just arrived,
				// we may be notified about data which is not the data we requested, but something slightly different.
				// However, this is a level of asynchronicity over which we have no potential of control and it is low probability.
				return CacheResult.UpdateCall;
			}

			// specificAccount is true when no entity id is given. Access is then checked by client
			// id and the frame carries no id; otherwise the entity id is checked and appended.
			bool specificAccount = String.IsNullOrEmpty(cid.CalculationEntityId);
			if (specificAccount)
			{
				if (HasAccessToClientId(cid.ClientId) == false)
				{
					e.AutomaticUpdateAfter = 0;
					return CacheResult.RequestRejected;
				}
			}
			else
			{
				if (HasAccessToId(cid.CalculationEntityId) == false)
				{
					e.AutomaticUpdateAfter = 0;
					return CacheResult.RequestRejected;
				}
			}

			/// Request orders from server
			///

			if (cid.SkipSend == true)
			{
				return CacheResult.UpdateCall;
			}

			MsgStream data = new MsgStream();
			data.WriteInt(cid.ClientId);
			// Frame layout: client id, a true flag, the specificAccount flag, then the entity id
			// only when specificAccount is false.
			data.WriteBoolean(true);	// always multi-hierarchical

			data.WriteBoolean(specificAccount);
			if (!specificAccount)
			{
				data.WriteUnicodeString(cid.CalculationEntityId);
			}

			if (Send(MessageTypes.OpenOrdersList, data))
			{
				// ErrorCode is not touched here, and order replies carry no error code in
				// TreatMessage.
				e.RequestSend = Environment.TickCount;
				return CacheResult.UpdateCall;
			}
			else
			{
				e.RequestSend = 0;
			}

			/// CommandError or NoCommand
			///
			return CacheResult.CommandError;
		}


		// ///////////////////////////////////////////////////////////////
		// TABLE OrderLink
		//

		private bool TryGetOrderLinksCacheElement(int clientId, out CacheElement<MultiLegOrderInfoList> e)
		{
			if (_orderLinks == null)
			{
				e = null;
				return false;
			}

			return _orderLinks.TryGetValue(clientId, out e);
		}

		/// <summary>
		/// Requests multi-leg links for a client, optionally narrowed to one account, with the same
		/// flag convention as InternalRefreshOrdersList. No entry or RequestSend tracking is kept.
		/// TreatMessage calls this after each completed open-orders reply, so link data follows
		/// order data.
		/// </summary>
		private void InternalRefreshOrderLinkData(int clientId, string accountId)
		{
			bool specificAccount = String.IsNullOrEmpty(accountId);

			MsgStream data = new MsgStream();
			data.WriteInt(clientId);
			data.WriteBoolean(specificAccount);
			if (!specificAccount)
			{
				data.WriteUnicodeString(accountId);
			}

			Send(MessageTypes.MultiLegOpenOrdersList, data);
		}


		// ///////////////////////////////////////////////////////////////
		// CACHE MANAGEMENT
		//

		private void MaintainCache ()
		{
			// Runs for orders, netting details, positions and net positions in that order. Each
			// table first drops elements no longer in use, then re-requests those the helper
			// reports as due, but only when initialized. Order links are not maintained here; they
			// refresh with order replies.
			if ( _orders != null )
			{
				_orderCacheElementHelper.RemoveUnusedCacheElements( _orders );

				if ( IsInitialized() == true )
				{
					IEnumerable<CacheInputData<CacheUpdatedEventArgs>> list = _orderCacheElementHelper.FindCacheElementsToUpdate(_orders);
					foreach ( var entry in list )
					{
						InternalRefreshOrdersList ( entry ) ;
					}
				}
			}

			if ( _nettingDetails != null )
			{
				_nettingDetailsCacheElementHelper.RemoveUnusedCacheElements ( _nettingDetails ) ;

				if ( IsInitialized() == true )
				{
					IEnumerable<CacheInputData<CacheUpdatedEventArgs>> list = _nettingDetailsCacheElementHelper.FindCacheElementsToUpdate ( _nettingDetails ) ;
					foreach ( var entry in list )
					{
						InternalRefreshNettingDetails ( entry ) ;
					}
				}
			}

			if (_positions != null )
			{
				_positionCacheElementHelper.RemoveUnusedCacheElements ( _positions ) ;

				if ( IsInitialized() == true )
				{
					IEnumerable<CacheInputData<CacheUpdatedEventArgs>> list = _positionCacheElementHelper.FindCacheElementsToUpdate ( _positions ) ;
					foreach ( var entry in list )
					{
						InternalRefreshPositionsList ( entry ) ;
					}
				}
			}

			if ( _netPositions != null )
			{
				_netPositionCacheElementHelper.RemoveUnusedCacheElements ( _netPositions ) ;

				if ( IsInitialized() == true )
				{
					IEnumerable<CacheInputData<CacheUpdatedEventArgs>> list = _netPositionCacheElementHelper.FindCacheElementsToUpdate ( _netPositions ) ;
					foreach ( var entry in list )
					{
						InternalRefreshNetPositions ( entry ) ;
					}
				}
			}

			// Re-issue all data that if had been Postponed

			if ( _postponedRequests != null && IsInitialized() == true )
			{
				// The cache is initialized here, so none of the replayed Refresh* calls reach
				// PostponeRequest. _postponedRequests is therefore not modified while it is being
				// enumerated.
				foreach ( var e in _postponedRequests.Values )
				{
					foreach ( var cid in e.CidList )
					{
						if ( e.Table == ListId.Positions )
						{
							RefreshPositions(cid.CalculationEntityId, cid.Handler, null, false);
						}
						else if ( e.Table == ListId.Orders )
						{
							// A non-null entity id means the call came through the account-id
							// overload with client 0; otherwise the stored client id is replayed.
							if (cid.CalculationEntityId != null)
							{
								RefreshOrdersList(cid.CalculationEntityId, cid.Handler, null, false, false);
							}
							else
							{
								RefreshOrdersList(cid.ClientId, cid.Handler, null, false);
							}
						}
						else if ( e.Table == ListId.NetPositions )
						{
							RefreshNetPositions(cid.CalculationEntityId, cid.Handler, false);
						}
						else if ( e.Table == ListId.NettingDetails )
						{
							// Netting details keep their SkipCallingEventHandler flag. This lets a
							// postponed netting refresh made from RefreshPositions stay silent on
							// replay.
							RefreshNettingDetails(cid.CalculationEntityId, cid.Handler, cid.SkipCallingEventHandler);
						}
					}
				}

				_postponedRequests.Clear();
				_postponedRequests = null;
			}
		}

		/// <summary>
		/// -1 matches every client. An entry matches when its entity id is empty, when no account
		/// is given, or when the account belongs to the entity. Matching entries get the 300 ms
		/// delay so the next timer tick re-requests them. The method returns false only when the
		/// table does not exist.
		/// </summary>
		private bool InternalScheduleRefreshNetPositionsList(int clientId, string accountId)
		{
			if (_netPositions == null)
			{
				return false;
			}

			foreach (var e in _netPositions.Values)
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (string.IsNullOrEmpty(e.CalculationEntityId) ||
						string.IsNullOrEmpty(accountId) ||
						_clientInformation.IsAccountInCalculationEntity(e.CalculationEntityId, accountId))
					{
						e.AutomaticUpdateAfter = NetPositionsCacheMinUpdateDelay;
					}
				}
			}

			return true;
		}

		private bool InternalScheduleRefreshPositionsList ( int clientId, string accountId )
		{
			if ( _positions == null )
			{
				return false;
			}

			foreach ( var e in _positions.Values )
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (string.IsNullOrEmpty(e.CalculationEntityId) ||
						string.IsNullOrEmpty(accountId) ||
						_clientInformation.IsAccountInCalculationEntity(e.CalculationEntityId, accountId))
					{
						e.AutomaticUpdateAfter = PositionsCacheMinUpdateDelay;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Besides the named client, entries of the top client also match because the top client's
		/// list covers sub-client orders. The account is compared case-insensitively with the
		/// entry's entity id rather than by membership. Example: accountId "A1" matches an entry
		/// whose entity id is "a1" or empty.
		/// </summary>
		private bool InternalScheduleRefreshOrdersList(int clientId, string accountId)
		{
			if (_orders == null)
			{
				return false;
			}

			foreach (CacheElement<OrderInfoList> e in _orders.Values)
			{
				// check client id also to TopClientId, this is not an error
				if (clientId == -1 || clientId == e.ClientId || this.TopClientId == e.ClientId)
				{
					if (string.IsNullOrEmpty(e.CalculationEntityId) ||
						string.IsNullOrEmpty(accountId) ||
						string.Compare(e.CalculationEntityId, accountId, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						e.AutomaticUpdateAfter = OrdersCacheMinUpdateDelay;
					}
				}
			}

			return true;
		}

		private bool InternalScheduleRefreshNettingDetailsList(int clientId, string accountId)
		{
			if (_nettingDetails == null)
			{
				return false;
			}

			foreach (var e in _nettingDetails.Values)
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (string.IsNullOrEmpty(e.CalculationEntityId) ||
						string.IsNullOrEmpty(accountId) ||
						_clientInformation.IsAccountInCalculationEntity(e.CalculationEntityId, accountId))
					{
						e.AutomaticUpdateAfter = NettingDetailsCacheMinUpdateDelay;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Both the client info and the account list must have arrived; CleanUpCache resets both
		/// flags.
		/// </summary>
		public bool IsInitialized ()
		{
			return (
						_clientDataReceived == true &&
						_accountListReceived == true
				   );
		}

		public bool UnsubscribeAll ( object sender )
		{
			// If the Object is disposed, there is no need to respond
			if ( IsDisposed == true )
			{
				return true;
			}

			// CheckThread is used instead of CheckState, to avoid it being called on a disposed Object
			CheckThread();

			// Removes the sender's handlers from the four position and order tables; the helpers
			// receive the dictionaries even when they are still null.
			_netPositionCacheElementHelper.UnsubscribeSenderFromCacheElements(_netPositions, sender);
			_positionCacheElementHelper.UnsubscribeSenderFromCacheElements(_positions, sender);
			_nettingDetailsCacheElementHelper.UnsubscribeSenderFromCacheElements(_nettingDetails, sender);
			_orderCacheElementHelper.UnsubscribeSenderFromCacheElements(_orders, sender);

			return true;
		}


		// ///////////////////////////////////////////////////////////////
		// API
		//

		#region IPositionsAndOrdersCache Members

		#region IPositionsAndOrdersCache.NetPositionsList API

		public CacheResult RefreshNetPositionsList(int clientId, EventHandler<CacheUpdatedEventArgs> handler)
		{
			// Account.None plus a client id asks for that client's entity id as a whole.
			return RefreshNetPositionsList(Account.None, handler, false, clientId);
		}

		public CacheResult RefreshNetPositionsList(string accountId, EventHandler<CacheUpdatedEventArgs> handler, bool skipRefresh = false, int clientId = -1)
		{
			return RefreshNetPositionsList(_clientInformation.GetAccount(accountId), handler, skipRefresh, clientId);
		}

		/// <summary>
		/// RequestCalculationEntityIdForAccount may call back at once or later. When the callback
		/// runs before the call returns, its result is returned. When it runs later, UpdateCall is
		/// returned and the later result is not seen by this caller. A false return from the
		/// request gives CommandError.
		/// </summary>
		public CacheResult RefreshNetPositionsList(Account account, EventHandler<CacheUpdatedEventArgs> handler, bool skipRefresh = false, int clientId = -1)
		{
			CacheResult cacheResult = CacheResult.UpdateCall;

			bool res = _clientInformation.RequestCalculationEntityIdForAccount(
							account,
							delegate (object _, EventArgs<string> args)
							{
								cacheResult = RefreshNetPositions(args.Value, handler, skipRefresh);
							},
							clientId);

			if (res == false)
			{
				return CacheResult.CommandError;
			}

			return cacheResult;
		}

		/// <summary>
		/// Serves net positions for one entity from cache when the entry is fresh, or when
		/// skipRefresh is set for the top client; otherwise it sends a request. Before
		/// initialization the call is postponed. Requests for other clients never skip refreshing.
		/// </summary>
		private CacheResult RefreshNetPositions(string calculationEntityId, EventHandler<CacheUpdatedEventArgs> handler, bool skipRefresh = false)
		{
			CheckState();

			if (String.IsNullOrEmpty(calculationEntityId) == true)
			{
				return CacheResult.CommandError;
			}

			if (IsInitialized() == false)
			{
				// The call is buffered.

				// Once the cache receives the LOGIN_020-Message, all postponed calls get re-sent, and we can continue in a standard way.

				CacheInputData<CacheUpdatedEventArgs> cid = new CacheInputData<CacheUpdatedEventArgs>(0, calculationEntityId, handler, false, false);
				return PostponeRequest(cid, ListId.NetPositions);
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return CacheResult.RequestRejected;
			}
			///
			/// Check cache
			///

			if ( _netPositions == null )
			{
				_netPositions = new Dictionary<string, CacheElement<NetPositionInfoList>>();
			}

			Client client = _clientInformation.GetClientFromCalculationEntityId(calculationEntityId);
			if (client == null)
			{
				return CacheResult.CommandError;
			}

			if (client.ClientId != this.TopClientId)
			{
				skipRefresh = false;
			}

			CacheElement<NetPositionInfoList> e;
			bool found = TryGetNetPositionCacheElement(calculationEntityId, out e);
			if (found == true && e != null )
			{
				// Fresh or skipped entries are served without a new request. A skipRefresh call
				// leaves AutomaticUpdateAfter unchanged, so it does not extend the entry's
				// lifetime.
				if ( ( skipRefresh == true ) || ( _netPositionCacheElementHelper.IsDataValid( e, ( _alwaysReceiveEvents ? NetPositionsCacheUpdateAfter_Long : NetPositionsCacheUpdateAfter_Short ) ) == true ) )
				{
					if (HasAccessToId(calculationEntityId) == false)
					{
						return CacheResult.RequestRejected;
					}

					if (skipRefresh == false)
					{
						e.AutomaticUpdateAfter = _alwaysReceiveEvents ? NetPositionsCacheUpdateAfter_Long : NetPositionsCacheUpdateAfter_Short;
					}

					if ( handler != null )
					{
						// The handler is subscribed for later updates and also called immediately
						// with dataAlreadyCached true. It therefore sees cached data now and
						// server data later.
						_netPositionCacheElementHelper.SubscribeHandleToCacheElement(new CacheInputData<CacheUpdatedEventArgs>( 0, calculationEntityId, handler, true, false ), e);
						handler( this, MakeCacheUpdatedEventArgs(e, true) );
					}

					return CacheResult.CachedAndUpToDate;
				}
			}

			/// Either not in Cache or too old
			///
			return InternalRefreshNetPositions(new CacheInputData<CacheUpdatedEventArgs>(0, calculationEntityId, handler, false, false));
		}

		public NetPositionInfoList GetNetPositionInfoList ( int clientId , string symbol , InstrumentTypes type , out int errorCode )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			// Every overload returns null with errorCode 0 when there is no client information.
			// The account overload resolves the account before the entity id.
			return GetNetPositionInfoList ( Account.None, symbol, type, out errorCode, clientId ) ; 
		}

		public NetPositionInfoList GetNetPositionInfoList ( string accountId , string symbol , InstrumentTypes type , out int errorCode , int clientId = -1 )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			return GetNetPositionInfoList ( _clientInformation.GetAccount(accountId), symbol, type, out errorCode, clientId ) ; 
		}

		public NetPositionInfoList GetNetPositionInfoList ( Account account , string symbol , InstrumentTypes type , out int errorCode , int clientId = -1 )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId ( account , clientId ) ;

			return InternalGetNetPositionsList ( calculationEntityId , symbol , type , out errorCode ) ;
		}

		public bool UnsubscribeNetPositionsListUpdated ( EventHandler<CacheUpdatedEventArgs> handler )
		{
			CheckState();

			// Removes the handler from every net-positions entry; the dictionary may still be
			// null.
			return _netPositionCacheElementHelper.UnsubscribeHandlerFromCacheElements ( _netPositions , handler ) ;
		}

		#endregion

		#region IPositionsAndOrdersCache.PositionsList API

		/// <summary>
		/// Both convenience overloads end in the Account overload, where the entity id is resolved
		/// asynchronously the same way as for net positions.
		/// </summary>
		public CacheResult RefreshPositionsList(int clientId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false)
		{
			return RefreshPositionsList(Account.None, handler, lookAhead, skipSend, clientId);
		}

		public CacheResult RefreshPositionsList(string accountId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false, int clientId = -1)
		{
			return RefreshPositionsList(_clientInformation.GetAccount(accountId), handler, lookAhead, skipSend, clientId);
		}

		public CacheResult RefreshPositionsList(Account account, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false, int clientId = -1)
		{
			CacheResult cacheResult = CacheResult.UpdateCall;

			bool res = _clientInformation.RequestCalculationEntityIdForAccount(
							account,
							delegate (object _, EventArgs<string> args)
							{
								cacheResult = RefreshPositions(args.Value, handler, lookAhead, skipSend);
							},
							clientId);

			if (res == false)
			{
				return CacheResult.CommandError;
			}

			return cacheResult;
		}

		/// <summary>
		/// Serves open positions for an entity from cache or requests them. Netting details for the
		/// original entity are refreshed first without calling the handler, so
		/// InternalGetPositionsList can apply them. The entity is then mapped through
		/// MapToClientIfNeeded, so plain accounts share their client's positions entry.
		/// </summary>
		private CacheResult RefreshPositions(string calculationEntityId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false)
		{
			CheckState();

			if (String.IsNullOrEmpty(calculationEntityId) == true)
			{
				return CacheResult.CommandError;
			}

			if ( IsInitialized() == false )
			{
				// The call is buffered.

				// Once the cache receives the LOGIN_020-Message, all postponed calls get re-sent, and we can continue in a standard way.

				CacheInputData<CacheUpdatedEventArgs> cid = new CacheInputData<CacheUpdatedEventArgs>(0, calculationEntityId, handler, skipSend, false);
				return PostponeRequest(cid, ListId.Positions);
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return CacheResult.RequestRejected;
			}

			// skipCallingEventHandler is true here, so the handler is subscribed to netting
			// updates but not called for cached netting data; the positions result below is what
			// the caller receives.
			RefreshNettingDetails(calculationEntityId, handler, true);

			calculationEntityId=this.MapToClientIfNeeded(calculationEntityId);

			///
			/// Check cache
			///

			if ( _positions == null )
			{
				_positions = new Dictionary<string, CacheElement<PositionInfoList>>();
			}

			CacheInputData<CacheUpdatedEventArgs> cacheInput = new CacheInputData<CacheUpdatedEventArgs>(0, calculationEntityId, handler, skipSend, false);

			CacheElement<PositionInfoList> e;
			bool found = TryGetPositionCacheElement(calculationEntityId, out e);
			// DataReceived 0 marks data invalidated by Invalidate* or never received, and such
			// entries always go to the server.
			if (found == true && e != null && e.DataReceived != 0)
			{
				if (_positionCacheElementHelper.IsDataValid(e, (_alwaysReceiveEvents ? PositionsCacheUpdateAfter_Long : PositionsCacheUpdateAfter_Short)) == true)
				{
					return UsePositionCacheElement(e, cacheInput);
				}

				// look ahead check for fill callback from trading
				if ( lookAhead != null )
				{
					// A stale entry can still be served when look-ahead data matches. Example:
					// lookAhead.PositionId 42 with an entry holding position 42 serves the cache;
					// if 42 is absent, a request is sent. A look-ahead with neither id nor account
					// serves the stale entry unconditionally.
					if ( lookAhead.PositionId != 0 || string.IsNullOrEmpty( lookAhead.AccountId ) == false )
					{
						IEnumerable< PositionInfo > list = e.Data;
						if ( lookAhead.PositionId != 0 )
						{
							list = list.Where ( p => p.PositionId == lookAhead.PositionId ) ;
						}
						if ( string.IsNullOrEmpty ( lookAhead.AccountId ) == false )
						{
							list = list.Where ( p => String.Compare ( p.Account , lookAhead.AccountId , StringComparison.OrdinalIgnoreCase ) == 0  ) ;
						}
						if ( list.Any() )
						{
							return UsePositionCacheElement ( e , cacheInput ) ;
						}
					}
					else
					{
						return UsePositionCacheElement(e, cacheInput);
					}
				}
			}

			/// Either not in Cache or too old
			///
			return InternalRefreshPositionsList(cacheInput);
		}

		/// <summary>
		/// Null with errorCode 0 when there is no client information; otherwise the account and
		/// client id resolve to an entity id and the cached list is filtered.
		/// </summary>
		public PositionInfoList GetPositionInfoList ( int clientId , string symbol , InstrumentTypes type , out int errorCode )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			return GetPositionInfoList ( Account.None, symbol, type, out errorCode, clientId ) ; 
		}

		public PositionInfoList GetPositionInfoList ( string accountId , string symbol , InstrumentTypes type , out int errorCode , int clientId = -1 )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			return GetPositionInfoList ( _clientInformation.GetAccount(accountId), symbol, type, out errorCode, clientId ) ; 
		}

		public PositionInfoList GetPositionInfoList ( Account account , string symbol , InstrumentTypes type , out int errorCode , int clientId = -1 )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId ( account , clientId ) ;

			return InternalGetPositionsList ( calculationEntityId , symbol , type, 0, 0, out errorCode ) ; 
		}

		/// <summary>
		/// Returns the position only when exactly one cached row matches; zero or several matches
		/// return null. byPassIntradayNetting is passed through to the netting adjustment in
		/// InternalGetPositionsList.
		/// </summary>
		public PositionInfo GetPositionInfo(int positionId, int clientId, out int errorCode, bool byPassIntradayNetting = false)
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId(Account.None, clientId);

			PositionInfoList list = InternalGetPositionsList ( calculationEntityId , "" , 0 , 0, positionId, out errorCode, byPassIntradayNetting ) ;
			if (list == null || list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		public PositionInfo GetPositionInfo(int positionId, string accountId, out int errorCode, bool byPassIntradayNetting = false)
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			// -1 as client id lets GetCalculationEntityId derive the entity from the account
			// alone.
			string calculationEntityId = _clientInformation.GetCalculationEntityId(_clientInformation.GetAccount(accountId), -1);

			PositionInfoList list = InternalGetPositionsList ( calculationEntityId , "" , 0 , 0, positionId, out errorCode, byPassIntradayNetting ) ;
			if (list == null || list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		/// <summary>
		/// Finds the single position opened by the given source order; like GetPositionInfo, more
		/// than one match returns null.
		/// </summary>
		public PositionInfo GetRelatedPositionInfo(int sourceOrderId, int clientId, out int errorCode)
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId(Account.None, clientId);

			PositionInfoList list = InternalGetPositionsList ( calculationEntityId , "" , 0 , sourceOrderId, 0, out errorCode ) ;
			if (list == null || list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		public PositionInfo GetRelatedPositionInfo(int sourceOrderId, string accountId, out int errorCode)
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId(_clientInformation.GetAccount(accountId), -1);

			PositionInfoList list = InternalGetPositionsList ( calculationEntityId , "" , 0 , sourceOrderId, 0, out errorCode ) ;
			if (list == null || list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		public bool UnsubscribePositionsListUpdated ( EventHandler<CacheUpdatedEventArgs> handler )
		{
			CheckState();

			// Removes the handler from every positions entry; netting subscriptions made by
			// RefreshPositions are removed separately through
			// UnsubscribeNettingDetailsListUpdated.
			return _positionCacheElementHelper.UnsubscribeHandlerFromCacheElements ( _positions , handler ) ;
		}

		#endregion

		#region IPositionsAndOrdersCache.NettingDetailsList API

		/// <summary>
		/// Same asynchronous entity-id resolution as RefreshNetPositionsList; a late callback
		/// result is not returned to the caller.
		/// </summary>
		public CacheResult RefreshNettingDetailsList(Account account, EventHandler<CacheUpdatedEventArgs> handler, int clientId = -1)
		{
			CacheResult cacheResult = CacheResult.UpdateCall;

			bool res = _clientInformation.RequestCalculationEntityIdForAccount(
							account,
							delegate (object _, EventArgs<string> args)
							{
								cacheResult = RefreshNettingDetails(args.Value, handler);
							},
							clientId);

			if (res == false)
			{
				return CacheResult.CommandError;
			}

			return cacheResult;
		}

		private CacheResult RefreshNettingDetails(string calculationEntityId, EventHandler<CacheUpdatedEventArgs> handler, bool skipCallingEventHandler = false)
		{
			CheckState();

			if (String.IsNullOrEmpty(calculationEntityId) == true)
			{
				return CacheResult.CommandError;
			}

			// The input is built before the initialization check, so a postponed request keeps
			// skipCallingEventHandler and MaintainCache replays it with that flag.
			CacheInputData<CacheUpdatedEventArgs> cid = new CacheInputData<CacheUpdatedEventArgs>(0, calculationEntityId, handler, false, skipCallingEventHandler);

			if ( IsInitialized() == false )
			{
				// The call is buffered.

				// Once the cache receives the LOGIN_020-Message, all postponed calls get re-sent, and we can continue in a standard way.

				return PostponeRequest(cid, ListId.NettingDetails);
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return CacheResult.RequestRejected;
			}

			///
			/// Check cache
			///

			if (_nettingDetails == null )
			{
				_nettingDetails = new Dictionary<string, CacheElement<NettingDetailsList>>();
			}

			CacheElement<NettingDetailsList> e;
			bool found = TryGetNettingDetailsCacheElement(calculationEntityId, out e);
			if (found == true && e != null && e.DataReceived != 0)
			{
				if ( _nettingDetailsCacheElementHelper.IsDataValid( e, ( _alwaysReceiveEvents ? NettingDetailsCacheUpdateAfter_Long : NettingDetailsCacheUpdateAfter_Short ) ) == true )
				{
					if (HasAccessToId(calculationEntityId) == false)
					{
						return CacheResult.RequestRejected;
					}

					// Serving cached data extends the entry's due time to the active update
					// interval.
					e.AutomaticUpdateAfter = _alwaysReceiveEvents ? NettingDetailsCacheUpdateAfter_Long : NettingDetailsCacheUpdateAfter_Short;

					if ( handler != null )
					{
						_nettingDetailsCacheElementHelper.SubscribeHandleToCacheElement(cid, e);
						if (skipCallingEventHandler == false)
						{
							handler(this, MakeCacheUpdatedEventArgs(e, true));
						}
					}

					return CacheResult.CachedAndUpToDate;
				}
			}

			/// Either not in Cache or too old
			///

			return InternalRefreshNettingDetails(cid);
		}

		/// <summary>
		/// Null with errorCode 0 when there is no client information; otherwise the result is the
		/// cached list for the resolved entity id.
		/// </summary>
		public NettingDetailsList GetNettingDetailsList ( Account account , out int errorCode, int clientId = -1 )
		{
			if ( _clientInformation == null )
			{
				errorCode = 0;
				return null;
			}

			string calculationEntityId = _clientInformation.GetCalculationEntityId ( account , clientId ) ;

			return InternalGetNettingDetailsList ( calculationEntityId , out errorCode ) ;
		}

		public bool UnsubscribeNettingDetailsListUpdated ( EventHandler<CacheUpdatedEventArgs> handler )
		{
			CheckState();

			return _nettingDetailsCacheElementHelper.UnsubscribeHandlerFromCacheElements ( _nettingDetails , handler ) ;
		}

		#endregion

		#region IPositionsAndOrdersCache.OrdersList API

		/// <summary>
		/// Orders are cached per client. The method serves the client's own entry when it is fresh,
		/// when skipRefresh is set, or when look-ahead matches. Otherwise it tries the top client's
		/// entry the same way, without skipRefresh, because that list also holds sub-client orders.
		/// If neither can be used, a request is sent for the requested client.
		/// </summary>
		private CacheResult RefreshOrdersList(int clientId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead, bool skipSend, bool skipRefresh)
		{
			CheckState();

			CacheInputData<CacheUpdatedEventArgs> cid = new CacheInputData<CacheUpdatedEventArgs>(clientId, null, handler, skipSend, false);

			if (IsInitialized() == false )
			{
				// The call is buffered.

				// Once the cache receives the LOGIN_020-Message, all postponed calls get re-sent, and we can continue in a standard way.

				return PostponeRequest(cid, ListId.Orders);
			}

			if (HasAccessToClientId(clientId) == false)
			{
				return CacheResult.RequestRejected;
			}

			///
			/// Check cache
			///

			if (_orders == null )
			{
				_orders = new Dictionary<int, CacheElement<OrderInfoList>>();
			}

			// The order-links dictionary is created here because TreatMessage stores multi-leg
			// entries only when it exists.
			if (_orderLinks == null)
			{
				_orderLinks = new Dictionary<int, CacheElement<MultiLegOrderInfoList>>();
			}

			CacheElement<OrderInfoList> e;
			bool found = TryGetOrderCacheElement(clientId, out e);
			if (found == true && e != null && e.DataReceived != 0)
			{
				if (skipRefresh == true || _orderCacheElementHelper.IsDataValid(e, (_alwaysReceiveEvents ? OrdersCacheUpdateAfter_Long : OrdersCacheUpdateAfter_Short)) == true)
				{
					return UseOrderCacheElement(e, clientId, cid, skipRefresh);
				}

				// check the look ahead parameterization.
				if ( lookAhead != null )
				{
					// Example: lookAhead.OrderId 9001 with order 9001 present in a stale entry
					// serves the cache; a look-ahead with neither id nor account serves the stale
					// entry outright.
					if ( lookAhead.OrderId != 0 || string.IsNullOrEmpty( lookAhead.AccountId ) == false )
					{
						IEnumerable<OrderInfo> list = e.Data ;

						if ( lookAhead.OrderId != 0 )
						{
							list = list.Where ( o => o.OrderId == lookAhead.OrderId ) ;
						}
						if ( string.IsNullOrEmpty(lookAhead.AccountId) == false )
						{
							list = list.Where ( o => string.Compare ( o.Account , lookAhead.AccountId , StringComparison.OrdinalIgnoreCase ) == 0 ) ;
						}
						if ( list.Any() )
						{
							return UseOrderCacheElement ( e , clientId , cid ) ;
						}
					}
					else
					{
						return UseOrderCacheElement(e, clientId, cid);
					}
				}
			}

			if (clientId != this.TopClientId)
			{
				// no (do not have foccussed) data for a client, but top client data might do

				found = TryGetOrderCacheElement(this.TopClientId, out e);
				if (found == true && e != null && e.DataReceived != 0)
				{
					if (_orderCacheElementHelper.IsDataValid(e, (_alwaysReceiveEvents ? OrdersCacheUpdateAfter_Long : OrdersCacheUpdateAfter_Short)) == true)
					{
						return UseOrderCacheElement(e, this.TopClientId, cid);
					}

					// check the look ahead parameterization.
					if (lookAhead != null)
					{
						if (lookAhead.OrderId != 0 || string.IsNullOrEmpty(lookAhead.AccountId) == false)
						{
							IEnumerable<OrderInfo> list = e.Data;

							if (lookAhead.OrderId != 0)
							{
								list = list.Where(o => o.OrderId == lookAhead.OrderId);
							}
							if (string.IsNullOrEmpty(lookAhead.AccountId) == false)
							{
								list = list.Where(o => string.Compare(o.Account, lookAhead.AccountId, StringComparison.OrdinalIgnoreCase) == 0);
							}
							if (list.Any())
							{
								return UseOrderCacheElement(e, this.TopClientId, cid);
							}
						}
						else
						{
							return UseOrderCacheElement(e, this.TopClientId, cid);
						}
					}
				}
			}

			/// Either not in Cache or too old
			///
			return InternalRefreshOrdersList(cid);
		}

		/// <summary>
		/// Public entry that never skips refreshing.
		/// </summary>
		public CacheResult RefreshOrdersList(int clientId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false)
		{
			return RefreshOrdersList(clientId, handler, lookAhead, skipSend, false);
		}

		/// <summary>
		/// An empty account means the top client. Otherwise the account is postponed by id before
		/// initialization, checked for access, and mapped to its client through GetClientId.
		/// skipRefresh survives only when that client is the top client.
		/// </summary>
		public CacheResult RefreshOrdersList(string accountId, EventHandler<CacheUpdatedEventArgs> handler, CacheLookAheadData lookAhead = null, bool skipSend = false, bool skipRefresh = false)
		{
			CheckState();

			if (String.IsNullOrEmpty(accountId) == true)
			{
				return RefreshOrdersList(TopClientId, handler, lookAhead, skipSend, false);
			}

			if (IsInitialized() == false )
			{
				// The call is buffered.

				// Once the cache receives the LOGIN_020-Message, all postponed calls get re-sent, and we can continue in a standard way.

				CacheInputData<CacheUpdatedEventArgs> cid = new CacheInputData<CacheUpdatedEventArgs>(0, accountId, handler, skipSend, false);
				return PostponeRequest(cid, ListId.Orders);
			}

			if (HasAccessToId(accountId) == false)
			{
				return CacheResult.RequestRejected;
			}

			int clientId = GetClientId(accountId);

			if (clientId != this.TopClientId)
			{
				skipRefresh = false;
			}

			///
			/// Redirect the call to RefreshOrdersList(clientId)
			return RefreshOrdersList(clientId, handler, lookAhead, skipSend, skipRefresh);
		}

		/// <summary>
		/// The two GetOrderInfoList overloads and the two GetRelatedOrderInfoList overloads are
		/// thin wrappers over the two InternalGetOrdersList variants; related lookups filter by
		/// RelatedPositionId.
		/// </summary>
		public OrderInfoList GetOrderInfoList(int clientId, bool multiHierarchical, string symbol, InstrumentTypes type)
		{
			return InternalGetOrdersList(clientId, multiHierarchical , symbol, type, 0, 0);
		}

		public OrderInfoList GetOrderInfoList(string accountId, string symbol, InstrumentTypes type)
		{
			return InternalGetOrdersList(accountId, symbol, type, 0, 0);
		}

		public OrderInfoList GetRelatedOrderInfoList(int positionId, int clientId, bool multiHierarchical)
		{
			return InternalGetOrdersList(clientId, multiHierarchical, "", 0, 0, positionId);
		}

		public OrderInfoList GetRelatedOrderInfoList(int positionId, string accountId)
		{
			return InternalGetOrdersList(accountId, "", 0, 0, positionId);
		}

		/// <summary>
		/// Returns the order only when exactly one row matches the id; a null symbol and type 0
		/// apply no further filter.
		/// </summary>
		public OrderInfo GetOrderInfo ( int orderId , int clientId , bool multiHierarchical )
		{
			OrderInfoList list = InternalGetOrdersList ( clientId , multiHierarchical , null , 0 , orderId, 0 ) ;

			if ( list == null || list.Count != 1 )
			{
				return null ;
			}

			return list[0] ;
		}

		public OrderInfo GetOrderInfo(int orderId, string accountId)
		{
			OrderInfoList list = InternalGetOrdersList(accountId, null, 0, orderId, 0);

			if (list == null || list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		/// <summary>
		/// Chooses between the client's own link entry and the top client's one. The top entry is
		/// used when the own entry is missing or empty, or when both have data and the top's
		/// TicksSince value is smaller. Example: 1000 for the top entry and 5000 for its own entry
		/// picks the top entry.
		/// </summary>
		public MultiLegOrderInfo GetMultiLegOrderInfo(int linkId, int clientId)
		{
			if (_orderLinks == null || _orderLinks.Count == 0)
			{
				return null;
			}

			if (HasAccessToClientId(clientId) == false)
			{
				return null ;
			}
			CacheElement<MultiLegOrderInfoList> e;
			bool foundA  = this.TryGetOrderLinksCacheElement(clientId, out e);

			CacheElement<MultiLegOrderInfoList> top;
			bool foundB = this.TryGetOrderLinksCacheElement(this.TopClientId, out top);

			if (foundA == false || e == null || e.Data == null
				|| (foundB == true && top != null && top.Data != null && TicksSince(top.DataReceived) < TicksSince(e.DataReceived)))
			{
				e = top;
			}

			if (e == null || e.Data == null)
			{
				return null;
			}

			// Returns the first link with the id, or null when none matches.
			return e.Data.FirstOrDefault(mloi => mloi.LinkId == linkId);
		}

		public bool UnsubscribeOrdersListUpdated ( EventHandler<CacheUpdatedEventArgs> handler )
		{
			CheckState();

			return _orderCacheElementHelper.UnsubscribeHandlerFromCacheElements ( _orders , handler ) ;
		}

		#endregion

		#endregion

		/// <summary>
		/// -1 covers every entry without an access check; a specific client needs access. Entries
		/// are zeroed rather than removed, so subscriptions survive. RefreshPositions,
		/// RefreshNettingDetails and RefreshOrdersList never serve an entry whose DataReceived is
		/// 0.
		/// </summary>
		private bool InvalidateNetPositionsList(int clientId)
		{
			if (clientId != -1 && HasAccessToClientId(clientId) == false)
			{
				return false;
			}

			if (_netPositions == null)
			{
				return true;
			}

			foreach (var e in _netPositions.Values)
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (e.DataReceived != 0)
					{
						e.DataReceived = 0;
					}
				}
			}

			return true;
		}

		private bool InvalidatePositionsList(int clientId)
		{
			if (clientId != -1 && HasAccessToClientId(clientId) == false)
			{
				return false;
			}

			if (_positions == null)
			{
				return true;
			}

			foreach (var e in _positions.Values)
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (e.DataReceived != 0)
					{
						e.DataReceived = 0;
					}
				}
			}

			return true;
		}

		private bool InvalidateNettingDetailsList(int clientId)
		{
			if (clientId != -1 && HasAccessToClientId(clientId) == false)
			{
				return false;
			}

			if (_nettingDetails == null)
			{
				return true;
			}

			foreach (var e in _nettingDetails.Values)
			{
				if (clientId == -1 || clientId == e.ClientId)
				{
					if (e.DataReceived != 0)
					{
						e.DataReceived = 0;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// As for the position tables, except that top-client entries are also invalidated, since
		/// their list covers the named client's orders.
		/// </summary>
		private bool InvalidateOrdersList(int clientId)
		{
			if (clientId != -1 && HasAccessToClientId(clientId) == false)
			{
				return false;
			}

			if (_orders == null)
			{
				return true;
			}

			foreach (var e in _orders.Values)
			{
				// check client id also to TopClientId, this is not an error
				if (clientId == -1 || clientId == e.ClientId || this.TopClientId == e.ClientId)
				{
					if (e.DataReceived != 0)
					{
						e.DataReceived = 0;
					}
				}
			}

			return true;
		}


		// ///////////////////////////////////////////////////////////////
		// TIMER SUPPORT
		//

		private void Timer_Elapsed ( object sender , System.Timers.ElapsedEventArgs args )
		{
			// Runs on the synchronizing object; when not initialized a tick does nothing, which
			// also stops replays of postponed requests.
			if ( IsInitialized() == true )
			{
				MaintainCache();
			}
		}


		// ///////////////////////////////////////////////////////////////
		// EXTERNAL EVENTS
		//

		public override void TreatLogInCompleted()
		{
			// Only a standard login re-reads accounts and clients. Every entry in the four
			// position and order tables is then given the 300 ms delay, so cached data is
			// refetched after reconnecting.
			if ( Connection.IsLoggedInStandard == false )
			{
				return;
			}

			if ( _clientInformation != null )
			{
				_clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
				_clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);

				// schedule updates
				this.InternalScheduleRefreshNettingDetailsList(-1, null);
				this.InternalScheduleRefreshNetPositionsList(-1, null);
				this.InternalScheduleRefreshPositionsList(-1, null);
				this.InternalScheduleRefreshOrdersList(-1, null);
			}
		}

		public override void TreatDisconnected()
		{
			if ( IsDisposed )
			{
				return;
			}

			// Stops maintenance and zeroes DataReceived on all entries, but keeps entries,
			// subscriptions and the received flags. After reconnect, TreatLogInCompleted schedules
			// refetches for them.
			StopTimer () ;
			InvalidateCache(null);
		}

		private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
		{
			if ( _clientInformation == null || _clientInformation.ClientInfo == null )
			{
				return;
			}

			// Partner and primary-broker logins resolve per-account clients; a trial-investor
			// login sets _isNonTrial false, which changes MapToClientIfNeeded for trial accounts.
			ClientTypes clientType = _clientInformation.ClientInfo.ClientType;

			_isPartner = ( clientType == ClientTypes.Partner || clientType == ClientTypes.PrimaryBroker );

			_isNonTrial = (clientType != ClientTypes.TrialInvestor);

			_alwaysReceiveEvents = false;

			_clientDataReceived = true;

			// MaintainCache runs immediately so postponed calls are replayed without waiting one
			// timer period; the timer is then started for later ticks.
			if (IsInitialized() == true)
			{
				MaintainCache();
				StartTimer();
			}
		}

		private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
		{
			if ( _clientInformation == null || _clientInformation.Accounts == null )
			{
				return;
			}

			// Whichever of the two callbacks completes the pair triggers the first MaintainCache
			// and StartTimer.
			_accountListReceived = true;

			if (IsInitialized() == true)
			{
				MaintainCache();
				StartTimer();
			}
		}

		// ///////////////////////////////////////////////////////////////
		// TRADE INFO
		//
		private void TradeInfo_TradeInfoUpdated(object sender, TradeInfoUpdatedEventArgs e)
		{
			// Trades arriving before initialization are ignored because client resolution and
			// scheduling need the account data.
			CheckState();

			if (IsInitialized() == false)
			{
				return;
			}


			if (e.Data != null && e.Data.Count > 0)
			{
				TradeInfoList trades = e.Data;

				foreach (TradeInfo info in trades)
				{
					int clientId = this.GetClientId(info.AccountId);

					InternalScheduleRefreshNettingDetailsList(clientId, info.AccountId);
					InternalScheduleRefreshNetPositionsList(clientId, info.AccountId);
					InternalScheduleRefreshPositionsList(clientId, info.AccountId);
					// Orders are rescheduled only for trades that carry a source order id other
					// than 0 or -1; position tables are rescheduled for every trade.
					if (info.SourceOrderId != 0 && info.SourceOrderId != -1)
					{
						InternalScheduleRefreshOrdersList(clientId, info.AccountId);
					}
				}
			}
		}

		// ///////////////////////////////////////////////////////////////
		// NOTIFICATIONS
		//

		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			// These three reply types are routed to TreatMessage; any other type is declined.
			switch (type)
			{
				case MessageTypes.OpenOrdersList:
				case MessageTypes.MultiLegOpenOrdersList:
				case MessageTypes.MSG_TR_POSITIONTABLE_REQUEST:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Parses a server reply and stores it in the matching cache entry. It returns false when
		/// the message is not for this cache, cannot be read, or targets an entry that does not
		/// exist. It returns true when the message was consumed, including server errors and frames
		/// that only add to a partial table.
		/// </summary>
		public override bool TreatMessage(MitsMessage message)
		{
			if (!IsMessageTypeSupported(message.Type))
			{
				return false;
			}

			if (Connection != null && !Connection.IsLoggedIn)
			{
				return false;
			}

			// The body is rewound so reading starts at the frame start regardless of what read it
			// before.
			message.Body.Position = 0;

			if (Log.IsDebugEnabled)
			{
				Log.DebugFormat("PositionsAndOrderCache msg: Type={0} Length={1} ", message.Type, message.Length);
			}

			/// Handle messages
			///

			bool fullFrame = true;
			int clientId = 0;

			// Both order reply types start with a client id; position replies start with a list
			// type byte instead.
			if (message.Type == MessageTypes.OpenOrdersList || message.Type == MessageTypes.MultiLegOpenOrdersList)
			{
				if ( message.Body.CanReadInt() == false )
				{
					return false ;
				}

				clientId = message.Body.ReadInt();
			}

			// A negative client id marks a partial-frame open-orders reply. Example: -17 means
			// client 17 with moreColumns/moreFrames flags and accumulation in e.Partial; a
			// positive id is a single full table.
			if ( message.Type == MessageTypes.OpenOrdersList && clientId < 0 )
			{
				fullFrame = false ;
				clientId = -clientId ;
			}

			switch (message.Type)
			{
				case MessageTypes.MultiLegOpenOrdersList:
				{
					// The cancel flag decides whether an account string follows; it is read to
					// advance past it.
					bool cancelUpdate = message.Body.ReadBoolean();
					if (cancelUpdate == false)
					{
						string specificAccountId = message.Body.ReadUnicodeString();
					}

					CacheElement<MultiLegOrderInfoList> e;
					bool found = TryGetOrderLinksCacheElement(clientId, out e);
					if (found == false || e == null)
					{
						// A reply for an unknown client creates an entry, but it is stored only if
						// RefreshOrdersList has already created the dictionary.
						e = new CacheElement<MultiLegOrderInfoList>
						{
							ClientId = clientId,
						};

						if (_orderLinks != null)
						{
							_orderLinks.Add(clientId, e);
						}
					}


					// now process the relational data

					bool dataModified = false;
					bool respondToCache = false;

					bool moreColumns = message.Body.ReadBoolean();
					bool moreFrames = message.Body.ReadBoolean();

					// Frames are merged into e.Partial; while the table is complete but moreFrames
					// is set, the partial table is kept and more data is announced.
					DataTable t = AdoHelper.ReadDataTableFromAdoFormat(e.Partial, message.Body, "MultiLegOpenOrdersList", moreColumns);

					if ((t != null) && moreFrames)
					{
						e.Partial = t;
						MoreDataExpected();
					}
					else
					{
						// The final table is sorted by LinkID, and its links are matched against
						// this client's cached orders by CreateMultiLegOrderInfoList.
						MultiLegOrderInfoList modelCollection = (t == null) ? null : CreateMultiLegOrderInfoList(new DataView(t, null, "LinkID", DataViewRowState.CurrentRows), clientId);

						dataModified = !modelCollection.AreEquivalent(e.Data);
						if (dataModified == true)
						{
							e.Data = modelCollection;
						}

						// DataReceived keeps its tick only when there is data, so a null result
						// counts as never received.
						e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
						e.RequestSend = 0;
						respondToCache = true;
						e.Partial = null;
					}


					CacheElement<OrderInfoList> cacheElementAux;
					// Link changes are announced on the client's orders entry, not on the links
					// entry, because orders are the subscribed table. The add-on event always
					// fires once the link data is complete.
					if (respondToCache == true && TryGetOrderCacheElement(clientId, out cacheElementAux))
					{
						if (dataModified == true)
						{
							_orderCacheElementHelper.RaiseCacheElementUpdated(cacheElementAux,
								MakeCacheUpdatedEventArgs(cacheElementAux.ClientId, cacheElementAux.CalculationEntityId, cacheElementAux.ErrorCode));
						}

						_orderCacheElementHelper.RaiseCacheElementUpdated_AddOn(cacheElementAux,
							MakeCacheUpdatedEventArgs(cacheElementAux.ClientId, string.Empty, cacheElementAux.ErrorCode));
					}
				}
				break;

				case MessageTypes.OpenOrdersList:
				{
					string specificAccountId = "";

					// One byte after the client id is skipped before the cancel flag and optional
					// account id are read.
					message.Body.SkipByte();

					bool cancelUpdate = message.Body.ReadBoolean();
					if (cancelUpdate == false)
					{
						specificAccountId = message.Body.ReadUnicodeString();
					}

					CacheElement<OrderInfoList> e;
					bool found = TryGetOrderCacheElement(clientId, out e);
					// Replies for clients with no requested orders entry are not consumed.
					if (found == false || e == null)
					{
						return false;
					}


					// now process the relational data

					bool dataModified = false;
					bool respondToCache = false;

					DataTable t;

					if (fullFrame == true)
					{
						t = AdoHelper.ReadDataTableFromAdoFormat(message.Body, "OpenOrdersList");

						OrderInfoList modelCollection = (t == null) ? null : CreateOrderInfoList(new DataView(t, null, "OrderID", DataViewRowState.CurrentRows), _algorithmicOrdersCache.Strategies);

						dataModified = !modelCollection.AreEquivalent(e.Data);
						if (dataModified == true)
						{
							e.Data = modelCollection;
						}

						e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
						e.RequestSend = 0;
						respondToCache = true;
					}
					else
					{
						// partial frame

						bool moreColumns = message.Body.ReadBoolean();
						bool moreFrames = message.Body.ReadBoolean();

						t = AdoHelper.ReadDataTableFromAdoFormat(e.Partial, message.Body, "OpenOrdersList", moreColumns);

						if ((t != null) && moreFrames == true)
						{
							e.Partial = t;
							MoreDataExpected();
						}
						else
						{
							OrderInfoList modelCollection = (t == null) ? null : CreateOrderInfoList(new DataView(t, null, "OrderID", DataViewRowState.CurrentRows), _algorithmicOrdersCache.Strategies);

							dataModified = !modelCollection.AreEquivalent(e.Data);
							if (dataModified == true)
							{
								e.Data = modelCollection;
							}

							e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
							e.RequestSend = 0;
							respondToCache = true;
							e.Partial = null;
						}
					}

					if (respondToCache == true )
					{
						if (dataModified == true)
						{
							_orderCacheElementHelper.RaiseCacheElementUpdated(e,
								MakeCacheUpdatedEventArgs(e.ClientId, e.CalculationEntityId, e.ErrorCode));
						}
						// Order links are re-requested after each complete orders reply, before
						// the add-on event fires, so link data follows the new orders.
						InternalRefreshOrderLinkData(e.ClientId, specificAccountId);

						_orderCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
							MakeCacheUpdatedEventArgs(e.ClientId, e.CalculationEntityId, e.ErrorCode));
					}
				}
				break;

				case MessageTypes.MSG_TR_POSITIONTABLE_REQUEST:
				{
					// Requires 1+2+4+1+1 = 9 bytes before reading the type, entity id, error code
					// and the two flags.
					if (message.Body.CanReadBytes(sizeof(byte) + 2 + sizeof(int) + 1 + 1) == false)
					{
						return false;
					}

					PositionsListType type = (PositionsListType)message.Body.ReadByte();

					string calculationEntityId = message.Body.ReadUnicodeString();

					int errorCode = message.Body.ReadInt();
					bool moreColumns = message.Body.ReadBoolean();
					bool moreData = message.Body.ReadBoolean();

					DataTable t = null;

					switch (type)
					{
						case PositionsListType.OpenPositions:
						{
							CacheElement<PositionInfoList> e;
							bool found = TryGetPositionCacheElement(calculationEntityId, out e);
							if (found == false || e == null)
							{
								return false;
							}

							// HandleServerError returns false on a nonzero error code: the entry
							// is reset and notified, and the message is consumed without reading
							// its table.
							if (HandleServerError(e, errorCode) == false)
							{
								return true;
							}


							bool dataModified = false;
							bool dataModifiedCount = false;
							bool respondToCache = false;

							// At least two more bytes must remain before the table is read;
							// otherwise the message is left unconsumed.
							if (message.Body.CanReadBytes(2) == false)
							{
								return false;
							}

							t = AdoHelper.ReadDataTableFromAdoFormat(e.Partial, message.Body, "OpenPositionsList", moreColumns);

							if ((t != null) && moreData)
							{
								e.Partial = t;
							}
							else
							{
								// The final positions table is sorted by NetPositionID before
								// models are built.
								PositionInfoList modelCollection = (t == null) ? null : CreatePositionInfoList(new DataView(t, null, "NetPositionID", DataViewRowState.CurrentRows), _algorithmicOrdersCache.Strategies);

								dataModifiedCount = DataRowCountDiffer(modelCollection, e.Data);

								dataModified = !modelCollection.AreEquivalent(e.Data);
								if (dataModified == true)
								{
									e.Data = modelCollection;
								}

								e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
								e.RequestSend = 0;
								respondToCache = true;
								e.Partial = null;
							}

							// internal event ?
							if (dataModified == true)
							{
								// A change in row count means positions were opened or closed, so
								// net positions for the same entity are re-requested if stale and
								// not pending. For all-accounts entities, the same is done for
								// each qualifying account of that client.
								if (dataModifiedCount)
								{
									CacheElement<NetPositionInfoList> e2;
									if (TryGetNetPositionCacheElement(e.CalculationEntityId, out e2) && e2 != null && e2.DataReceived != 0)
									{
										if (!_netPositionCacheElementHelper.IsDataValid(e2, (this._alwaysReceiveEvents ? NetPositionsCacheUpdateAfter_Long : NetPositionsCacheUpdateAfter_Short)) &&
											!_netPositionCacheElementHelper.IsRequestSend(e2))
										{
											InternalRefreshNetPositions(new CacheInputData<CacheUpdatedEventArgs>(0, e2.CalculationEntityId, null, false, false));
										}
									}

									PositionsRequestType prt = this.GetPositionsRequestType(e.CalculationEntityId);
									if (prt == PositionsRequestType.AllAccountsPositions &&
										_clientInformation != null &&
										_clientInformation.Accounts != null)
									{
										Client client = _clientInformation.GetClientFromCalculationEntityId(e.CalculationEntityId);
										if (client != null)
										{
											foreach (Account account in _clientInformation.Accounts)
											{
												if (account.ClientId == client.ClientId)
												{
													// Non-trial accounts, and trial accounts for which
													// IsTrialAmongNonTrialAccounts is false, are the
													// ones whose net-position entries are refreshed.
													if (account.IsTrialOnly == false ||
														this.IsTrialAmongNonTrialAccounts(account) == false)
													{
														string ceid = _clientInformation.GetCalculationEntityId(account, e.ClientId);
														if (TryGetNetPositionCacheElement(ceid, out e2) && e2 != null && e2.DataReceived != 0)
														{
															if (!_netPositionCacheElementHelper.IsDataValid(e2, (this._alwaysReceiveEvents ? NetPositionsCacheUpdateAfter_Long : NetPositionsCacheUpdateAfter_Short)) &&
																!_netPositionCacheElementHelper.IsRequestSend(e2))
															{
																InternalRefreshNetPositions(new CacheInputData<CacheUpdatedEventArgs>(0, e2.CalculationEntityId, null, false, false));
															}
														}
													}
												}
											}
										}
									}
								}

								// The Updated event fires only on changed data, while the add-on
								// event below fires on every completed reply.
								_positionCacheElementHelper.RaiseCacheElementUpdated(e,
									MakeCacheUpdatedEventArgs(e));
							}

							if (respondToCache == true)
							{
								_positionCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
									MakeCacheUpdatedEventArgs(e));
							}
						}
						break;

						case PositionsListType.NetPositions:
						{
							CacheElement<NetPositionInfoList> e;
							bool found = TryGetNetPositionCacheElement(calculationEntityId, out e);
							if (found == false || e == null)
							{
								return false;
							}

							if (HandleServerError(e, errorCode) == false)
							{
								return true;
							}


							bool dataModified = false;
							bool respondToCache = false;

							t = AdoHelper.ReadDataTableFromAdoFormat(e.Partial, message.Body, "NetPositionsList", moreColumns);

							if ((t != null) && moreData)
							{
								e.Partial = t;
							}
							else
							{
								// Net-position models carry the account id and client id resolved
								// from the reply's entity id.
								var account = _clientInformation.GetAccountFromCalculationEntityId(calculationEntityId);
								var client = _clientInformation.GetClientFromCalculationEntityId(calculationEntityId);

								NetPositionInfoList modelCollection = (t == null) ? null : CreateNetPositionInfoList(new DataView(t, null, "NetPositionID", DataViewRowState.CurrentRows), account.AccountId, client.ClientId);

								dataModified = !modelCollection.AreEquivalent(e.Data);
								if (dataModified == true)
								{
									e.Data = modelCollection;
								}

								e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
								e.RequestSend = 0;
								respondToCache = true;
								e.Partial = null;
							}

							if (dataModified == true)
							{
								_netPositionCacheElementHelper.RaiseCacheElementUpdated(e,
									MakeCacheUpdatedEventArgs(e));
							}

							if (respondToCache == true)
							{
								_netPositionCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
									MakeCacheUpdatedEventArgs(e));
							}
						}
						break;

						case PositionsListType.NettingDetails:
						{
							CacheElement<NettingDetailsList> e;
							bool found = TryGetNettingDetailsCacheElement(calculationEntityId, out e);
							if (found == false || e == null)
							{
								return false;
							}

							if (HandleServerError(e, errorCode) == false)
							{
								return true;
							}


							bool dataModified = false;
							bool respondToCache = false;

							t = AdoHelper.ReadDataTableFromAdoFormat(e.Partial, message.Body, "NettingDetailsList", moreColumns);

							if ((t != null) && moreData)
							{
								e.Partial = t;
							}
							else
							{
								// Netting details are sorted by OpeningPositionId before models
								// are built.
								NettingDetailsList modelCollection = (t == null) ? null : CreateNettingDetailsList(new DataView(t, null, "OpeningPositionId", DataViewRowState.CurrentRows));

								dataModified = !modelCollection.AreEquivalent(e.Data);
								if (dataModified == true)
								{
									e.Data = modelCollection;
								}

								e.DataReceived = (e.Data == null) ? 0 : Environment.TickCount;
								e.RequestSend = 0;
								respondToCache = true;
								e.Partial = null;
							}

							if (dataModified == true)
							{
								_nettingDetailsCacheElementHelper.RaiseCacheElementUpdated(e,
									MakeCacheUpdatedEventArgs(e));
							}

							if (respondToCache == true)
							{
								_nettingDetailsCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
									MakeCacheUpdatedEventArgs(e));
							}
						}
						break;
					}

					// For position tables, MoreDataExpected is called once after the inner switch
					// whenever a partial table was kept.
					if ((t != null) && moreData)
					{
						MoreDataExpected();
					}
				}
				break;

				default:
				{
					return false;
				}
			}

			return true;
		}


		// ///////////////////////////////////////////////////////////////
		// ERROR HANDLING
		//
		private bool HandleServerError(CacheElement<NetPositionInfoList> e, int errorCode)
		{
			// On a nonzero error, Reset drops data and any partial frames and ErrorCode is kept
			// for the Get* methods to report. Updated is raised when it has subscribers, otherwise
			// the add-on event. False tells TreatMessage to stop processing; ErrorCode is cleared
			// when the next request is sent.
			if (e != null && errorCode != 0)
			{
				e.Reset();
				e.ErrorCode = errorCode;

				if (e.CacheUpdatedEvent != null)
				{
					_netPositionCacheElementHelper.RaiseCacheElementUpdated(e,
						MakeCacheUpdatedEventArgs(e));
				}
				else if (e.CacheAddOnUpdatedEvent != null)
				{
					_netPositionCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
						MakeCacheUpdatedEventArgs(e));
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Same handling for open-positions entries with the positions helper.
		/// </summary>
		private bool HandleServerError(CacheElement<PositionInfoList> e, int errorCode)
		{
			if (e != null && errorCode != 0)
			{
				e.Reset();
				e.ErrorCode = errorCode;

				if (e.CacheUpdatedEvent != null)
				{
					_positionCacheElementHelper.RaiseCacheElementUpdated(e,
						MakeCacheUpdatedEventArgs(e));
				}
				else if (e.CacheAddOnUpdatedEvent != null)
				{
					_positionCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
						MakeCacheUpdatedEventArgs(e));
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Same handling for netting-details entries with the netting helper.
		/// </summary>
		private bool HandleServerError(CacheElement<NettingDetailsList> e, int errorCode)
		{
			if (e != null && errorCode != 0)
			{
				e.Reset();
				e.ErrorCode = errorCode;

				if (e.CacheUpdatedEvent != null)
				{
					_nettingDetailsCacheElementHelper.RaiseCacheElementUpdated(e,
						MakeCacheUpdatedEventArgs(e));
				}
				else if (e.CacheAddOnUpdatedEvent != null)
				{
					_nettingDetailsCacheElementHelper.RaiseCacheElementUpdated_AddOn(e,
						MakeCacheUpdatedEventArgs(e));
				}
				return false;
			}
			return true;
		}


		// ///////////////////////////////////////////////////////////////
		// ENUMS
		//

		private enum ListId
		{
			/// <summary>
			/// ToString of these names forms the prefix of postponed-request keys, so renaming a
			/// member changes those keys.
			/// </summary>
			None,
			Orders,
			Positions,
			NetPositions,
			NettingDetails,
		}

		/// <summary>
		/// Sent as the first request byte and echoed as the first reply byte, so TreatMessage knows
		/// which table a reply fills.
		/// </summary>
		private enum PositionsListType
		{
			None = 0,
			NetPositions = 1,
			OpenPositions = 2,
			NettingDetails = 4,
		}

		/// <summary>
		/// Derived locally by GetPositionsRequestType and used for filtering and net-position
		/// refreshes, not sent on the wire.
		/// </summary>
		private enum PositionsRequestType : byte
		{
			SpecificAccountPositions = 0,   // Send AccountId
			AllAccountsPositions = 1,       // Use Txt UserInfo, if UserType is a partner
			AccountGroupPositions = 2,      // Send AccountIdGroup
		}


		// ///////////////////////////////////////////////////////////////
		// MODEL CREATION
		//

		private MultiLegOrderInfoList CreateMultiLegOrderInfoList(DataView dv, int clientId)
		{
			// Links are built from this client's currently cached orders, multi-hierarchical. Rows
			// whose link has no multi-leg order with a nonzero LinkId are dropped. Example: orders
			// with LinkId 5 on two legs and row LinkID 5 give one MultiLegOrderInfo with both
			// orders; a row with LinkID 9 and no orders is skipped. With no cached orders, the
			// list is empty.
			MultiLegOrderInfoList modelCollection = new MultiLegOrderInfoList();

			HashSet<int> duplicateCheck = new HashSet<int>();
			OrderInfoList orders = InternalGetOrdersList(clientId, true, null, 0, 0, 0);
			if (orders != null)
			{
				Dictionary<int, List<OrderInfo>> orderLinkSortedData = orders.Where(o => o.LinkType == LinkType.MultiLeg && o.LinkId != 0)
																		.GroupBy(o => o.LinkId)
																		.ToDictionary(group => group.Key, group => group.ToList());

				bool logText = false;

				foreach (DataRowView dataRowView in dv)
				{
					// A missing LinkID reads as -1.
					int linkId = AdoHelper.GetFieldValue<int>(dataRowView.Row, "LinkID", -1, DateTimeKind.Utc);

					// The duplicate warning is logged once per build; afterwards duplicate checks
					// stop.
					if (logText == false)
					{
						if (duplicateCheck.Contains(linkId) == true)
						{
							logText = true;

							Log.Warn("PositionsAndOrdersCacheSupport.CreateMultiLegOrderInfoList: Duplicate multiLegOrder link ids in data set from server.");
						}
						else
						{
							duplicateCheck.Add(linkId);
						}
					}

					List<OrderInfo> data;
					if (orderLinkSortedData.TryGetValue(linkId, out data) == true && data.Any())
					{
						modelCollection.Add(new MultiLegOrderInfo(dataRowView, InstrumentCache, data));
					}
				}
			}

			// Every created list is made read-only before being stored, so cached data is not
			// changed through returned references.
			modelCollection.MakeReadOnly();
			return modelCollection;
		}

		private OrderInfoList CreateOrderInfoList(DataView dv, AlgorithmicOrders.AlgorithmicOrderInfoList<AlgorithmicOrders.AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies)
		{
			OrderInfoList modelCollection = new OrderInfoList();

			foreach (DataRowView dataRowView in dv)
			{
				// Each order resolves its instrument through the lazily fetched InstrumentCache
				// and its strategy data through the algorithmic orders cache.
				modelCollection.Add(new OrderInfo(dataRowView, InstrumentCache, algorithmicOrderStrategies, _algorithmicOrdersCache.StrategyGroups));
			}

			modelCollection.MakeReadOnly();
			return modelCollection;
		}

		private NettingDetailsList CreateNettingDetailsList(DataView dv)
		{
			NettingDetailsList modelCollection = new NettingDetailsList();

			foreach (DataRowView rowView in dv)
			{
				NettingDetails modelItem = new NettingDetails(rowView);
				modelCollection.Add(modelItem);
			}

			modelCollection.MakeReadOnly();
			return modelCollection;
		}

		private PositionInfoList CreatePositionInfoList(DataView dv, AlgorithmicOrders.AlgorithmicOrderInfoList<AlgorithmicOrders.AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies)
		{
			PositionInfoList modelCollection = new PositionInfoList();

			foreach (DataRowView rowView in dv)
			{
				// Rows whose instrument has type None are still added; they are only logged as
				// errors.
				PositionInfo modelItem = new PositionInfo(rowView, InstrumentCache, algorithmicOrderStrategies);
				modelCollection.Add(modelItem);

				if (modelItem.Instrument != null &&
					modelItem.Instrument.Type == InstrumentTypes.None)
				{
					Log.ErrorFormat("OpenPositions processed {0} with no InstrumentType", modelItem.Instrument.Symbol);
				}
			}
			modelCollection.MakeReadOnly();
			return modelCollection;
		}

		private NetPositionInfoList CreateNetPositionInfoList(DataView dv, string id, int clientId)
		{
			NetPositionInfoList modelCollection = new NetPositionInfoList();

			foreach (DataRowView rowView in dv)
			{
				// Net positions do not take the instrument cache; they receive the account id and
				// client id resolved by TreatMessage.
				NetPositionInfo modelItem = new NetPositionInfo(rowView, id, clientId);
				modelCollection.Add(modelItem);

				if (modelItem.Instrument != null &&
					modelItem.Instrument.Type == InstrumentTypes.None)
				{
					Log.ErrorFormat("OpenPositions processed {0} with no InstrumentType", modelItem.Instrument.Symbol);
				}
			}
			modelCollection.MakeReadOnly();
			return modelCollection;
		}


		private IInstrumentCache InstrumentCache
		{
			get
			{
				// Fetched on first use and kept for later calls.
				if (_instrumentCache == null)
				{
					_instrumentCache = ((IServiceProviderExt)Connection).GetService<IInstrumentCache>();
				}

				return _instrumentCache;
			}
		}


		// ///////////////////////////////////////////////////////////////
		// CONTENT QUERY
		//

		private NetPositionInfoList InternalGetNetPositionsList ( string calculationEntityId , string symbol , InstrumentTypes type , out int errorCode )
		{
			// Returns null for a missing table, an empty table, an empty id, no access or an entry
			// without data. A stored server error returns null with that code.
			errorCode = 0;

			if ( _netPositions == null )
			{
				return null;
			}

			if ( _netPositions.Count == 0 )
			{
				return null;
			}

			if ( String.IsNullOrEmpty(calculationEntityId) == true )
			{
				return null;
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return null;
			}

			CacheElement<NetPositionInfoList> e;
			bool found = TryGetNetPositionCacheElement(calculationEntityId, out e);
			if ( found == true && e != null && e.ErrorCode != 0 )
			{
				errorCode = e.ErrorCode ;
				return null ;
			}

			if ( found == false || e == null || e.Data == null )
			{
				return null ;
			}

			// A type filter keeps rows whose instrument type bits all lie within type. Example:
			// type 0b0110 keeps an instrument of 0b0010 and drops 0b0011. Without filters, the
			// cached list itself is returned; otherwise a new list is built from the filtered
			// rows.
			if ( ( type != InstrumentTypes.None && type != InstrumentTypes.Unknown ) ||
				String.IsNullOrEmpty ( symbol ) == false )
			{
				IEnumerable<NetPositionInfo> ret = e.Data ;
				if ( type != InstrumentTypes.None && type != InstrumentTypes.Unknown )
				{
					ret = ret.Where (p => ((p.Instrument.Type & type) == p.Instrument.Type)) ;
				}
				if ( String.IsNullOrEmpty ( symbol ) == false )
				{
					ret = ret.Where ( p => ( String.Compare ( p.Instrument.Symbol, symbol, StringComparison.OrdinalIgnoreCase ) == 0 ) ) ;
				}

				return new NetPositionInfoList ( ret , true ) ;
			}

			return e.Data ;
		}

		/// <summary>
		/// Entries are looked up under the mapped entity id, while netting details and the request
		/// type use the id as given. When any filter or non-empty netting data applies, a filtered,
		/// lazily built list is returned; otherwise the cached list itself is returned.
		/// </summary>
		private PositionInfoList InternalGetPositionsList ( string calculationEntityId , string symbol , InstrumentTypes type , int sourdeOrderId, int positionId, out int errorCode, bool byPassIntradayNetting = false )
		{
			errorCode = 0;

			if ( _positions == null )
			{
				return null;
			}

			if ( _positions.Count == 0 )
			{
				return null;
			}

			if ( String.IsNullOrEmpty(calculationEntityId) == true )
			{
				return null;
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return null;
			}

			CacheElement<PositionInfoList> e;
			bool found = TryGetPositionCacheElement(MapToClientIfNeeded(calculationEntityId), out e);
			if ( found == true && e != null && e.ErrorCode != 0 )
			{
				errorCode = e.ErrorCode ;
				return null ;
			}

			if ( found == false || e == null || e.Data == null )
			{
				return null ;
			}

			NettingDetailsList nettingDetails = this.InternalGetNettingDetailsList(calculationEntityId, out errorCode);

			PositionsRequestType prt = this.GetPositionsRequestType(calculationEntityId);

			if ( ( type != InstrumentTypes.None && type != InstrumentTypes.Unknown ) ||
				String.IsNullOrEmpty ( symbol ) == false ||
				prt == PositionsRequestType.SpecificAccountPositions ||
				sourdeOrderId != 0 ||
				positionId != 0 ||
				(nettingDetails != null && nettingDetails.Any() == true) )
			{
				IEnumerable<PositionInfo> ret = e.Data ;

				if ( type != InstrumentTypes.None && type != InstrumentTypes.Unknown )
				{
					ret = ret.Where (p => ((p.Instrument.Type & type) == p.Instrument.Type)) ;
				}
				if ( String.IsNullOrEmpty ( symbol ) == false )
				{
					ret = ret.Where ( p => ( String.Compare ( p.Instrument.Symbol , symbol , StringComparison.OrdinalIgnoreCase ) == 0 ) ) ;
				}

				// A specific-account entity reads the shared client-level entry, so rows are
				// narrowed to that account here.
				if (prt == PositionsRequestType.SpecificAccountPositions)
				{
					Account account = _clientInformation.GetAccountFromCalculationEntityId(calculationEntityId);
					if (account != null)
					{
						ret = ret.Where(p => String.Compare(p.Account, account.AccountId, StringComparison.OrdinalIgnoreCase) == 0);
					}
				}

				if (sourdeOrderId != 0 )
				{
					ret = ret.Where(p => p.SourceOrderId == sourdeOrderId);
				}

				if ( positionId != 0 )
				{
					ret = ret.Where(p => p.PositionId == positionId);
				}


				if (nettingDetails != null && nettingDetails.Any() == true)
				{
					Client client = _clientInformation.GetClientFromCalculationEntityId(calculationEntityId);
					// Clients not in Netting mode always get the bypass, so closed amounts are
					// applied to the positions but fully closed positions are not removed.
					if (client == null || client.NettingMode != PositionNettingMode.Netting)
					{
						byPassIntradayNetting = true;
					}

					ret = ret.Select(p =>
						{
							// Example: a position with Amount 100 and netting details closing 30
							// and -20 sums to 50 and is replaced by a copy built with 50. A sum of
							// 100 removes the position unless bypassed, and a sum of 0 keeps it
							// unchanged.
							double aggregatedClosedAmount = nettingDetails.Where(nd => nd.OpeningPositionId == p.PositionId || nd.ClosingPositionId == p.PositionId)
																			.Sum(nd => Math.Abs(nd.AmountClosed));
							if (aggregatedClosedAmount == 0)
							{
								return p;
							}

							if (aggregatedClosedAmount == p.Amount && byPassIntradayNetting == false)
							{
								return null;
							}

							return new PositionInfo(p, aggregatedClosedAmount, (byPassIntradayNetting == false));
						})
						.Where(p => p != null)
						;
				}

				return new PositionInfoList ( ret , true ) ;
			}

			return e.Data ;
		}

		/// <summary>
		/// Returns null for a missing or empty table, an empty id, no access or an entry without
		/// data. A stored server error returns null with that code.
		/// </summary>
		private NettingDetailsList InternalGetNettingDetailsList(string calculationEntityId, out int errorCode)
		{
			errorCode = 0;

			if (_nettingDetails == null)
			{
				return null;
			}

			if (_nettingDetails.Count == 0)
			{
				return null;
			}

			if (String.IsNullOrEmpty(calculationEntityId) == true)
			{
				return null;
			}

			if (HasAccessToId(calculationEntityId) == false)
			{
				return null;
			}

			CacheElement<NettingDetailsList> e;
			bool found = TryGetNettingDetailsCacheElement(calculationEntityId, out e);
			if (found == true && e != null && e.ErrorCode != 0)
			{
				errorCode = e.ErrorCode;
				return null;
			}

			if (found == false || e == null || e.Data == null)
			{
				return null;
			}

			return e.Data;
		}

		private OrderInfoList InternalGetOrdersList ( int clientId , bool multiHierarchical, string symbol , InstrumentTypes type , int orderId, int relatedPositionId )
		{
			if ( _orders == null )
			{
				return null;
			}

			if ( _orders.Count == 0 )
			{
				return null;
			}

			if (HasAccessToClientId(clientId) == false)
			{
				return null ;
			}

			CacheElement<OrderInfoList> e;
			bool foundA = this.TryGetOrderCacheElement(clientId, out e);

			CacheElement<OrderInfoList> top;
			bool foundB = this.TryGetOrderCacheElement(this.TopClientId, out top);

			// Uses the top client's entry when this client has none, or when the top's TicksSince
			// value is smaller, because the top list also holds sub-client orders.
			if (foundA == false || e == null || e.Data == null
				|| (foundB == true && top != null && top.Data != null && TicksSince(top.DataReceived) < TicksSince(e.DataReceived)))
			{
				e = top;
			}

			if ( e == null || e.Data == null )
			{
				return null ;
			}

			IEnumerable<OrderInfo> ret = e.Data;

			// A non-multi-hierarchical request keeps only orders of this exact client, which
			// matters when the top client's list was chosen.
			if (multiHierarchical == false)
			{
				ret = ret.Where(o => o.ClientId == clientId);
			}

			if ( type != InstrumentTypes.None && type != InstrumentTypes.Unknown )
			{
				ret = ret.Where (o => ((o.Instrument.Type & type) == o.Instrument.Type)) ;
			}
			if ( String.IsNullOrEmpty ( symbol ) == false )
			{
				ret = ret.Where ( o => ( String.Compare ( o.Instrument.Symbol, symbol, StringComparison.OrdinalIgnoreCase ) == 0 ) ) ;
			}
			if ( orderId != 0 )
			{
				ret = ret.Where ( o => ( o.OrderId == orderId ) ) ;
			}
			if ( relatedPositionId != 0 )
			{
				ret = ret.Where ( o => ( o.RelatedPositionId == relatedPositionId ) ) ;
			}

			return new OrderInfoList ( ret , true ) ;
		}

		private OrderInfoList InternalGetOrdersList(string accountId, string symbol, InstrumentTypes type, int orderId, int relatedPositionId)
		{
			if (_orders == null)
			{
				return null;
			}

			if (_orders.Count == 0)
			{
				return null;
			}

			if (String.IsNullOrEmpty(accountId) == true)
			{
				// An empty account means all orders of the top client's hierarchy.
				return InternalGetOrdersList(TopClientId, true, symbol, type, orderId, relatedPositionId);
			}

			if (HasAccessToId(accountId) == false)
			{
				return null;
			}

			CacheElement<OrderInfoList> e;
			bool foundA = this.TryGetOrderCacheElement(GetClientId(accountId), out e);

			CacheElement<OrderInfoList> top;
			bool foundB = this.TryGetOrderCacheElement(this.TopClientId, out top);

			if (foundA == false || e == null || e.Data == null
				|| (foundB == true && top != null && top.Data != null && TicksSince(top.DataReceived) < TicksSince(e.DataReceived)))
			{
				e = top;
			}

			if (e == null || e.Data == null)
			{
				return null;
			}

			// Rows are always narrowed to the given account, since the chosen entry can belong to
			// the client or to the top client.
			IEnumerable<OrderInfo> ret = e.Data.Where(o => String.Compare(o.Account, accountId, StringComparison.OrdinalIgnoreCase) == 0);

			if (type != InstrumentTypes.None && type != InstrumentTypes.Unknown)
			{
				ret = ret.Where(o => ((o.Instrument.Type & type) == o.Instrument.Type));
			}
			if (String.IsNullOrEmpty(symbol) == false)
			{
				ret = ret.Where(o => (String.Compare(o.Instrument.Symbol, symbol, StringComparison.OrdinalIgnoreCase) == 0));
			}
			if (orderId != 0)
			{
				ret = ret.Where(o => (o.OrderId == orderId));
			}
			if (relatedPositionId != 0)
			{
				ret = ret.Where(o => (o.RelatedPositionId == relatedPositionId));
			}

			return new OrderInfoList(ret, true);
		}


		// ///////////////////////////////////////////////////////////////
		// CACHE ELEMENT USAGE
		//

		private CacheResult UseOrderCacheElement(CacheElement<OrderInfoList> e, int clientId, CacheInputData<CacheUpdatedEventArgs> cacheInput, bool skipRefresh = false)
		{
			// Serves a cached orders entry. Its due time is extended unless skipRefresh is set.
			// The handler is subscribed and called immediately with an empty account id and
			// dataAlreadyCached true.
			if (HasAccessToClientId(clientId) == false)
			{
				return CacheResult.RequestRejected;
			}

			if (skipRefresh == false)
			{
				e.AutomaticUpdateAfter = _alwaysReceiveEvents ? OrdersCacheUpdateAfter_Long : OrdersCacheUpdateAfter_Short;
			}

			if (cacheInput.Handler != null)
			{
				_orderCacheElementHelper.SubscribeHandleToCacheElement(cacheInput, e);
				cacheInput.Handler(this, MakeCacheUpdatedEventArgs(clientId, string.Empty, e.ErrorCode, true));
			}

			return CacheResult.CachedAndUpToDate;
		}

		/// <summary>
		/// Access is checked against the entry's own entity id, which after MapToClientIfNeeded can
		/// be the client-level id.
		/// </summary>
		private CacheResult UsePositionCacheElement(CacheElement<PositionInfoList> e, CacheInputData<CacheUpdatedEventArgs> cacheInput, bool skipRefresh = false)
		{
			if (HasAccessToId(e.CalculationEntityId) == false)
			{
				return CacheResult.RequestRejected;
			}

			if (skipRefresh == false)
			{
				e.AutomaticUpdateAfter = _alwaysReceiveEvents ? PositionsCacheUpdateAfter_Long : PositionsCacheUpdateAfter_Short;
			}

			if (cacheInput.Handler != null)
			{
				_positionCacheElementHelper.SubscribeHandleToCacheElement(cacheInput, e);
				cacheInput.Handler(this, MakeCacheUpdatedEventArgs(e, true));
			}

			return CacheResult.CachedAndUpToDate;
		}

		/// <summary>
		/// Empty id means all accounts, while an unknown id or a group means group positions. An
		/// account with an empty id means all accounts of its client, and anything else a specific
		/// account. Example: an id resolving to a normal account gives SpecificAccountPositions,
		/// which narrows InternalGetPositionsList to that account.
		/// </summary>
		private PositionsRequestType GetPositionsRequestType(string calculationEntityId)
		{
			if (String.IsNullOrEmpty(calculationEntityId))
			{
				return PositionsRequestType.AllAccountsPositions;
			}

			Account account = _clientInformation.GetAccountFromCalculationEntityId(calculationEntityId);
			if (account == null)
			{
				return PositionsRequestType.AccountGroupPositions;
			}

			if (account.IsGroup)
			{
				return PositionsRequestType.AccountGroupPositions;
			}

			if (String.IsNullOrEmpty(account.AccountId))
			{
				return PositionsRequestType.AllAccountsPositions;
			}

			return PositionsRequestType.SpecificAccountPositions;
		}

		/// <summary>
		/// Returns null when the account id does not resolve, so handlers can receive null event
		/// args.
		/// </summary>
		private CacheUpdatedEventArgs MakeCacheUpdatedEventArgs(int clientId, string accountId, int errorCode, bool dataAlreadyCached = false)
		{
			Account account = _clientInformation.GetAccount(accountId);
			if (account == null)
			{
				return null;
			}

			return new CacheUpdatedEventArgs(clientId, account, errorCode, dataAlreadyCached);
		}

		/// <summary>
		/// Builds args from the entry's entity id, client id and error code; null when the entity
		/// resolves to no account.
		/// </summary>
		private CacheUpdatedEventArgs MakeCacheUpdatedEventArgs<TData>(CacheElement<TData> e, bool dataAlreadyCached = false) where TData : class
		{
			Account account = _clientInformation.GetAccountFromCalculationEntityId(e.CalculationEntityId);
			if (account == null)
			{
				return null;
			}

			return new CacheUpdatedEventArgs(e.ClientId, account, e.ErrorCode, dataAlreadyCached);
		}

		
		// ///////////////////////////////////////////////////////////////
		// CACHE ELEMENT UTILITIES
		//

		private class PostponedRequest
		{
			// ///////////////////////////////////////////////////////////////
			// INIT ETC.
			//

			public PostponedRequest ( CacheInputData<CacheUpdatedEventArgs> cid, ListId table )
			{
				// Starts with the first caller; later callers with the same key are appended by
				// PostponeRequest.
				CidList = new List<CacheInputData<CacheUpdatedEventArgs>> { cid };
				Table = table;
			}


			// ///////////////////////////////////////////////////////////////
			// OBJECT STATE
			//

			public List<CacheInputData<CacheUpdatedEventArgs>> CidList { get; private set; }

			public ListId Table { get; private set; }
		}

		/// <summary>
		/// Per-key cache slot. Data is the last complete read-only list, and Partial is the table
		/// being assembled across frames. ErrorCode is the last server error, kept until the next
		/// request clears it.
		/// </summary>
		private class CacheElement<TData>: CacheElementBase<CacheUpdatedEventArgs> where TData : class
		{
			public override bool ContainsData
			{
				get
				{
					return ( Data != null ) ;
				}
			}

			public int ErrorCode { get; set; }
			
			public TData Data { get; set; }

			public DataTable Partial { get; set; }

			/// <summary>
			/// Used by HandleServerError, so an entry that received an error holds no data and no
			/// partial frames.
			/// </summary>
			public override void Reset()
			{
				base.Reset();
				ErrorCode = 0 ;
				Data = null ;
				Partial = null;
			}

			/// <summary>
			/// Drops the data references before base disposal; CleanUpCache calls this for every
			/// entry.
			/// </summary>
			public override void Dispose()
			{
				Data = null;
				Partial = null;
				base.Dispose();
			}
		}
	}
	#endregion
}
