namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>An Option info object.</summary>
    public interface IOptionInfo
    {
        /// <summary>The UIC of the option.</summary>
        int Uic { get; }

        /// <summary>The UIC of the OptionRoot.</summary>
        int OptionRootId { get; }
        /// <summary>The expiry type of the option.</summary>
        OptionExpiryDate Expiry { get; }
        /// <summary>The strike price of the option.</summary>
        double Strike { get; }
        /// <summary>The putCallType of the option.</summary>
        PutCallType PutCallType { get; }
        /// <summary>The underlying UIC of the option.</summary>
        int UnderlyingUic { get; }
        /// <summary>The symbol of the option. Formatting a symbol: serverSymbol[:exchangeId] where exchangeId would typically be EUREX or CBOE.</summary>
        string Symbol { get; }
        /// <summary>Bool determining whether the option is tradable.</summary>
        bool Tradable { get; }
    }
}
