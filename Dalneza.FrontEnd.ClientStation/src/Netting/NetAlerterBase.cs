using System;
using System.Collections.Generic;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
  /// <summary>
  /// Keeps the netted entries for one instrument and one account, rebuilding them from the
  /// positions and orders cache on each cache update.
  /// </summary>
  public abstract class NetAlerterBase<T> : InstrumentAlerterBase<T, InstrumentContract>, INetAlerterBase<T, InstrumentContract>, IDisposable
    where T : ISubscriptionCarrier<InstrumentContract>
  {
    #region Private data members
    /// <summary>Flag indicating whether we are subscribed to the cache.</summary>
    private bool _isCacheSubscribedTo;
    #endregion

    protected readonly List<T> NetList = new List<T>();
    protected readonly bool IncludeZeroEntries;
    #region Constructor, destructor

    protected NetAlerterBase(IServiceProviderExt serviceProvider, bool sendUpdateWhenAdding, bool includeZeroEntries)
      : base(serviceProvider, sendUpdateWhenAdding)
    {
      PositionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();
      IncludeZeroEntries = includeZeroEntries;
    }

    protected override void Dispose(bool disposing)
    {
      // If disposing equals true, dispose all managed and unmanaged resources.
      if (disposing && PositionsAndOrdersCache != null)
      {
        // This must run before the cache is nulled, because it does nothing once
        // PositionsAndOrdersCache is null.
        UnsubscribeFromCache();

        ((IDisposable)PositionsAndOrdersCache).Dispose();
        // Cleared so that a second Dispose call skips this block.
        PositionsAndOrdersCache = null;
      }

      base.Dispose(disposing);
    }
    #endregion

    #region Public properties and Methods

    public string Account { get; private set; }

    #endregion

    #region Protected properties and methods
    /// <summary>The netted entries for the current instrument and account.</summary>
    protected override IList<T> InfoCollection => NetList;

    /// <summary>Reference to the StpFramework's Position and Orders cache.</summary>
    protected IPositionsAndOrdersCache PositionsAndOrdersCache { get; private set; }

    /// <summary>
    /// Subscribes for updates of any positions/orders for the specified account.
    /// Ignores the call in no instrument/account is specified or if subscriptions already exists.
    /// </summary>
    private void SubscribeToCache()
    {
      // Needs a cache and an account. The call is ignored while a subscription is held.
      if (PositionsAndOrdersCache != null &&
          !string.IsNullOrEmpty(Account) &&
          !_isCacheSubscribedTo)
      {
        CacheResult result = RequestCacheUpdate(Account, CacheUpdated);
        // The flag is set whatever the result, so a later UnsubscribeFromCache still releases the
        // request. SubscribeToCache will not repeat it while the flag stays set.
        _isCacheSubscribedTo = true;

        ClientStation.Log.Debug($"NetPositionAlerter.SubscribeToCache(): CacheResult = {result}");

        switch (result)
        {
          case CacheResult.ItemFound:
          case CacheResult.SubscribedToBannerAndAwaitingUpdate:
          case CacheResult.NoItemFound:
          case CacheResult.ItemNotFoundFromUpdate:
          // Only the three results below are logged as errors. Every other value, including
          // unlisted ones, is ignored.
          default:
            break;
          case CacheResult.InvalidArgs:
          case CacheResult.SubscribedToBannerAndNoItemReturned:
          case CacheResult.TransmitToServerFailed:
            ClientStation.Log.Error($"NetPositionAlerter.SubscribeToCache(): Unable to retrieve positions/orers list for account '{Account}'. Cache result = {result}");
            break;
        }
      }
    }

    /// <summary>
    /// Receives notifications whenever any cache items for the account currently being subscribed to
    /// are updated.
    /// </summary>
    /// <param name="sender">Object where the event originated.</param>
    /// <param name="e">Object containing the event data.</param>
    private void CacheUpdated(object sender, CacheUpdatedEventArgs e)
    {
      // The list is rebuilt before updates are sent, so listeners see the new netting.
      UpdateNetList();
      SendUpdates();
    }

    /// <summary>
    /// Unsubscribes for Positions and Orders cache updates for the current account.
    /// </summary>
    private void UnsubscribeFromCache()
    {
      if (PositionsAndOrdersCache != null && _isCacheSubscribedTo)
      {
        PositionsAndOrdersCache.UnsubscribeAll(this);
        _isCacheSubscribedTo = false;
      }
    }

    protected abstract void UpdateNetList();

    protected abstract CacheResult RequestCacheUpdate(string account, EventHandler<CacheUpdatedEventArgs> callback);

    protected override void SubscriptionsChanged()
    {
      // Rebuilds the list only; no updates are sent from here.
      UpdateNetList();
    }

    #endregion

    #region INetAlerterBase<T> implementation

    public bool AlreadySingleSubscribedTo(InstrumentContract instrument, string account)
    {
      if (account != null)
        account = account.Trim();

      // True only for exactly one subscription, on that instrument, with the same account ignoring
      // case and surrounding spaces. A null account matches only while no account is stored.
      return Subscriptions.Count == 1 &&
             AlreadySubscribedTo(instrument) &&
             string.Compare(Account, account, true, CultureInfo.InvariantCulture) == 0;
    }


    public void SetSingleSubscription(InstrumentContract instrument, string account)
    {
      bool accountChanged = false;

      if (account != null)
        account = account.Trim();

      // If the account was specified and it changed, store it and make sure we subscribe to the cache
      if (!string.IsNullOrEmpty(account) &&
          string.Compare(Account, account, true, CultureInfo.InvariantCulture) != 0)
      {
        // The account is trimmed and compared case-insensitively. A null, empty or whitespace-only
        // account never replaces the stored one, so then only the instrument can change.
        Account = account;
        accountChanged = true;
      }

      // If we're already subscribed, no point in doing it again.
      if (Subscriptions.Count == 1 && AlreadySubscribedTo(instrument) && !accountChanged)
        return;

      // Save the current subscription count
      var wasAlreadySubscribed = Subscriptions.Count > 0;

      // If we changed, clear any current subscriptions
      if (wasAlreadySubscribed)
        Subscriptions.Clear();

      // If the instrument is valid, subscribe to updates
      if (instrument != null && instrument.Instrument != null)
      {
        AddSubscription(instrument);
      }
      // If there was a subscription and it changed, notify any interested parties
      else if (wasAlreadySubscribed | accountChanged)
      {
        // Reached when the instrument is null or has no Instrument. Listeners are told only if a
        // subscription was dropped or the account changed.
        SubscriptionsChanged();
        // Passes a null instrument, so OnStateChanged also receives null.
        OnSomethingChanged(null, default(T));
      }

      // If the account changed, we must subscribe to the cache updates
      if (accountChanged)
      {
        // Unsubscribe first, because SubscribeToCache ignores the call while the flag is still
        // set.
        UnsubscribeFromCache();
        SubscribeToCache();
      }
    }

    protected override void OnSomethingChanged(InstrumentContract instrument, T data = default(T))
    {
      base.OnSomethingChanged(instrument, data);
      // Every change notification is followed by a state change for the same instrument, or for
      // null.
      base.OnStateChanged(instrument?.Instrument);
    }

    /// <summary>
    /// Explicit implementations forward to the inherited events, so interface subscribers share the
    /// same handlers.
    /// </summary>
    event EventHandler<InstrumentAlerterEventArgs<T, InstrumentContract>> INetAlerterBase<T, InstrumentContract>.SomethingChanged
    {
      add { SomethingChanged+=value; }
      remove { SomethingChanged-=value; }
    }
    event EventHandler<ErrorMessageEventArgs> INetAlerterBase<T, InstrumentContract>.UserError
    {
      add { UserError+=value; }
      remove { UserError-=value; }
    }
    #endregion
  }
}
