namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// The description of one instrument in one language.
    /// </summary>
    public sealed class InstrumentDescriptionBaseData
    {
        public int Uic { get; set; }
        public string LanguageCode { get; set; }
        public string Text { get; set; }
    }
}
