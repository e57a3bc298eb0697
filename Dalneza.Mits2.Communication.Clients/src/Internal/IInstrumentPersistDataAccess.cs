/*
 * Read-only view of an instrument's persisted identifiers: its own PersistId, symbol and
 * ContinuousUic, two group persist ids with their group type, and filter and option root data.
 */
namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public interface IInstrumentPersistDataAccess
    {
        long PersistId { get; }
        string Symbol { get; }
        int ContinuousUic { get; }
        long GroupPersistId1 { get; }
        long GroupPersistId2 { get; }
        InstrumentGroupAttributes GroupType { get; }
        bool HasGroupOrGroupCollection { get; }
        int GroupId { get; }
        Dalneza.Mits2.Communication.InstrumentTypes FilterType { get; }
        int FilterIndex { get; }
        int OptionRootId { get; }
    }
}
