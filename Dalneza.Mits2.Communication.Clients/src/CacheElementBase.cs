/*
 * Abstract cache entry that keeps Environment.TickCount stamps for the last request and the last
 * reply, an automatic update delay, and three handler lists. CacheElementHelper fills these lists,
 * fires them, prunes them and schedules updates from them; a stamp of 0 reads as never set.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
  public abstract class CacheElementBase<TUpdateEventArgs> : IDisposable where TUpdateEventArgs : EventArgs
  {
    /// <summary>
    /// -1 leaves automatic updates off, because CacheElementHelper only schedules an element whose
    /// delay is 0 or more.
    /// </summary>
    private int _automaticUpdateAfter = -1;
    protected CacheElementBase()
    {
      CalculationEntityId = "";
      ClientId = -1;
    }

    public abstract Boolean ContainsData { get; }

    /// <summary>
    /// Setting the delay also stamps AutomaticUpdateAfterChanged, from which the helper measures
    /// how long the schedule has been armed.
    /// </summary>
    public int AutomaticUpdateAfter { get { return _automaticUpdateAfter; } set { _automaticUpdateAfter = value; AutomaticUpdateAfterChanged = Environment.TickCount; } }
    public int ClientId { get; set; }
    public string CalculationEntityId { get; set; }
    public int RequestSend { get; set; }
    public int DataReceived { get; set; }
    public int AutomaticUpdateAfterChanged { get; private set; }

    public EventHandler<TUpdateEventArgs> CacheUpdatedEvent { get; set; }
    public EventHandler<TUpdateEventArgs> CacheAddOnUpdatedEvent { get; set; }
    public EventHandler<TUpdateEventArgs> SkipCallEvent { get; set; }

    //-----------------------------------------------------------------------------------------
    public virtual void Reset()
    {
      DataReceived = 0;
      RequestSend = 0;
    }
    public virtual void Dispose()
    {
      ClientId = -1;
      DataReceived = 0;
      CacheUpdatedEvent = null;
      CacheAddOnUpdatedEvent = null;
      SkipCallEvent = null;
    }
  }
}
