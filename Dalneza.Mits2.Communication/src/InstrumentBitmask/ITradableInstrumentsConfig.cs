/*
 * Extends ITradableInstruments with invalidation, message receipt and a request sent through a
 * connection; implicitly internal.
 */
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
    interface ITradableInstrumentsConfig : ITradableInstruments
    {
        void Invalidate();

        bool ReceiveTradableMsg(MitsMessage msg);

        bool RequestTradable(ConnectionBase conn);

    }



}
