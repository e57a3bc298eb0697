/*
 * Declares a mutual-funds client that extends only ITrade, connection-state notification and
 * IDisposable, and adds one SetInstrument call with an integer contract count.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IMutualFundsTrade : Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        bool SetInstrument(string account, Instrument instrument, int contracts, int closePositionId);
    }
}
