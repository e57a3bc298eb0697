/*
 * Implements IInstrumentTranslator as the identity, so MapAssets returns its input unchanged, null
 * included.
 */
namespace News.Common
{
    public class PassThroughInstrumentTranslator : IInstrumentTranslator
    {
        #region IInstrumentTranslator Members

        public string MapAssets(string assets)
        {
            return assets;
        }

        #endregion
    }
}
