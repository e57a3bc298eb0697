/*
 * Exposes one method returning an InstrumentPersistData value.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public interface ILookUpCacheUicMap
    {
        InstrumentPersistData CreateKey();
    }
}
