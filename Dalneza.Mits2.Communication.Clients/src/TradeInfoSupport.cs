/*
 * Keeps a local cache of trade records streamed from the server and hands filtered copies to
 * registered event handlers. Each handler gets a Subscriber that holds its own type mask, time
 * window and record limit, while the one server subscription is the union of what all subscribers
 * asked for. A subscription request brings a snapshot message carrying the column layout, then
 * bulks of rows until the server says it has no more; only then are subscribers fed, and live
 * updates follow. After a new login the union is rebuilt from the registered subscribers and sent
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication;

using TransactionId = System.Guid;

namespace Dalneza.Mits2.Communication.Clients
{

	/// <exclude/>
	internal class TradeInfoSupport:ConnectionSubObject, ITradeInfoSupport
	{
		#region Embedded Classes

		/// <summary>
		/// One registered handler and the filter it asked for; it filters shared cache data and
		/// calls its handler, on the synchronizing object's thread when one is set and asks for it.
		/// </summary>
		private class Subscriber
		{
			private readonly ISynchronizeInvoke _synchronizingObject;
			private readonly TradeInfoSupport _parent;
			private readonly EventHandler<TradeInfoUpdatedEventArgs> _handler;
			private readonly TradeInfoTypes _typeMask;
			private readonly DateTime _firstUtcTimeInSubscription;
			private readonly DateTime _lastUtcTimeInSubscription;
			private readonly int _maxRecordsInSnapshot;

			public Subscriber(TradeInfoSupport parent, EventHandler<TradeInfoUpdatedEventArgs> handler,
				TradeInfoTypes typeMask, int daysBackInSnaphot, int maxRecordsInSnapshot)
			{
				if (parent==null)
					throw new ArgumentNullException("parent");

				_parent = parent;
				// The synchronizing object is read once here, so changing it on the connection
				// later does not move this subscriber's callbacks.
				_synchronizingObject = parent.Connection.SynchronizingObject;
				_handler = handler;
				_typeMask = typeMask;
				// DateTime.MaxValue.Date is the open-ended upper bound, which GetTradeInfoList
				// treats as no upper limit.
				_firstUtcTimeInSubscription = DateTimeHelper.GetDateFromDaysBack(daysBackInSnaphot);
				_lastUtcTimeInSubscription = (DateTime.MaxValue).Date;
				_maxRecordsInSnapshot = maxRecordsInSnapshot;
			}

			public Subscriber(TradeInfoSupport parent, EventHandler<TradeInfoUpdatedEventArgs> handler,
				TradeInfoTypes typeMask, DateTime firstUtcTimeInSubscription, DateTime lastUtcTimeInSubscription, int maxRecordsInSnapshot)
			{
				if (parent==null)
					throw new ArgumentNullException("parent");

				_parent = parent;
				_synchronizingObject = parent.Connection.SynchronizingObject;
				_handler = handler;
				_typeMask = typeMask;
				// Seconds and fractions are dropped, so 10:42:37.5 becomes 10:42, matching the
				// minute precision used when trades are compared.
				_firstUtcTimeInSubscription = firstUtcTimeInSubscription.Date
					.AddHours(firstUtcTimeInSubscription.Hour)
					.AddMinutes(firstUtcTimeInSubscription.Minute);
				_lastUtcTimeInSubscription = lastUtcTimeInSubscription.Date
					.AddHours(lastUtcTimeInSubscription.Hour)
					.AddMinutes(lastUtcTimeInSubscription.Minute);
				_maxRecordsInSnapshot = maxRecordsInSnapshot;
			}

			public TradeInfoTypes TypeMask { get { return _typeMask; } }
			public int MaxRecordsInSnapshot { get { return _maxRecordsInSnapshot; } }
			public DateTime FirstUtcTimeInSubscription { get { return _firstUtcTimeInSubscription; } }
			public DateTime LastUtcTimeInSubscription { get { return _lastUtcTimeInSubscription; } }

			public void Update( IList<TradeInfo> infos,bool isUpdate,bool clearCachedItems=false)
			{
				if (_handler == null)
					return;

				// A null account id means no account filter, so updates are filtered by mask and
				// time window only.
				TradeInfoList tradeInfoList = GetTradeInfoList(infos,null);
				TradeInfoUpdatedEventArgs args = new TradeInfoUpdatedEventArgs(tradeInfoList,clearCachedItems,isUpdate);

				if (_synchronizingObject != null &&	_synchronizingObject.InvokeRequired) 
				{
					// BeginInvoke queues the call and returns at once, so the handler may run
					// after this method has returned.
					_synchronizingObject.BeginInvoke(_handler, new object [] { _parent , args } );
				}
				else
				{
					_handler(_parent, args);
				}
			}

			public TradeInfoList GetTradeInfoList(IList<TradeInfo> infos, string accountId)
			{
				TradeInfoList tradeInfoList=new TradeInfoList();

				foreach (TradeInfo tradeInfo in infos)
				{
					// Execution time is cut to the minute so that a trade at 10:42:59 still passes
					// a window ending at 10:42.
					DateTime tradeTime = tradeInfo.ExecutionTime.Date
						.AddHours(tradeInfo.ExecutionTime.Hour)
						.AddMinutes(tradeInfo.ExecutionTime.Minute);

					// The trade's type must be one of the flags in the subscriber's mask.
					if((tradeInfo.Type & _typeMask)==0)
						continue;
					// A bound equal to DateTime.MaxValue.Date counts as unset and is not checked.
					if (FirstUtcTimeInSubscription != DateTime.MaxValue.Date && tradeTime < FirstUtcTimeInSubscription )
						continue;
					if (LastUtcTimeInSubscription != DateTime.MaxValue.Date && tradeTime > LastUtcTimeInSubscription)
						continue;
					// Account ids are compared ignoring case; an empty or null id lets every
					// account through.
					if (!string.IsNullOrEmpty(accountId) && string.Compare(accountId,tradeInfo.AccountId,StringComparison.InvariantCultureIgnoreCase)!=0)
						continue;
					
					tradeInfoList.Add(tradeInfo);
				}

				// Handlers get a read-only list, so they can't change what other subscribers
				// receive.
				tradeInfoList.MakeReadOnly();
				return tradeInfoList;
			}

			public void ClearData()
			{
				if (_handler == null)
					return;

				// A null list with the clear flag set and the update flag unset tells the handler
				// to drop the items it holds.
				TradeInfoUpdatedEventArgs args = new TradeInfoUpdatedEventArgs(null,true,false);

				if (_synchronizingObject != null &&
					_synchronizingObject.InvokeRequired) 
				{
					_synchronizingObject.BeginInvoke(_handler, new object [] { _parent , args } );
				}
				else
				{
					_handler(_parent, args);
				}
			}

		}

		#endregion

		#region Member Variables

		/// <summary>
		/// Keyed by the handler delegate itself, so one handler can hold only one subscription at a
		/// time.
		/// </summary>
		private readonly Dictionary<EventHandler<TradeInfoUpdatedEventArgs>,Subscriber> _subscribers;
		private readonly List<TradeInfo> _tradeInfos;

		/// <summary>
		/// Column names the server sends in snapshot metadata, matched ignoring case; the property
		/// names don't always match, for example LowerBarrier is read from column Barrier1.
		/// </summary>
		private static class TradeInfoColumnNames 	
		{
			public const string EntityType="EntityType";
			public const string EntityEvent="EntityEvent";
			public const string UserID="UserID";
			public const string AccountID="AccountID";
			public const string EntityID="EntityID";
			public const string TransactionId="TransactionId";
			public const string InstrumentType="InstrumentType";
			public const string Symbol="Symbol";
			public const string BuySell="BuySell";
			public const string Amount="Amount";
			public const string Price="Price";
			public const string Decimals="Decimals";
			public const string TotalCost="TotalCost";
			public const string Currency="Currency";
			public const string ValueDate="ValueDate";
			public const string ExecutionTime="ExecutionTime";
			public const string SourceOrderId="SourceOrderId";
			public const string SpotPrice="SpotPrice";	    
			public const string Swap="Swap";	
			public const string ExpiryDate="ExpiryDate";	
			public const string CallPut="CallPut";	
			public const string StrikePrice="StrikePrice";		
			public const string LowerBarrier="Barrier1";		
			public const string UpperBarrier="Barrier2";	
			public const string OpenClose="OpenClose";		
			public const string TradeType="TradeType";		
		}

		/// <summary>
		/// Mask, days back and record limit of the subscription currently open on the server; a
		/// mask of None means no subscription, and incoming data messages are then ignored.
		/// </summary>
		private TradeInfoTypes _typeSubscrMask;
		private int _daysBackInSnapshot;
		private int _maxRecordsInSnapshot;
		/// <summary>
		/// Column count and layout from the last snapshot, used to parse every later row in update
		/// and more-data messages.
		/// </summary>
		private int _msgFields;
		private FieldDefinition[] _metaData;
		/// <summary>
		/// Set while the server reports further bulks pending; subscribers receive no data until a
		/// bulk clears it.
		/// </summary>
		private bool _moreDataOnServer;
		private	bool _snapshotCompleted;
		/// <summary>
		/// Whether the last snapshot held rows; Subscribe only extends an open subscription instead
		/// of restarting it when this is true.
		/// </summary>
		private bool _snapshotContainedData;

		private readonly object _subscribersLock=new object();
		private readonly object _tradeInfosLock=new object();

		#endregion

		/// <exclude/>
		public TradeInfoSupport(IConnectionInternal connection) : base(connection)
		{
			_subscribers=new Dictionary<EventHandler<TradeInfoUpdatedEventArgs>,Subscriber>();
			_tradeInfos=new List <TradeInfo>();
		}

		/// <exclude/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The server is told to stop sending before the handlers and cache are dropped.
				Unsubscribe();

				lock(_subscribersLock)
				{
					_subscribers.Clear();
				}

				ClearCache();

			}
			base.Dispose( disposing );
		}

		/// <exclude/>
		public CacheResult RefreshTradeInfoList(TradeInfoTypes typeMask, int daysBackInSnapshot, int maxRecordsInSnapshot, EventHandler<TradeInfoUpdatedEventArgs> handler)
		{
			// A mask of None would match no trade, so it is rejected up front.
			if (typeMask==TradeInfoTypes.None)
				throw new ArgumentException("typeMask");

			Subscriber subscr;
			lock(_subscribersLock)
			{
				// The handler is registered under the lock before any server request, so data
				// arriving from that request already finds it.
				if (_subscribers.ContainsKey(handler))
					throw new InvalidOperationException("Please unsubscribe first.");

				subscr = new Subscriber(this,handler,typeMask,daysBackInSnapshot,maxRecordsInSnapshot);
				_subscribers.Add(handler,subscr);
			}

			// Happens outside the subscribers lock; the result tells the caller whether data comes
			// now from the cache, later from the server, or not at all when the send failed.
			CacheResult cacheResult=UpdateSubscription(typeMask,daysBackInSnapshot,maxRecordsInSnapshot);

			// if we are already up to date, then send data coming from the cache
			if (cacheResult==CacheResult.AlreadyUpToDate)
			{
				TradeInfoList tradeInfoList;
				lock (_tradeInfosLock)
				{
					// The cache is copied under its lock, and the subscriber then filters that
					// copy by its own mask and window before calling the handler.
					tradeInfoList = new TradeInfoList(_tradeInfos);
					tradeInfoList.MakeReadOnly();
				}
				subscr.Update(tradeInfoList,false,true);
			}

			return cacheResult;
		}

		
		/// <exclude/>
		public CacheResult RefreshTradeInfoList(TradeInfoTypes typeMask, DateTime firstUtcTimeInSubscription,
			DateTime lastUtcTimeInSubscription,int maxRecordsInSnapshot, EventHandler<TradeInfoUpdatedEventArgs> handler)
		{
			if (typeMask==TradeInfoTypes.None)
				throw new ArgumentException("typeMask");

			Subscriber subscr;
			lock(_subscribersLock)
			{
				if (_subscribers.ContainsKey(handler))
					throw new InvalidOperationException("Please unsubscribe first.");

				subscr = new Subscriber(this,handler,typeMask,firstUtcTimeInSubscription,lastUtcTimeInSubscription,maxRecordsInSnapshot);
				_subscribers.Add(handler,subscr);
			}
						
			// The server only takes whole days back, so the exact window is kept in the subscriber
			// and applied locally when filtering.
			int daysBackInSnapshot = DateTimeHelper.GetDaysBackFromDate(firstUtcTimeInSubscription);
			CacheResult cacheResult=UpdateSubscription(typeMask,daysBackInSnapshot,maxRecordsInSnapshot);

			// if we are already up to date, then send data coming from the cache
			if (cacheResult==CacheResult.AlreadyUpToDate)
			{
				TradeInfoList tradeInfoList;
				lock (_tradeInfosLock)
				{
					tradeInfoList = new TradeInfoList(_tradeInfos);
					tradeInfoList.MakeReadOnly();
				}
				subscr.Update(tradeInfoList,false,true);
			}

			return cacheResult;
		}

		/// <exclude/>
		public void Unsubscribe(EventHandler<TradeInfoUpdatedEventArgs> handler)
		{
			lock(_subscribersLock)
			{
				_subscribers.Remove(handler);

				// When the last handler goes, the server subscription is closed and the cache
				// emptied; removing an unknown handler is a no-op but still runs this check.
				if (_subscribers.Count==0)
				{
					Unsubscribe();
					ClearCache();
				}
			}
		}

		/// <exclude/>
		public void UnsubscribeAll(object subscriber)
		{
			lock(_subscribersLock)
			{
				// Matching keys are collected first because the dictionary can't be changed while
				// its keys are being enumerated.
				List<EventHandler<TradeInfoUpdatedEventArgs>> subscrToRemove=new List<EventHandler<TradeInfoUpdatedEventArgs>>();
				foreach (EventHandler<TradeInfoUpdatedEventArgs> tradeInfoUpdatedEventHandler in _subscribers.Keys)
				{
					// Target is the object the handler method belongs to, so this removes every
					// handler bound to that object; handlers of static methods have a null Target.
					if (tradeInfoUpdatedEventHandler!=null && tradeInfoUpdatedEventHandler.Target==subscriber)
						subscrToRemove.Add(tradeInfoUpdatedEventHandler);
				}

				foreach (EventHandler<TradeInfoUpdatedEventArgs> subscriberToRemove in subscrToRemove)
				{
					_subscribers.Remove(subscriberToRemove);
				}

				if (_subscribers.Count==0)
				{
					Unsubscribe();
					ClearCache();
				}
			}
		}

		/// <exclude/>
		public TradeInfoList GetTradeInfoList(string accountId, EventHandler<TradeInfoUpdatedEventArgs> handler)
		{
			Subscriber subscriber;
			TradeInfoList list;
			
			// An unknown handler gets an empty read-only list rather than null.
			if (!_subscribers.TryGetValue(handler,out subscriber))
			{
				list=new TradeInfoList();
				list.MakeReadOnly();
				return list;
			}

			lock (_tradeInfosLock)
			{
				list=subscriber.GetTradeInfoList(_tradeInfos,accountId);
			}

			return list;
		}

		/// <exclude/>
		public bool GetTradeInfoRelatedValues(EventHandler<TradeInfoUpdatedEventArgs> handler, out DateTime firstDay, out DateTime lastDay, out bool allDataReceived)
		{
			Subscriber subscriber;
			if (!_subscribers.TryGetValue(handler, out subscriber))
			{
				firstDay = DateTime.MinValue.Date;
				lastDay = DateTime.MaxValue.Date;
				allDataReceived = false;
				return false;
			}

			// While bulks are still pending, the first day is the earliest execution time actually
			// cached (DateTime.MaxValue.Date if the cache is empty); once all data has arrived, it
			// is the start of the subscriber's window.
			allDataReceived = !_moreDataOnServer;
			if (_moreDataOnServer)
			{
				firstDay=DateTime.MaxValue.Date;
				foreach (TradeInfo info in _tradeInfos)
				{
					if (info.ExecutionTime<firstDay)
						firstDay=info.ExecutionTime;
				}
			}
			else
			{
				firstDay = subscriber.FirstUtcTimeInSubscription;
			}

			lastDay = subscriber.LastUtcTimeInSubscription;			

			return true;
		}
		
		/// <exclude/>
		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			switch (type)
			{
				case MessageTypes.OTS_PROGRAM_DATA:	// 38
					return true;
			}

			return false;
		}

		/// <exclude/>
		public override bool TreatMessage(MitsMessage message)
		{
			// Returns false for messages this object does not handle, so the caller can pass them
			// on.
			if (!IsMessageTypeSupported(message.Type))
				return false;

			// Data is rewound so the handlers below read the payload from its start.
			message.Data.Position = 0;

			if (Log.IsDebugEnabled)
				Log.DebugFormat("TradeInfoSupport msg: "
								+ "Type={0}, "
								+ "Length={1} "
								, message.Type
								, message.Length);

			switch (message.Type)
			{
				case MessageTypes.OTS_PROGRAM_DATA:
				{
					// A message needs at least two bytes to carry the sub-function byte and any
					// payload.
					if (message.Length < 2)
						return false;

					// The sub-function byte picks the handler; unknown codes are reported as not
					// handled.
					TbSubscrSubFunc subFunc = (TbSubscrSubFunc)message.Body.ReadByte();
					switch (subFunc)
					{
						case TbSubscrSubFunc.SnapshotBulk:
							return TreatSnapshotMessage(message.Data);
						case TbSubscrSubFunc.Update:
							return TreatUpdateMessage(message.Data);
						case TbSubscrSubFunc.MoreDataBulk:
							return TreatMoreDataMessage(message.Data);
						default:
							return false;
					}
				}
			}

			return false;
		}

		/// <exclude/>
		public override void TreatLogInCompleted()
		{
			// Only a standard login restores trade subscriptions.
			if (!Connection.IsLoggedInStandard)
				return;

			lock (_subscribersLock)
			{
				if (_subscribers!=null)
				{
					foreach (KeyValuePair<EventHandler<TradeInfoUpdatedEventArgs>,Subscriber> keyValuePair in _subscribers)
					{
						int daysBack = DateTimeHelper.GetDaysBackFromDate(keyValuePair.Value.FirstUtcTimeInSubscription);

						// The widest request among subscribers drives the resubscription after
						// login. Any subscriber that is not covered is merged into the stored
						// mask, days and limit.
						if ((_typeSubscrMask & keyValuePair.Value.TypeMask) != keyValuePair.Value.TypeMask
							|| daysBack > _daysBackInSnapshot
							|| keyValuePair.Value.MaxRecordsInSnapshot > _maxRecordsInSnapshot)
						{
							_typeSubscrMask |= keyValuePair.Value.TypeMask;
							_daysBackInSnapshot = Math.Max(_daysBackInSnapshot, daysBack);
							_maxRecordsInSnapshot = Math.Max(_maxRecordsInSnapshot, keyValuePair.Value.MaxRecordsInSnapshot);
						}	
					}
				}
			}
			
			// Stored values are passed in, so Subscribe compares them with themselves; days are
			// never greater, and a full SubscribeBulk is sent rather than a request for more data.
			if (_typeSubscrMask != TradeInfoTypes.None)
				Subscribe(_typeSubscrMask, _daysBackInSnapshot, _maxRecordsInSnapshot);
		}

		/// <summary>
		/// Forgets all server state and tells each subscriber to clear, but keeps the subscribers
		/// registered so TreatLogInCompleted can subscribe again for them.
		/// </summary>
		internal override void InvalidateCachedData()
		{
			base.InvalidateCachedData();

			ClearCache();

			_typeSubscrMask=TradeInfoTypes.None;
			_daysBackInSnapshot=0;
			_maxRecordsInSnapshot=0;
			_msgFields=0;
			_metaData=null;
			_moreDataOnServer = false;
			_snapshotCompleted = false;
			_snapshotContainedData = false;
			ClearSubscribers();
		}

		/// <summary>
		/// Parses one block of rows using the column layout from the last snapshot; returns null
		/// when not subscribed or when the data is short or a column size disagrees with its type.
		/// </summary>
		private TradeInfoList ReadTradeInfosFromStream(MsgStream data)
		{
			if (_typeSubscrMask == TradeInfoTypes.None)
				return null;

			if (!data.CanReadShort())
				return null;

			// The row count is a 16-bit value at the head of the block; each row then holds
			// _msgFields values in metadata order.
			int rowCount = data.ReadShort();
			TradeInfoList tradeInfoList=new TradeInfoList(rowCount);

			for (int row = 0; row < rowCount; row++)
			{
				TradeInfoBase tradeInfoBase = new TradeInfoBase();

				for (long col = 0; col < _msgFields; col++)
				{
					// These are reset for every column, so a column only feeds the value of its
					// own type; an Amount column declared as an integer would set Amount to 0.
					int intVal = 0;
					double doubleVal = 0;
					DateTime dateVal = DateTime.MinValue;
					string stringVal = null;
					Guid transactionId = Guid.Empty;

					switch (_metaData[col].FieldDataType)
					{
						case AdoDataTypes.adTinyInt:
							{
								if (!data.CanReadBytes(1))
									return null;
								if (_metaData[col].FieldSize != 1)
									return null;
								intVal = data.ReadByte();
								// The byte is read as signed, so 200 becomes 200 - 256 = -56.
								if (intVal > 127)
									intVal -= 256;
								break;
							}
						case AdoDataTypes.adInteger:
							{
								if (!data.CanReadBytes(4))
									return null;
								if (_metaData[col].FieldSize != 4)
									return null;
								intVal = data.ReadInt();
								break;
							}
						case AdoDataTypes.adDouble:
							{
								if (!data.CanReadBytes(8))
									return null;
								if (_metaData[col].FieldSize != 8)
									return null;
								doubleVal = data.ReadDouble();
								break;
							}
						case AdoDataTypes.adDate:
							{
								if (!data.CanReadBytes(8))
									return null;
								if (_metaData[col].FieldSize != 8)
									return null;
								dateVal = data.ReadUtcDateTime();
								break;
							}
						case AdoDataTypes.adChar:
						case AdoDataTypes.adVarChar:
							{
								// Strings need at least two bytes before reading.
								if (!data.CanReadBytes(2))
									return null;
								stringVal = data.ReadANSIString();
								break;
							}
						case AdoDataTypes.adGUID:
							{
								if (!data.CanReadBytes(16))
									return null;
								transactionId = data.ReadGuid();
								break;
							}
						default:
							{
								// Column types not handled here are skipped by their declared
								// size, keeping the stream aligned for the next column.
								if (!data.CanReadBytes(_metaData[col].FieldSize))
									return null;
								data.SkipBytes(_metaData[col].FieldSize);
								break;
							}
					}

					// Column names with no match below are read but ignored.
					string fieldName = _metaData[col].FieldName;

					if (string.Compare(fieldName, TradeInfoColumnNames.EntityType, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Type = (TradeInfoTypes) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.EntityEvent, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.EventType = (TradeInfoEvent) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.TransactionId, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.TransactionId = transactionId;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.UserID, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.UserId = intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.AccountID, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.AccountId = stringVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.EntityID, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Id = intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.InstrumentType, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.InstrumentType = (InstrumentTypes) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.Symbol, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Symbol = stringVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.BuySell, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.BuySell = (BuySellType) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.Amount, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Amount = doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.TradeType, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.TradeType = (TradeType) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.Price, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Price = doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.Decimals, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Decimals = intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.TotalCost, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.TotalCost = doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.Currency, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.Currency = stringVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.ValueDate, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.ValueDate = dateVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.ExecutionTime, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.ExecutionTime = dateVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.SpotPrice, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.SpotPrice = doubleVal;
					}
					else if (string.Compare(fieldName,TradeInfoColumnNames.Swap,StringComparison.InvariantCultureIgnoreCase) == 0 )
					{
						tradeInfoBase.Swap= doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.ExpiryDate, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.ExpiryDate = dateVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.CallPut, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.CallPut = intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.StrikePrice, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.StrikePrice = doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.LowerBarrier, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.LowerBarrier= doubleVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.UpperBarrier, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.UpperBarrier= doubleVal;
					}
					else if ( string.Compare(fieldName,TradeInfoColumnNames.OpenClose,StringComparison.InvariantCultureIgnoreCase)==0)
					{
						tradeInfoBase.OpenClose=(OpenCloseType) intVal;
					}
					else if (string.Compare(fieldName, TradeInfoColumnNames.SourceOrderId, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						tradeInfoBase.SourceOrderId = intVal;
					}

				}

				TradeInfo tradeInfo = new TradeInfo(tradeInfoBase);

				tradeInfoList.Add(tradeInfo);
			}

			return tradeInfoList;
		}

		/// <summary>
		/// Update rows are appended to the cache and passed on as updates once the snapshot is
		/// complete.
		/// </summary>
		private bool TreatUpdateMessage(MsgStream data)
		{
			// Data that arrives after unsubscribing is accepted and dropped.
			if (_typeSubscrMask == TradeInfoTypes.None)
				return true;

			TradeInfoList tradeInfoList = ReadTradeInfosFromStream(data);
			if (tradeInfoList == null)
				return false;

			lock (_tradeInfosLock)
			{
				_tradeInfos.AddRange(tradeInfoList);
			}

			UpdateSubscribers(tradeInfoList,true);

			return true;
		}

		private bool TreatSnapshotMessage(MsgStream data)
		{
			if (_typeSubscrMask == TradeInfoTypes.None)
				return true;

			if (!data.CanReadBytes(2))
				return false;
			
			int columnCount = data.ReadShort();
			// The layout array is only reallocated when the column count changes; otherwise the
			// old entries are overwritten in place.
			if (columnCount != _msgFields)
			{
				_metaData=new FieldDefinition[columnCount];
				_msgFields=columnCount;
			}

			for (int col = 0; col < columnCount; col++)
			{
				if (!data.CanReadBytes(2))
					return false;

				// FieldDefinition is a struct, so writing through the array index changes the
				// stored element itself.
				_metaData[col].FieldName = data.ReadANSIString();

				if (!data.CanReadBytes(2))
					return false;

				_metaData[col].FieldDataType = (AdoDataTypes) data.ReadShort();

				if (!data.CanReadBytes(2))
					return false;

				_metaData[col].FieldSize = data.ReadShort();

				if (!data.CanReadBytes(4))
					return false;

				// Each column definition ends with four bytes that are skipped.
				data.SkipInt32();
				// field attribs (caption, nullable, etc.)
			}

			// A snapshot starts a new data set, so the cache is emptied and each subscriber told
			// to clear before rows are read.
			ClearCache();
			ClearSubscribers();

			if (!data.CanReadBytes(2))
				return false;

			// The row count is only peeked, not consumed, because TreatMoreDataMessage reads it
			// again.
			int rowCount = data.PeekShort();

			if (rowCount > 0) 
			{
				_snapshotContainedData = true;
				TreatMoreDataMessage(data);
			}
			else 
			{
				// An empty snapshot is complete at once; subscribers get only the clear
				// notification and no data.
				_snapshotCompleted = true;
				_snapshotContainedData = false;
			}

			return true;
		}

		private void ClearSubscribers()
		{
			List<Subscriber> captions;
			lock (_subscribersLock)
			{
				// Subscribers are copied under the lock and called outside it, so handlers don't
				// run while the lock is held.
				captions = new List<Subscriber>(_subscribers.Values);
			}

			foreach (Subscriber subscriber in captions)
			{
				subscriber.ClearData();
			}
		}

		private bool TreatMoreDataMessage(MsgStream data)
		{
			if (_typeSubscrMask == TradeInfoTypes.None)
				return true;

			TradeInfoList tradeInfoList = ReadTradeInfosFromStream(data);
			if (tradeInfoList == null)
				return false;

			lock (_tradeInfosLock)
			{
				// Each bulk is put in front of the rows already cached, while live updates go to
				// the end.
				_tradeInfos.InsertRange(0,tradeInfoList);
			}

			// The trailing flag is true when the server has nothing more; if it is missing, the
			// previous value stays, which Subscribe reset to false, so the data counts as
			// complete.
			if (data.CanReadBytes(1))
				_moreDataOnServer = !data.ReadBoolean();

			if (!_moreDataOnServer)
			{
				_moreDataOnServer = false;
				_snapshotCompleted = true;
				// On completion every subscriber gets the whole cache, filtered by its own
				// settings, as a non-update delivery.
				UpdateSubscribers(_tradeInfos,false);
			}

			return true;
		}

		private CacheResult UpdateSubscription(TradeInfoTypes typeMask, int daysBackInSnapshot, int maxRecordsInSnapshot)
		{
			CacheResult cacheResult=CacheResult.None;

			// Example: with mask A, 5 days and 100 records stored, a request for A, 3 days and 50
			// records is already covered; a request for 7 days leads to Subscribe(A, 7, 100).
			if ((_typeSubscrMask & typeMask) != typeMask
				|| daysBackInSnapshot> _daysBackInSnapshot
				|| maxRecordsInSnapshot > _maxRecordsInSnapshot)
			{
				// The request is merged into the stored mask, days and limit, so the other
				// subscribers keep what they asked for. When the send fails, the result stays
				// None, which means neither loading nor up to date.
				if (Subscribe(_typeSubscrMask | typeMask, Math.Max(_daysBackInSnapshot, daysBackInSnapshot), Math.Max(_maxRecordsInSnapshot, maxRecordsInSnapshot)))
				{
					cacheResult = CacheResult.NeedToLoad;
				}
			}
			// already up to date
			else
			{
				cacheResult = CacheResult.AlreadyUpToDate;
			}

			return cacheResult;
		}

		private bool Subscribe(TradeInfoTypes typeMask, int daysBackInSnapshot, int maxRecordsInSnapshot)
		{
			// With the same mask, more days and a snapshot that held rows, the subscription is
			// extended: handlers are cleared, the cache is kept and only older data is asked for.
			bool sameMask=(_typeSubscrMask == typeMask && daysBackInSnapshot > _daysBackInSnapshot && (_snapshotContainedData));
			if (!sameMask)
			{
				// Otherwise the open subscription is closed first, and the cache is emptied when
				// the new snapshot arrives.
				Unsubscribe();
			}
			else
			{
				ClearSubscribers();
			}

			_typeSubscrMask = typeMask;
			_daysBackInSnapshot = daysBackInSnapshot;
			_maxRecordsInSnapshot = maxRecordsInSnapshot;
			_moreDataOnServer = false;
			_snapshotCompleted = false;

			if (sameMask)
				return RequestMoreData();

			_snapshotContainedData = false;
			if (Log.IsDebugEnabled)
				Log.DebugFormat("TradeInfoSupport.Subscribe: "
								+ "mask={0}, "
								+ "days={1}, "
								+ "maxRecords={2}"
								, typeMask
								, daysBackInSnapshot
								, maxRecordsInSnapshot);

			MsgStream message = new MsgStream();
			// Request layout: sub-function byte, then type mask, days back and record limit as
			// integers.
			message.WriteByte((byte)TbSubscrSubFunc.SubscribeBulk);

			message.WriteInt((int)typeMask);
			message.WriteInt(daysBackInSnapshot);
			message.WriteInt(maxRecordsInSnapshot);

			return Send(MessageTypes.OTS_PROGRAM_DATA, message);
		}

		private bool RequestMoreData()
		{
			// Returns false without sending only when no mask is set and the server still reports
			// more data.
			if (_typeSubscrMask == TradeInfoTypes.None && _moreDataOnServer)
				return false;

			if (Log.IsDebugEnabled)
				Log.DebugFormat("TradeInfoSupport.RequestMoreData: "
								+ "days={0}, "
								+ "maxRecords={1}"
								, _daysBackInSnapshot
								, _maxRecordsInSnapshot);

			// The server is asked only for the records still missing from the limit, but at least
			// one: with a limit of 500, 480 cached gives 20 and 600 cached gives 1.
			int maxRecordsRemainedInSnapshot=Math.Max(_maxRecordsInSnapshot-_tradeInfos.Count,1);
			
			MsgStream message = new MsgStream();
			message.WriteByte((byte)TbSubscrSubFunc.RequestMoreDataBulk);

			message.WriteInt(_daysBackInSnapshot);
			message.WriteInt(maxRecordsRemainedInSnapshot);

			return Send(MessageTypes.OTS_PROGRAM_DATA, message);
		}

		private bool Unsubscribe()
		{
			// Nothing is sent when no subscription is open, and the result is false.
			if (_typeSubscrMask == TradeInfoTypes.None)
				return false;

			if (Log.IsDebugEnabled)
				Log.Debug("TradeInfoSupport.Unsubscribe");

			// State is reset before sending; days and record limit are kept, but with a None mask
			// the next UpdateSubscription call always subscribes again.
			_typeSubscrMask = TradeInfoTypes.None;
			_moreDataOnServer = false;
			_snapshotCompleted = false;
			_snapshotContainedData = false;

			MsgStream message = new MsgStream(1);
			message.WriteByte((byte)TbSubscrSubFunc.Unsubscribe);

			return Send(MessageTypes.OTS_PROGRAM_DATA, message);
		}

		private void UpdateSubscribers(IList<TradeInfo> infos,bool isUpdate)
		{
			// Nothing reaches subscribers until the snapshot is complete, so they never see a
			// partial data set.
			if (!_snapshotCompleted)
				return;

			List<Subscriber> subscribers;
			lock(_subscribersLock)
			{
				subscribers=new List<Subscriber>(_subscribers.Values);
			}

			foreach (Subscriber subscriber in subscribers)
			{
				subscriber.Update(infos,isUpdate);
			}
		}

		private void ClearCache()
		{
			lock (_tradeInfosLock)
			{
				_tradeInfos.Clear();
			}
		}

		[Conditional("DEBUG")]
		private static void DebugPrint(string text)
		{
		}

		/// <summary>
		/// Sub-function codes carried in the first byte of OTS_PROGRAM_DATA bodies; the values must
		/// match the server's.
		/// </summary>
		private enum TbSubscrSubFunc
		{
			Unsubscribe = 2,
			Update = 4,
			SubscribeBulk = 7,
			SnapshotBulk = 8,
			RequestMoreDataBulk = 9,
			MoreDataBulk = 10,
		};

		/// <summary>
		/// Name, type and byte size of one column, as read from a snapshot.
		/// </summary>
		private struct FieldDefinition
		{
			public string FieldName;
			public AdoDataTypes FieldDataType;
			public int FieldSize;
		};
	}
}
