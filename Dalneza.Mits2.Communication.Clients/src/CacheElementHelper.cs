/*
 * Keeps dictionaries of cache elements in step with their subscriber delegates. It registers
 * handlers on an element, fires them and moves them between lists, and removes them by handler,
 * request or sender. After each removal it disposes and drops every element left with no
 * subscribers and no pending request. All timing compares Environment.TickCount stamps stored on
 * the elements through TicksSince, so DelayTimerInterval and CacheReplyTimeout are milliseconds. A
 * handler added while an element already holds data sits on the add-on list until
 * RaiseCacheElementUpdated_AddOn fires it once and moves it to the regular list.
 */
using System;
using System.Collections.Generic;

using Dalneza.Mits2.Communication.Clients.Internal;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
  public class CacheElementHelper<TKey, TElement, TUpdateEventArgs> : AbstractObject where TElement: CacheElementBase<TUpdateEventArgs> where TUpdateEventArgs: EventArgs
  {
    public CacheElementHelper(IConnectionInternal connection)
    {
      Connection = connection;
    }

    /// <summary>
    /// Only the connection reference is dropped here; the element dictionaries are passed in by
    /// callers and are not held by this helper.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        Connection              = null;
      }
    }

    public sealed override void Dispose()
    {
      base.Dispose();
    }

    //-----------------------------------------------------------------------------------------
    private IConnectionInternal Connection { get; set; }

    public int DelayTimerInterval { get; set; }
    public int CacheReplyTimeout  { get; set; }

    //-----------------------------------------------------------------------------------------
    public void RaiseCacheElementUpdated(TElement e, TUpdateEventArgs args)
    {
      try
      {
        // The delegate is read once, so an unsubscribe between the null check and the call cannot
        // leave a null to invoke.
        var localCopy = e.CacheUpdatedEvent;
        if (localCopy != null)
        {
          Log.Trace("[raise] CacheElementHelper.RaiseCacheElementUpdated");
          localCopy(this, args);
        }
      }
      catch (Exception exc)
      {
        // Fatal exceptions propagate; any other handler failure is reported and the raise returns
        // normally.
        if (IsFatalException(exc))
          throw;
        OnClientEventException(exc);
      }
    }
    public void RaiseCacheElementUpdated_AddOn(TElement e, TUpdateEventArgs args)
    {
      try
      {
        var localCopy = e.CacheAddOnUpdatedEvent;
        if (localCopy != null)
        {
          Log.Trace("[raise] CacheElementHelper.RaiseCacheElementUpdated_AddOn");
          localCopy(this, args);

          // Read again after the call because a handler may have unsubscribed itself or others
          // meanwhile; only handlers still registered are moved.
          localCopy = e.CacheAddOnUpdatedEvent;
          if (localCopy != null)
          {
            // Move addon handlers to regular event handlers
            var localCopy2 = localCopy.GetInvocationList();
            foreach (var h in localCopy2)
            {
              // Each moved handler is reached by the next RaiseCacheElementUpdated and is not
              // called again by a later add-on raise.
              e.CacheAddOnUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheAddOnUpdatedEvent, (EventHandler<TUpdateEventArgs>)h);
              e.CacheUpdatedEvent      = (EventHandler<TUpdateEventArgs>)Delegate.Combine(e.CacheUpdatedEvent     , (EventHandler<TUpdateEventArgs>)h);
            }
          }
        }
      }
      catch (Exception exc)
      {
        if (IsFatalException(exc))
          throw;
        OnClientEventException(exc);
      }
    }

    /// <summary>
    /// For each of the three lists, only the first delegate whose target equals sender is removed,
    /// so a sender subscribed twice in one list keeps its other entry.
    /// </summary>
    private void UnsubscribeSenderFromCacheElement(TElement e, Object sender)
    {
      if (e.CacheUpdatedEvent != null)
      {
        var localCopy = e.CacheUpdatedEvent.GetInvocationList();
        foreach (var h in localCopy)
          if (h.Target.Equals(sender))
          {
            e.CacheUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheUpdatedEvent, (EventHandler<TUpdateEventArgs>)h);
            break;
          }
      }
      if (e.CacheAddOnUpdatedEvent != null)
      {
        var localCopy = e.CacheAddOnUpdatedEvent.GetInvocationList();
        foreach (var h in localCopy)
          if (h.Target.Equals(sender))
          {
            e.CacheAddOnUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheAddOnUpdatedEvent, (EventHandler<TUpdateEventArgs>)h);
            break;
          }
      }
      if (e.SkipCallEvent != null)
      {
        var localCopy = e.SkipCallEvent.GetInvocationList();
        foreach (var h in localCopy)
          if (h.Target.Equals(sender))
          {
            e.SkipCallEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.SkipCallEvent, (EventHandler<TUpdateEventArgs>)h);
            break;
          }
      }
    }

    public void SubscribeHandleToCacheElement(CacheInputData<TUpdateEventArgs> cid, TElement e)
    {
      // A request without a handler, such as one built by FindCacheElementsToUpdate, subscribes
      // nothing.
      if (cid.Handler != null)
      {
        Boolean AddHandler = true;

        if (!cid.SkipCallingEventHandler )
        {
          if (e.CacheUpdatedEvent != null)
          {
            var localCopy = e.CacheUpdatedEvent.GetInvocationList();
            // AddHandler ends false only when the loop breaks on an equal delegate; every pass
            // without a match sets it back to true.
            foreach (var h in localCopy)
            {
              AddHandler = false;
              if (h.Equals(cid.Handler))
              {
                break; // Same handler allready exist.
              }
              AddHandler = true;
            }
          }
          if (AddHandler && e.CacheAddOnUpdatedEvent != null)
          {
            var localCopy = e.CacheAddOnUpdatedEvent.GetInvocationList();
            foreach (var h in localCopy)
            {
              AddHandler = false;
              if (h.Equals(cid.Handler))
              {
                break; // Same handler allready exist.
              }
              AddHandler = true;
            }
          }
          if (AddHandler)
          {
            // When the element already has data and SkipSend is not set, the handler goes to the
            // add-on list, which RaiseCacheElementUpdated_AddOn fires and then empties into the
            // regular list; otherwise it joins the regular list directly.
            if (e.ContainsData && cid.SkipSend == false)
            {
              e.CacheAddOnUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Combine(e.CacheAddOnUpdatedEvent, cid.Handler);
            }
            else
            {
              e.CacheUpdatedEvent      = (EventHandler<TUpdateEventArgs>)Delegate.Combine(e.CacheUpdatedEvent, cid.Handler);
            }
          }
        }
        else
        {
          // With SkipCallingEventHandler the handler only joins SkipCallEvent, with the same
          // duplicate check, and never reaches the update lists.
          if (e.SkipCallEvent != null)
          {
            var localCopy = e.SkipCallEvent.GetInvocationList();
            foreach (var h in localCopy)
            {
              AddHandler = false;
              if (h.Equals(cid.Handler))
              {
                break; // Same handler allready exist.
              }
              AddHandler = true;
            }
          }
          if (AddHandler)
          {
            e.SkipCallEvent = (EventHandler<TUpdateEventArgs>)Delegate.Combine(e.SkipCallEvent, cid.Handler);
          }
        }
      }
    }

    public void RemoveUnusedCacheElements(Dictionary<TKey, TElement> dictinary)
    {
      if (dictinary == null) { return; }

      // Keys are collected here and removed after the loop because a Dictionary cannot be changed
      // while it is being enumerated.
      List<Object> checkInstrumentList = new List<Object>();
      foreach (TKey key in dictinary.Keys)
      {
        TElement e = dictinary[key];
        if (e.CacheUpdatedEvent == null && e.CacheAddOnUpdatedEvent == null && e.SkipCallEvent == null)
        {
          // Example: with CacheReplyTimeout 5000, an element whose request went out 2000 ms ago is
          // kept because its reply is still due. After 5000 ms, or with no request stamped, it is
          // disposed and removed.
          if (e.RequestSend == 0 || TicksSince( e.RequestSend ) >= CacheReplyTimeout )
          {
            checkInstrumentList.Add(key);
            e.Dispose();
          }
        }
      }

      foreach (TKey key in checkInstrumentList)
      {
        dictinary.Remove(key);
      }
    }

    public IEnumerable<CacheInputData<TUpdateEventArgs>> FindCacheElementsToUpdate(Dictionary<TKey, TElement> dictinary)
    {
      List<CacheInputData<TUpdateEventArgs>> toBeUpdated = new List<CacheInputData<TUpdateEventArgs>>();
      foreach (var e in dictinary.Values)
      {
        if (IsUpdateRequiered(e))
        {
          // Disarming the schedule stops the element from being returned on later passes until
          // AutomaticUpdateAfter is set again; the setter also restamps
          // AutomaticUpdateAfterChanged.
          e.AutomaticUpdateAfter = -1;

          CacheInputData<TUpdateEventArgs> cid = new CacheInputData<TUpdateEventArgs> {
            ClientId = e.ClientId,
            CalculationEntityId = e.CalculationEntityId,
            Handler = null
          };
          toBeUpdated.Add(cid);
        }
      }
      return toBeUpdated;
    }

    /// <summary>
    /// Removes cid.Handler only from elements whose ClientId and CalculationEntityId both match
    /// cid, then prunes unused elements; returns false only for a null dictionary.
    /// </summary>
    public Boolean UnsubscribeHandlerFromCacheElements(Dictionary<TKey, TElement> dictinary, CacheInputData<TUpdateEventArgs> cid)
    {
      if (dictinary == null) { return false; }

      foreach (TElement e in dictinary.Values)
      {
        if (e.CacheUpdatedEvent != null && e.ClientId == cid.ClientId && e.CalculationEntityId == cid.CalculationEntityId)
        {
          // Delegate.Remove takes out the last occurrence of the handler and returns the list
          // unchanged if the handler is absent.
          e.CacheUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheUpdatedEvent, (EventHandler<TUpdateEventArgs>)cid.Handler);
        }
        if (e.CacheAddOnUpdatedEvent != null && e.ClientId == cid.ClientId && e.CalculationEntityId == cid.CalculationEntityId)
        {
          e.CacheAddOnUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheAddOnUpdatedEvent, (EventHandler<TUpdateEventArgs>)cid.Handler);
        }
        if (e.SkipCallEvent != null && e.ClientId == cid.ClientId && e.CalculationEntityId == cid.CalculationEntityId)
        {
          e.SkipCallEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.SkipCallEvent, (EventHandler<TUpdateEventArgs>)cid.Handler);
        }
      }
      RemoveUnusedCacheElements(dictinary);
      return true;
    }
    /// <summary>
    /// Same as the overload above, but removes the handler from every element regardless of its
    /// identifiers.
    /// </summary>
    public Boolean UnsubscribeHandlerFromCacheElements(Dictionary<TKey, TElement> dictinary, EventHandler<TUpdateEventArgs> handler)
    {
      if (dictinary == null) { return false; }

      foreach (TElement e in dictinary.Values)
      {
        if (e.CacheUpdatedEvent != null)
        {
          e.CacheUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheUpdatedEvent, (EventHandler<TUpdateEventArgs>)handler);
        }
        if (e.CacheAddOnUpdatedEvent != null)
        {
          e.CacheAddOnUpdatedEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.CacheAddOnUpdatedEvent, (EventHandler<TUpdateEventArgs>)handler);
        }
        if (e.SkipCallEvent != null)
        {
          e.SkipCallEvent = (EventHandler<TUpdateEventArgs>)Delegate.Remove(e.SkipCallEvent, (EventHandler<TUpdateEventArgs>)handler);
        }
      }
      RemoveUnusedCacheElements(dictinary);
      return true;
    }
    /// <summary>
    /// Strips the sender's first delegate from each list of every element, then prunes elements
    /// left without subscribers.
    /// </summary>
    public Boolean UnsubscribeSenderFromCacheElements(Dictionary<TKey, TElement> dictinary, Object sender)
    {
      if (dictinary == null) { return false; }

      foreach (TElement e in dictinary.Values)
      {
        UnsubscribeSenderFromCacheElement(e, sender);
      }
      RemoveUnusedCacheElements(dictinary);
      return true;
    }

    //--------------------------------------------------------
    private static int TicksSince(int then)
    {
      int now = Environment.TickCount;
      // Handles TickCount wrapping to a negative value. Example: then = Int32.MaxValue - 10 and
      // now = Int32.MinValue + 5 gives 16.
      if (now >= then)
      {
        return now - then;
      }
      int elapsed = unchecked(now - then);
      // A negative difference means more than Int32.MaxValue ms have passed, as for the stamp 0
      // (never) once TickCount has turned negative.
      return elapsed >= 0 ? elapsed : Int32.MaxValue;
    }

    /// <summary>
    /// Example: AutomaticUpdateAfter 500, DelayTimerInterval 1000, data received 600 ms ago and
    /// delay set 300 ms ago. The data age 600 &gt;= 500 passes, but 500 is not 0, 1000 is not below
    /// 500 and 300 &lt; 500, so no update is due yet. 200 ms later the armed time reaches 500 and
    /// the element is returned.
    /// </summary>
    private Boolean IsUpdateRequiered(TElement e)
    {
      return ( 
        e.AutomaticUpdateAfter >= 0 && 
        TicksSince(e.DataReceived) >= e.AutomaticUpdateAfter && 
        ( 
          e.AutomaticUpdateAfter == 0 ||
          DelayTimerInterval < e.AutomaticUpdateAfter ||
          TicksSince( e.AutomaticUpdateAfterChanged ) >= e.AutomaticUpdateAfter 
        )
      );
    }

    /// <summary>
    /// Example: with dataValidityTimeout 3000, data received 2500 ms ago is valid, and at 3000 ms
    /// it no longer is.
    /// </summary>
    public Boolean IsDataValid(TElement e, int dataValidityTimeout)
    {
      // DataReceived of 0 counts as no data.
      return e.DataReceived != 0 && TicksSince( e.DataReceived ) < dataValidityTimeout;
    }

    /// <summary>
    /// A request counts as pending while it is younger than CacheReplyTimeout; a timeout of 0 keeps
    /// it pending until RequestSend is reset to 0.
    /// </summary>
    public Boolean IsRequestSend(TElement e)
    {
      return e.RequestSend != 0 && ((CacheReplyTimeout == 0) || (TicksSince(e.RequestSend) < CacheReplyTimeout));
    }

    /// <summary>
    /// Without a connection, as after Dispose, the handler exception is only logged.
    /// </summary>
    private void OnClientEventException(Exception e)
    {
      if (Connection != null)
      {
        Connection.OnClientEventException(e);
      }
      else
      {
        Log.Info("OnClientEventException call failed.", e);
      }
    }

  }
}
