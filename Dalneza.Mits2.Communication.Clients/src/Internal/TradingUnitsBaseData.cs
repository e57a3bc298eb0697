namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// The text of one trading unit key in one language.
    /// </summary>
    public sealed class TradingUnitsBaseData
    {
        public string Key { get; set; }
        public string LanguageCode { get; set; }
        public string Text { get; set; }
    }
}
