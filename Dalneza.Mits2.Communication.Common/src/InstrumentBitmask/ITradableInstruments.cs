/*
 * Declares a readiness flag and yes/no tradability checks keyed by option root id or uic.
 */
namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
    public interface ITradableInstruments
    {
        bool IsReady { get; }
        bool IsOptionRootTradable(int optionRootId);
        bool IsUicTradable(int uic);
    }
}
