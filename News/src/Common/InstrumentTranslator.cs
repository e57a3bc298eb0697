/*
 * Declares a delegate that maps an asset string to another string, with the same shape as
 * IInstrumentTranslator.MapAssets.
 */
namespace News.Common
{
    public delegate string InstrumentTranslator(string assets);
}
