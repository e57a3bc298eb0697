/*
 * Keeps a list of net position lines for the subscribed instruments of one account. UpdateNetList
 * clears NetList and fetches netted positions through a PositionsAndOrdersNetter built on the
 * shared PositionsAndOrdersCache. It keeps only lines that match some subscription via
 * NetPositionMatches, and when IncludeZeroEntries is set it adds zero positions for subscriptions
 * left without a line. Server error codes and non-critical exceptions reach the user through
 * OnUserError rather than propagating. The static NetPositionMatches overloads decide whether a
 * line belongs to an instrument and contract, with stricter checks for forex options and futures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>
    /// Maintains online subscriptions to the net position grid.
    /// </summary>
    public class NetPositionAlerter : NetAlerterBase<NetPositionDetails>, INetPositionAlerter
    {
        private readonly PositionsAndOrdersNetter _netter;

        public NetPositionAlerter(IServiceProviderExt serviceProvider, bool includeZeroPositions = false) : base(serviceProvider, true, includeZeroPositions)
        {
            // Built after the base constructor has run, so it captures the cache as the base left
            // it; UpdateNetList still guards against that cache being null.
            _netter = new PositionsAndOrdersNetter(PositionsAndOrdersCache, new DefaultNetInstrumentLookUp());
          }

        protected override CacheResult RequestCacheUpdate(string account, EventHandler<CacheUpdatedEventArgs> callback)
        {
            return PositionsAndOrdersCache.RefreshNetPositionsList(account, callback, true);
        }

        protected override void UpdateNetList()
        {
            try
            {
                if (PositionsAndOrdersCache != null)
                {
                    // Cleared before fetching, so an error code or exception leaves no stale lines
                    // from the previous update in the list.
                    NetList.Clear();
                    
                    int errorCode;
                    IEnumerable<NetPositionDetails> netPositions;
                    // With exactly one subscription the fetch is narrowed to that subscription's
                    // symbol and type. With none or several, all positions of the account are
                    // fetched and filtered below, and with no subscriptions the filter keeps
                    // nothing.
                    if(Subscriptions.Count == 1)
                    {
                       netPositions = _netter.GetNetPositions(Account, out errorCode, Subscriptions[0].Instrument.Symbol, Subscriptions[0].Instrument.Type);
                    }
                    else
                    {
                       netPositions = _netter.GetNetPositions(Account, out errorCode);
                    }
                    
                    // A nonzero code means the netter returned an empty list. The code's text is
                    // shown to the user, and the zero-position padding below still runs.
                    if (errorCode != 0)
                    {
                        OnUserError(UIHelper.GetServerErrorCodeText(errorCode));
                    }
                    else
                    {
                        foreach (var netPositionDetails in netPositions)
                        {
                            // A line is kept if it matches at least one subscription, so a line
                            // matching two subscriptions is still added only once.
                            if (Subscriptions.Any(s => NetPositionMatches(netPositionDetails, s, Account)))
                            {
                                NetList.Add(netPositionDetails);
                            }
                        }
                    }
                    CheckForZeroPositions();
                }
            }
            catch (Exception e)
            {
                ClientStation.Log.Error("NetPositionAlerter.UpdateNetPositionList", e);
                // Critical exceptions are rethrown after logging; all others become a user-facing
                // error message.
                if (Util.IsCriticalException(e)) throw;
                OnUserError(ClientStation.Strings.ErrorGettingNetPositions);
            }
        }

        /// <summary>A net line belongs to the subscription it matches (a spot line carries its value date).</summary>
        protected override bool InfoMatches(NetPositionDetails info, InstrumentContract instrument)
        {
            return NetPositionMatches(info, instrument, Account);
        }

        /// <summary>
        /// Adds a zero NetPosition for every subscription that has no line in NetList whose
        /// Subscription equals it, so each subscription shows a row even without a position. Does
        /// nothing unless IncludeZeroEntries is set.
        /// </summary>
        private void CheckForZeroPositions()
        {
            if (IncludeZeroEntries)
            {
                // add a net zero execution line for any that don't already have one.
                foreach (var subscription in Subscriptions)
                {
                    bool noNetLine = true;
                    foreach (var netRow in NetList)
                    {
                        if (netRow.Subscription == subscription)
                        {
                            noNetLine = false;
                            break;
                        }
                    }
                    if (noNetLine)
                    {
                        NetList.Add(new NetPositionDetails(subscription, Account, NetPosition.Zero));
                    }
                }
            }
        }
        
        /// <summary>
        /// Unwraps an InstrumentContract into its instrument and contract parameters; a null
        /// subscription never matches.
        /// </summary>
        public static bool NetPositionMatches(NetPositionDetails netPosition, InstrumentContract instrument, string account)
        {
            if(instrument == null) return false;
            return NetPositionMatches(netPosition, instrument.Instrument, instrument.Contract, account);

        }
        public static bool NetPositionMatches(NetPositionDetails netPosition, InstrumentData instrument, ContractParameters contractParameters, string account)
        {
            // For every type, the instrument and the account (compared ordinally, ignoring case)
            // must match. Contract parameters are checked only for forex options and futures; any
            // other instrument type matches on these two alone.
            if (netPosition == null || instrument == null) return false;

            if (netPosition.Instrument != instrument) return false;
            if (string.Compare(netPosition.AccountId, account, StringComparison.OrdinalIgnoreCase) != 0) return false;

            if (Instrument.IsForexOption(instrument.Type))
            {
                // An option cannot be matched unless both sides carry contract parameters.
                if (netPosition.ContractParams == null || contractParameters == null) return false;

                var netPositionOptionType = TradeHelper.GetOptionType(netPosition.Instrument.Type, netPosition.ContractParams.PutCallType, netPosition.ContractParams.LowerBarrier, netPosition.ContractParams.UpperBarrier);
                var instrumentOptionType = TradeHelper.GetOptionType(instrument.Type, contractParameters.PutCallType, contractParameters.LowerBarrier, contractParameters.UpperBarrier);
                // Barriers match in either order, so a line with upper 1.30 and lower 1.20 matches
                // a contract with upper 1.20 and lower 1.30. Strike and barriers are compared with
                // MathHelper.AlmostEqual2 rather than exact equality.
                if (netPositionOptionType == instrumentOptionType &&
                    netPosition.ContractParams.PutCallType == contractParameters.PutCallType &&
                    netPosition.ContractParams.ExpiryDate == contractParameters.ExpiryDate &&
                    netPosition.ContractParams.ExpirationCut == contractParameters.ExpirationCut &&
                    MathHelper.AlmostEqual2(netPosition.ContractParams.Strike, contractParameters.Strike, 2) &&
                    (
                        (MathHelper.AlmostEqual2(netPosition.ContractParams.UpperBarrier, contractParameters.UpperBarrier, 2) &&
                         MathHelper.AlmostEqual2(netPosition.ContractParams.LowerBarrier, contractParameters.LowerBarrier, 2)) ||
                        (MathHelper.AlmostEqual2(netPosition.ContractParams.UpperBarrier, contractParameters.LowerBarrier, 2) &&
                         MathHelper.AlmostEqual2(netPosition.ContractParams.LowerBarrier, contractParameters.UpperBarrier, 2))
                    )
                    &&
                    ContractParameters.IsMatchingStrategyType(netPosition.ContractParams.StrategyType, contractParameters.StrategyType)
                   )
                {
                    return true;
                }
            }
            else if (instrument.Type == InstrumentTypes.Futures)
            {
                // A futures line matches only when both contract parameter sets exist and
                // SameContractAs holds for them.
                if (netPosition.ContractParams == null || contractParameters == null) return false;

                if(netPosition.ContractParams.SameContractAs(contractParameters, instrument.Type))return true;
            }
            else
            {
                return true;
            }

            return false;
        }
    }
}
