/*
 * Keeps live trade-feed price subscriptions in step with the items a list currently shows. When
 * the list reports a new ItemsInView, possibly after a 500 ms debounce, items that left the view
 * are unsubscribed and items now in view are subscribed. Each subscription gets a numeric id, a
 * SubscriptionState and one ITrade feed chosen by instrument type. Feed events are mapped back to
 * their state through a reverse dictionary and then to the visible item, whose price is updated
 * before FirePriceChanged is raised. Suspend and Resume switch every feed between no instrument
 * and its stored instrument without dropping subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
	public class PriceManager<T> : IDisposable where T : class, IPriceSubscriptionModelItem
	{
		private readonly PriceSubscriptionListBase<T> _subscriptionList;
		/// <summary>
		/// Fields requested from every feed through SetFieldSubscription, captured once from the
		/// list.
		/// </summary>
		private readonly TradeFeedField[] _dataFieldSubscriptions;

		/// <summary>
		/// When true, view changes are debounced and each subscription caches its received fields,
		/// so an item can be given a full snapshot; the constructor overwrites this initializer.
		/// </summary>
		private readonly bool _useSubscriptionTimer = true;
		private Timer _subscriptionDelayTimer;

		/// <summary>
		/// Next id handed out by GetSubscriptionId; it only grows until Dispose resets it to zero.
		/// </summary>
		private int _nextSubscriptionId;
		/// <summary>
		/// Snapshot of the view as of the last UpdateSubscriptionsForItemsInView, used to find
		/// which items have left it.
		/// </summary>
		private List<T> _itemsInView = new List<T>();
		private readonly Dictionary<int, SubscriptionState> _subscriptions = new Dictionary<int, SubscriptionState>();
		/// <summary>
		/// _tradeFeeds and _tradeFeedsReverse form a two-way map between subscription id and feed;
		/// UpdateSubscription adds to both and Unsubscribe removes from both, so event handlers can
		/// find the state from the sender.
		/// </summary>
		private readonly Dictionary<int, ITrade> _tradeFeeds = new Dictionary<int, ITrade>();
		private readonly Dictionary<ITrade, int> _tradeFeedsReverse = new Dictionary<ITrade, int>();
		/// <summary>
		/// While true, Subscribe(ITrade) sends SetNoInstrument instead of the stored instrument, so
		/// feeds created during suspension stay idle until Resume.
		/// </summary>
		private bool _suspended;

		private IServiceProviderExt ServiceProvider { get; set; }

		/// <summary>
		/// With createSuspended, feeds created before the first Resume are given no instrument.
		/// </summary>
		public PriceManager(PriceSubscriptionListBase<T> subscriptionList, IServiceProviderExt serviceProvider, bool useSubscriptionTimer = true, bool createSuspended = false)
		{
			ServiceProvider = serviceProvider;
			_subscriptionList = subscriptionList;
			_dataFieldSubscriptions = subscriptionList.DataFieldSubscriptions;
			_useSubscriptionTimer = useSubscriptionTimer;
			_suspended = createSuspended;

			_subscriptionList.PropertyChanged += SubscriptionList_PropertyChanged;
			_subscriptionList.ItemUpdated += SubscriptionList_ItemUpdated;

            if(_useSubscriptionTimer)
            {
                // A Windows Forms timer raises Tick through the message loop of the thread that
                // created it.
                _subscriptionDelayTimer = new Timer();
                _subscriptionDelayTimer.Tick += SubscriptionDelayTimer_Tick;
                _subscriptionDelayTimer.Interval = 500;
            }
		}

		public void Dispose()
		{
			if (_subscriptionDelayTimer != null)
			{
				_subscriptionDelayTimer.Dispose();
				_subscriptionDelayTimer = null;
			}

			if (_subscriptionList != null)
			{
				_subscriptionList.PropertyChanged -= SubscriptionList_PropertyChanged;
				_subscriptionList.ItemUpdated -= SubscriptionList_ItemUpdated;
			}

			// Feeds are disposed before the maps are cleared, because clearing drops the
			// references this class holds to them.
			foreach (ITrade trade in _tradeFeeds.Values)
			{
				trade.Dispose();
			}

			if (_subscriptions != null)
			{
				_subscriptions.Clear();
			}

			if (_tradeFeeds != null)
			{
				_tradeFeeds.Clear();
			}

			_nextSubscriptionId = 0;
		}

		private void SubscriptionDelayTimer_Tick(object sender, EventArgs e)
		{
			// Stopped first so the timer fires once per burst of view changes instead of every 500
			// ms.
			_subscriptionDelayTimer.Stop();
			UpdateSubscriptionsForItemsInView();
		}

		private void SubscriptionList_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "ItemsInView")
			{
                if (_useSubscriptionTimer)
                {
                    // Stop followed by Start restarts the 500 ms interval, so several view changes
                    // within that time lead to a single refresh after the last one.
                    _subscriptionDelayTimer.Stop();
                    _subscriptionDelayTimer.Start();
                }
                else
                {
                    UpdateSubscriptionsForItemsInView();
                }
			}
		}

		private void SubscriptionList_ItemUpdated(object sender, ItemUpdatedEventArgs<T> e)
		{
            var item = e.UpdatedItem;
			// Items without a valid instrument keep their current subscription untouched.
			if (item.InstrumentData == null || ! item.InstrumentData.IsValid) 
                return;

			// Unsubscribe removes the state and disposes the feed; Subscribe then builds a fresh
			// state and feed under the same id, since the id is already non-negative.
			Unsubscribe(item.SubscriptionId);
			Subscribe(item);
		}

		private void trade_InvalidInstrument(object sender, RejectedEventArgs e)
		{
			var trade = sender as ITrade;

			// Senders missing from _tradeFeedsReverse, such as feeds already unsubscribed, are
			// ignored.
			var subs = GetSubscription(trade);
			if (subs == null) 
				return;

			var item = GetModelItemForSubscription(subs);

		    if (item == null) return;

		    item.SubscriptionRejected(e.Reason);
		    _subscriptionList.FirePriceChanged(item);
		}

		private T GetModelItemForSubscription(SubscriptionState subs)
		{
            // Only items currently in view are searched, so events for off-screen subscriptions
            // find no item and the callers drop them.
            return _subscriptionList.ItemsInView.FirstOrDefault(i => i.SubscriptionId == subs.UniqueId);
		}

		private void trade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			var trade = sender as ITrade;

			// On a standard login the stored instrument is sent again, or SetNoInstrument while
			// suspended.
			if (e.IsLoggedInStandard)
			{
				Subscribe(trade);
				return;
			}
			
			var subs = GetSubscription(trade);
			if (subs == null) 
				return;

		    var item = GetModelItemForSubscription(subs);
			if (item == null) 
				return;
			
			// Any other connection state clears the visible item's price.
			item.ClearCurrentPrice();
		}

		private void trade_TradeDataUpdated(object sender, TradeFeedUpdateEventArgs e)
		{
		    var trade = sender as ITrade;
			var subs = GetSubscription(trade);
			if (subs == null) 
				return;

			// In timer mode every field is cached as its latest value, so the whole set can later
			// be handed to an item that has no price yet.
			if (_useSubscriptionTimer)
			{
				foreach (var field in e.UpdatedFields)
				{
					if (subs.Data.ContainsKey(field.Field))
					{
						subs.Data[field.Field] = field;
					}
					else
					{
						subs.Data.Add(field.Field, field);
					}
				}
			}

		    var item = GetModelItemForSubscription(subs);
			if (item == null) 
				return;

			// An item without a price yet gets the whole cache, for example a bid from an earlier
			// update plus an ask from this one; otherwise only this update's fields are passed.
			if (_useSubscriptionTimer && item.CurrentPriceReceived == false)
			{
				item.UpdatePrice(new List<FeedData>(subs.Data.Values));
			}
			else
			{
				item.UpdatePrice(new List<FeedData>(e.UpdatedFields));
			}

			_subscriptionList.FirePriceChanged(item);
		}

		private void UpdateSubscriptionsForItemsInView()
		{
			var removedItems = new List<T>();
			// Items found in the new view are removed from this copy, so what remains are the
			// items that have left the view.
			var leftoverOldItemsInView = new List<T>(_itemsInView);
				
			var newItemsInView = new List<T>(_subscriptionList.ItemsInView);
			foreach (var item in newItemsInView)
			{
				if (leftoverOldItemsInView.Contains(item))
				{
					leftoverOldItemsInView.Remove(item);
					continue;
				}
					
				// Collects items that are newly in view and were absent from the previous
				// snapshot.
				removedItems.Add(item);
			}

			foreach (var item in leftoverOldItemsInView)
			{
				item.ClearCurrentPrice();
				_subscriptionList.FirePriceChanged(item);
			}

			// Both items that left and items that just entered get their price cleared and a
			// change fired, so no price from an earlier subscription stays shown.
			foreach (var item in removedItems)
			{
				item.ClearCurrentPrice();
				_subscriptionList.FirePriceChanged(item);
			}

			// The snapshot is replaced before subscribing, so the next refresh compares against
			// this view even if some subscriptions fail.
			_itemsInView = newItemsInView;

			// Items with no valid instrument are skipped, leaving any subscription they hold in
			// place.
			foreach (var item in leftoverOldItemsInView)
			{
				if (item.InstrumentData == null || !item.InstrumentData.IsValid) 
					continue;
				
				Unsubscribe(item.SubscriptionId);
			}

			// Every item in view goes to Subscribe, including ones already subscribed; Subscribe
			// only contacts the feed when something has changed.
			foreach (var item in newItemsInView)
			{
				if (item.InstrumentData == null || !item.InstrumentData.IsValid || item.AccountID == null)
					continue;

				// On failure the partly built state and feed are removed and the id is reset to
				// -1, so the next attempt allocates a new id.
				if (! Subscribe(item))
				{
					Unsubscribe(item.SubscriptionId);
					item.SubscriptionId = -1;
				}
			}
		}

		public void Suspend()
		{
			_suspended = true;
			// Feeds keep their subscriptions; only their instrument is withdrawn.
			foreach (var trade in _tradeFeedsReverse.Keys)
			{
				Suspend(trade);
			}

			// Prices are cleared on all items, not only visible ones, and the caches are emptied
			// so nothing from before the suspension is handed out later.
			foreach (var item in _subscriptionList.AllItems)
			{
				item.ClearCurrentPrice();
			}

			foreach (var subs in _subscriptions.Values)
			{
				subs.Data.Clear();
			}
		}

		public void Resume()
		{
			_suspended = false;
			// Each feed is given its stored instrument again; prices then arrive through
			// trade_TradeDataUpdated.
			foreach (var trade in _tradeFeedsReverse.Keys)
			{
				Resume(trade);
			}
		}

		private int GetSubscriptionId(int id)
		{
			// A negative id marks an item with no subscription yet; with the counter at 5, id -1
			// becomes 5 and the counter 6, while id 3 is returned unchanged.
			if (id < 0)
			{
				if (_nextSubscriptionId == int.MaxValue)
				{
					// Throws instead of wrapping, so ids never turn negative or repeat.
					throw new InvalidOperationException("Subscription ID out of range");
				}
				id = _nextSubscriptionId++;
			}

			return id;
		}

		/// <summary>
		/// Withdraws or sets the feed's instrument depending on the suspended flag, returning the
		/// feed's own result.
		/// </summary>
		private bool Subscribe(ITrade tradeBase)
		{
			if (_suspended)
			{
				return Suspend(tradeBase);
			}

			return Resume(tradeBase);
		}

		private bool Suspend(ITrade tradeBase)
		{
			return tradeBase.SetNoInstrument();
		}

		private bool Resume(ITrade tradeBase)
		{
			// The first interface the feed implements decides which call is made; several calls
			// cast Amount to int, dropping any fraction, so 10.7 becomes 10.
			var subs = GetSubscription(tradeBase);

			if (subs != null)
			{
			    var forexTrade = tradeBase as IForexTrade;
				if (forexTrade != null)
				{
					return forexTrade.SetInstrument(subs.Account, subs.Instrument, subs.ContractParameters, subs.Amount, subs.ClosePositionId);
                }

			    var stockTrade = tradeBase as IStockTrade;
				if (stockTrade != null)
				{
					return stockTrade.SetOrderInstrument(subs.Account, subs.Instrument, (int)subs.Amount, 0);
				}

			    var cfdTrade = tradeBase as ICfdTrade;
                if (cfdTrade != null)
                {
                    return cfdTrade.SetQuickTradeInstrument(subs.Account, subs.Instrument, subs.Amount, subs.ClosePositionId);
                }

                var mutualFundsTrade = tradeBase as IMutualFundsTrade;
                if (mutualFundsTrade != null)
                {
                    return mutualFundsTrade.SetInstrument(subs.Account, subs.Instrument, (int)subs.Amount, subs.ClosePositionId);
                }

                var contractFuturesTrade = tradeBase as IContractFuturesTrade;
                if (contractFuturesTrade != null)
                {
                    return contractFuturesTrade.SetOrderInstrument(subs.Account, subs.Instrument, (int)subs.Amount, false, 0);
                }

                var optionTrade = tradeBase as IOptionTrade;
                if (optionTrade != null)
                {
                    return optionTrade.SetOrderInstrument(subs.Account, subs.Instrument, (int)subs.Amount);
                }

                var futuresStrategiesTrade = tradeBase as IFuturesStrategiesTrade;
                if (futuresStrategiesTrade != null)
                {
                    return futuresStrategiesTrade.SetOrderInstrument(subs.Account, subs.Instrument, (int)subs.Amount, false);
                }
			}

			// Returns false when the feed has no subscription or implements none of these
			// interfaces.
			return false;
		}

		private bool Subscribe(T info)
		{
			// Assigns an id on first use; the id stays on the item for later calls.
			info.SubscriptionId = GetSubscriptionId(info.SubscriptionId);
			SubscriptionState state;
			var needsFollowUpSubscription = false;

			// An existing state is compared with the item, and the feed is contacted again only if
			// the instrument, account, contract parameters, amount or close position id differ.
			if (_subscriptions.TryGetValue(info.SubscriptionId, out state))
			{
				if (state.Instrument != info.InstrumentData ||
						state.Account != info.AccountID ||
						state.ContractParameters != info.ContractParameters)
				{
					state.Instrument = info.InstrumentData;
					// A new ContractParameters is built from the item's instead of sharing the
					// item's instance.
					state.ContractParameters = info.ContractParameters != null ? new ContractParameters(info.ContractParameters) : null;
					state.Account = info.AccountID;
					needsFollowUpSubscription = true;
				}
			}
			else
			{
				// A new state always gets a ContractParameters object, an empty one when the item
				// has none.
				var contractParams = info.ContractParameters != null ? new ContractParameters(info.ContractParameters) : new ContractParameters();
				state = new SubscriptionState
				{
					Account = info.AccountID,
					Instrument = info.InstrumentData,
					UniqueId = info.SubscriptionId,
					ContractParameters = contractParams,
					Data = new Dictionary<TradeFeedField, FeedData>()
				};

				_subscriptions[info.SubscriptionId] = state;
				needsFollowUpSubscription = true;
			}

			if (state.Amount != info.Amount)
			{
				state.Amount = info.Amount;
				needsFollowUpSubscription = true;
			}

			if (state.ClosePositionId != info.ClosePositionId)
			{
				state.ClosePositionId = info.ClosePositionId;
				needsFollowUpSubscription = true;
			}

			if (needsFollowUpSubscription)
			{
				// Cached fields were received under the old parameters, so they are dropped before
				// resubscribing.
				state.Data.Clear();
				return UpdateSubscription(state.UniqueId);
			}

		    // With nothing changed the feed is left alone; in timer mode an item without a price
		    // is given the cached fields if there are any.
		    if (!_useSubscriptionTimer || info.CurrentPriceReceived || state.Data.Count <= 0) return true;

		    info.UpdatePrice(new List<FeedData>(state.Data.Values));
		    _subscriptionList.FirePriceChanged(info);

		    return true;
		}

		/// <summary>
		/// Picks a feed type from the instrument type, creates and wires a new feed unless this id
		/// already has one, then sends the instrument. Returns false if the state is gone, no feed
		/// can be obtained, or the type matches no branch.
		/// </summary>
		private bool UpdateSubscription(int uniqueId)
		{
			SubscriptionState state;
			_subscriptions.TryGetValue(uniqueId, out state);

			if (state == null)
			{
				return false;
			}

			ITrade tempTrade;

			_tradeFeeds.TryGetValue(state.UniqueId, out tempTrade);

			// Branches are tested in order and the first match wins; most test flag bits with &,
			// while stocks and indices need an exact type.
			if ((state.Instrument.Type & (InstrumentTypes.CorporateBond | InstrumentTypes.Coin |
			                              InstrumentTypes.Currency | InstrumentTypes.ForexPair)) > 0)
			{
				// An existing feed of another interface casts to null here, so an instrument type
				// change that needs a different feed makes this return false.
				var trade = tempTrade != null ? tempTrade as IForexTrade : ServiceProvider.GetService<IForexTrade>();
				if (trade == null)
				{
					return false;
				}

				// Only a newly created feed is hooked up and entered in both maps; a reused feed
				// already is.
				if (tempTrade == null)
				{
					trade.TradeFeedUpdate += trade_TradeDataUpdated;
					trade.ConnectionStateChanged += trade_ConnectionStateChanged;
					trade.InvalidInstrument += trade_InvalidInstrument;
					_tradeFeeds[state.UniqueId] = trade;
					_tradeFeedsReverse[trade] = state.UniqueId;
				}

				// The field list is set again on every call, before the instrument is sent.
				trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

				return Subscribe(trade);
			}

			if (state.Instrument.Type == InstrumentTypes.Stock || state.Instrument.Type == InstrumentTypes.Index)
			{
			    var trade = tempTrade != null ? tempTrade as IStockTrade : ServiceProvider.GetService<IStockTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            if ((state.Instrument.Type & InstrumentTypes.Futures) > 0)
            {
                var trade = tempTrade != null ? tempTrade as IContractFuturesTrade : ServiceProvider.GetService<IContractFuturesTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            if ((state.Instrument.Type & InstrumentTypes.CustomFuturesStrategy) > 0)
            {
                var trade = tempTrade != null ? tempTrade as IFuturesStrategiesTrade : ServiceProvider.GetService<IFuturesStrategiesTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            if ((state.Instrument.Type & (InstrumentTypes.CFD | InstrumentTypes.CfdFuturesPair)) > 0)
            {
                var trade = tempTrade != null ? tempTrade as ICfdTrade : ServiceProvider.GetService<ICfdTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            if ((state.Instrument.Type & InstrumentTypes.MutualFunds) > 0)
            {
                var trade = tempTrade != null ? tempTrade as IMutualFundsTrade : ServiceProvider.GetService<IMutualFundsTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            if ((state.Instrument.Type & (InstrumentTypes.EquityOption | InstrumentTypes.Option | InstrumentTypes.CustomOptionStrategy)) > 0)
            {
                var trade = tempTrade != null ? tempTrade as IOptionTrade : ServiceProvider.GetService<IOptionTrade>();
                if (trade == null)
                {
                    return false;
                }

                if (tempTrade == null)
                {
                    trade.TradeFeedUpdate += trade_TradeDataUpdated;
                    trade.ConnectionStateChanged += trade_ConnectionStateChanged;
                    trade.InvalidInstrument += trade_InvalidInstrument;
                    _tradeFeeds[state.UniqueId] = trade;
                    _tradeFeedsReverse[trade] = state.UniqueId;
                }

                trade.SetFieldSubscription(TradeFeedSubscriptionOptions.Updated, _dataFieldSubscriptions);

                return Subscribe(trade);
            }

            // No known instrument type matched, so no feed is created.
            return false;
		}

		/// <summary>
		/// Removes the state and its feed together; returns true even when the id had no
		/// subscription, such as -1.
		/// </summary>
		private bool Unsubscribe(int uniqueId)
		{
			SubscriptionState state;
			if (_subscriptions.TryGetValue(uniqueId, out state))
			{
				_subscriptions.Remove(uniqueId);

				ITrade tempTrade;
				if (_tradeFeeds.TryGetValue(uniqueId, out tempTrade))
				{
					_tradeFeedsReverse.Remove(tempTrade);
					// The reverse entry is removed first, so later events from this feed no longer
					// resolve to a state.
					tempTrade.Dispose();

					_tradeFeeds.Remove(uniqueId);
				}
			}

			return true;
		}

		private SubscriptionState GetSubscription(ITrade tradeBase)
		{
			SubscriptionState state = null;
			int index;

			// A null sender, for example one that is not an ITrade, gives null.
			if (tradeBase != null && _tradeFeedsReverse.TryGetValue(tradeBase, out index))
			{
				_subscriptions.TryGetValue(index, out state);
			}

			return state;
		}

		/// <summary>
		/// Per-subscription record of what was last sent to the feed, used both to detect changes
		/// and to resend on login or Resume.
		/// </summary>
		private class SubscriptionState
		{
			public int UniqueId { get; set; }
			public Instrument Instrument { get; set; }
			public int ClosePositionId { get; set; }
			public string Account { get; set; }
			public double Amount { get; set; }
			public ContractParameters ContractParameters { get; set; }
			/// <summary>
			/// Latest value of each feed field; filled only in timer mode.
			/// </summary>
			public Dictionary<TradeFeedField, FeedData> Data { get; set; }
		}
	}
}
