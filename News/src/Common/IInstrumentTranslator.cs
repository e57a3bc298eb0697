/*
 * Defines one operation that maps an asset string to another string.
 */
namespace News.Common
{
    public interface IInstrumentTranslator
    {
        string MapAssets(string assets);
    }
}
