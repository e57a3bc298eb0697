namespace Dalneza.Mits2.Communication.Clients
{
    public enum AmountInputFormat
    {
        /// <summary>
        /// Zero means no format is selected.
        /// </summary>
        None = 0,
        BaseUnits = 1,
        CurrencyPerTick = 2,
        NominalValue = 3,

        // Further members the callers use.
        Amount = 4,
        AmountInBaseCurrency = 5,
        AmountNominalValueMargin = 6,
        // The amount list of the amount defaults (the Shell's InstrumentDefaultsDataStoreService), which the ClientStation framework's InstrumentDefaultsHandler reads as base units.
        AmountText = BaseUnits,
        AmountValue = 8,
        Apo = 9,
        BaseUnit = 10,
        Currency = 11,
        Decimal = 12,
        Default = 13,
        DependentQuantity = 14,
        Instrument = 15,
        Integer = 16,
        Invalid = 17,
        Lot = 18,
        Lots = 19,
        LotsAndMoney = 20,
        Nominal = 21,
        // A plain number (the trade ticket's OptionView's raw amount; the FX option tab restores its saved amount in it): base units.
        Normal = BaseUnits,
        NotSet = 23,
        Note = 24,
        NumberOfContracts = BaseUnits,
        OptionContract = 26,
        Other = 27,
        Plain = BaseUnits,
        QtyInTicks = 29,
        Quantity = 30,
        Raw = 31,
        Regular = 32,
        Shares = 33,
        SingleCurrency = 34,
        SizeInMonetary = LotsAndMoney,
        SizeInTerms = BaseUnits,
        Standard = 37,
        String = 38,
        Tick = 39,
        Undefined = 40,
        // The amount-format label names the base-unit format Unit (StringHelper: the unit text of the instrument).
        Unit = BaseUnits,
        Units = BaseUnits,
        Unknown = 43,
        Value = 44,
        ValueInInstrumentCurrency = 45,
        ValueInTicks = 46,
        Volume = 47,

        // The amount in units of the traded instrument, and the amount in the base currency.
        TradedInstrument = BaseUnits,
        Base = AmountInBaseCurrency,
        WholeAmount = Amount,
        Wind = Amount,
    }
}
