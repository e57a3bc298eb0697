/*
 * Describes one subscription request for a cache element: the client and calculation entity it
 * targets, the handler to attach, and two flags. SubscribeHandleToCacheElement reads these flags
 * to pick the handler list.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
  public sealed class CacheInputData<TUpdateEventArgs> where TUpdateEventArgs : EventArgs
  {
    public CacheInputData()
    {}

    public CacheInputData(int clientId, string calculationEntityId, EventHandler<TUpdateEventArgs> handler, bool skipSend = false, bool skipCallingEventHandler = false )
    {
      ClientId       = clientId;
      CalculationEntityId  = calculationEntityId;
      Handler        = handler;
      SkipSend       = skipSend;
      SkipCallingEventHandler = skipCallingEventHandler;
    }

    public int                   ClientId     { get; internal set; }
    public string                CalculationEntityId    { get; internal set; }
    public EventHandler<TUpdateEventArgs> Handler      { get; internal set; }
    /// <summary>
    /// SkipSend places the handler on the regular list even when the element already holds data.
    /// </summary>
    public bool                  SkipSend     { get; private set; }
    public bool                  SkipCallingEventHandler     { get; private set; }
  }
}
