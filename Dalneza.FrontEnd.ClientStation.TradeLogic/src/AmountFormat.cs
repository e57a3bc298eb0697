namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Decimal counts for formatting amounts.
    /// </summary>
    public static class AmountFormat
    {
        /// <summary>
        /// The most decimals an amount shows; zeros at the end are stripped, so whole amounts show
        /// none.
        /// </summary>
        public const int IncludeDefaultDecimals = 16;
    }
}
