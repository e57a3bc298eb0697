/*
 * Looks up the net position an account holds in a given instrument. It reads candidate positions
 * from the positions-and-orders cache and filters them through a matching rule. Plain instruments
 * match on the instrument alone. Forex options and spot options must also agree on their contract
 * terms: forex options compare option type, put/call, expiry, cut, strike and barriers, plus a
 * loose strategy-type check. Non-critical exceptions are logged and reported to the user instead
 * of propagating.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>
    /// Helper methods to work with NetPositions and NetPositionLines
    /// </summary>
    public static class NetPositionsHelper
    {
        /// <summary>
        /// Finds NetPosition for specified account and instrument
        /// </summary>
        /// <param name="netPositionsCache">NetPositions cache</param>
        /// <param name="accountId">Requested AccountId</param>
        /// <param name="instrument">requested Instrument</param>
        /// <param name="contractParameters">requested ContractParameters</param>
        /// <returns></returns>
        public static NetPositionInfo FindNetPosition(IPositionsAndOrdersCache netPositionsCache, string accountId, InstrumentData instrument, ContractParameters contractParameters)
        {
            // Stays null when the cache returns no list or when no position matches.
            NetPositionInfo result = null;
            try
            {
                int errorCode;
                // The cache is queried only by account, symbol and instrument types; contract
                // terms are checked afterwards by NetPositionMatches.
                NetPositionInfoList netPositions = netPositionsCache.GetNetPositionInfoList(accountId, instrument.Symbol, instrument.InstrumentTypes, out errorCode);
                // A non-zero code means the server reported an error. It is turned into text for
                // the log, and the lookup ends with null without showing anything to the user.
                if (errorCode != 0)
                {
                    string error = UIHelper.GetServerErrorCodeText(errorCode);
                    ClientStation.Log.Error(error);
                    return null;
                }

                if (netPositions != null)
                {
                    // The loop does not stop at the first hit, so when several positions match,
                    // the last one in list order is returned.
                    foreach (NetPositionInfo netPosition in netPositions)
                    {
                        if (NetPositionMatches(netPosition, instrument, contractParameters))
                        {
                            result = netPosition;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions that Util classes as critical are rethrown. Any other is logged and
                // shown to the user, and the method returns whatever result held at that point.
                if (Util.IsCriticalException(exc))
                    throw;

                ClientStation.Log.Error("NetPositionsHelper.FindNetPosition", exc);
                UserMessage.Error(ClientStation.Strings.ErrorGettingNetPositions, exc);
            }

            return result;
        }

        private static bool NetPositionMatches(NetPositionInfo netPosition, InstrumentData instrument, ContractParameters contractParameters)
        {
            if (netPosition == null || instrument == null)
                return false;

            // Uses the != operator of the instrument type, so the position must refer to the
            // requested instrument before any contract terms are looked at.
            if (netPosition.Instrument != instrument) // both NetPosition and instrument should have symbol, instrument type and are placed to the same routechain
                return false;

            // TradeHelper derives an option type from the instrument type, the put/call flag and
            // both barriers. That derived type must agree on both sides, in addition to the raw
            // fields.
            if (Instrument.IsForexOption(instrument.Type))
            {
                if (netPosition.Contract == null || contractParameters == null)
                {
                    return false;
                }

                OptionType type1 = TradeHelper.GetOptionType(netPosition.Instrument.Type, netPosition.Contract.PutCallType, netPosition.Contract.LowerBarrier, netPosition.Contract.UpperBarrier);
                OptionType type2 = TradeHelper.GetOptionType(instrument.Type, contractParameters.PutCallType, contractParameters.LowerBarrier, contractParameters.UpperBarrier);

                // Barriers match in either order: upper 1.2 and lower 1.1 on the position also
                // match a request with upper 1.1 and lower 1.2. Strike and barriers are compared
                // with AlmostEqual2 rather than exact equality.
                if (type1 == type2 &&
                    netPosition.Contract.PutCallType == contractParameters.PutCallType &&
                    netPosition.Contract.ExpiryDate == contractParameters.ExpiryDate &&
                    netPosition.Contract.ExpirationCut == contractParameters.ExpirationCut &&
                    (MathHelper.AlmostEqual2(netPosition.Contract.Strike, contractParameters.Strike)) &&
                    (MathHelper.AlmostEqual2(netPosition.Contract.UpperBarrier, contractParameters.UpperBarrier) && MathHelper.AlmostEqual2(netPosition.Contract.LowerBarrier, contractParameters.LowerBarrier)
                    || MathHelper.AlmostEqual2(netPosition.Contract.UpperBarrier, contractParameters.LowerBarrier) && MathHelper.AlmostEqual2(netPosition.Contract.LowerBarrier, contractParameters.UpperBarrier))
                    && IsMatchingStrategyType(netPosition.Contract.StrategyType, contractParameters.StrategyType))
                {
                    return true;
                }
            }
            else if (instrument.Type == InstrumentTypes.SpotOption)
            {
                if (netPosition.Contract == null || contractParameters == null)
                {
                    return false;
                }

                // Spot options leave the comparison to the contract's own SameContractAs, passing
                // the instrument type.
                if (netPosition.Contract.SameContractAs(contractParameters, instrument.Type))
                {
                    return true;
                }
            }
            else
            {
                // instrument has no ContractParameters => any position taken of that instrument match
                return true;
            }

            // Reached only for an option instrument whose contract data does not match the
            // request.
            return false;
        }

        private static bool IsMatchingStrategyType(ForexOptionStrategyTypes strategyType1,
            ForexOptionStrategyTypes strategyType2)
        {
            if (strategyType1 == strategyType2)
            {
                return true;
            }

            // if strategy type for one is not specified then we don't care about strategy types => all match
            const ForexOptionStrategyTypes StrategyTypeMask = ForexOptionStrategyTypes.CallSpread | ForexOptionStrategyTypes.PutSpread | ForexOptionStrategyTypes.Unknown;
            // Each type must have no flags outside CallSpread, PutSpread and Unknown, and one of
            // the two must be Unknown. So CallSpread against Unknown matches, CallSpread against
            // PutSpread does not, and a type carrying any other flag never matches a different
            // type.
            if ((strategyType1 | StrategyTypeMask) == StrategyTypeMask
                && (strategyType2 | StrategyTypeMask) == StrategyTypeMask
                && (strategyType2 == ForexOptionStrategyTypes.Unknown || strategyType1 == ForexOptionStrategyTypes.Unknown))
            {
                return true;
            }

            return false;
        }
    }
}
