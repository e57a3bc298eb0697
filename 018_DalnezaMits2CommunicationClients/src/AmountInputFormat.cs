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
    }
}
