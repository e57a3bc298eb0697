namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Generic communication definitions.
    /// </summary>
    public static class CommConstants
    {
        /// <summary>
        /// ID for no order.
        /// </summary>
        public const int NoId = -1;

        /// <summary>
        /// A value of -1 marks no value, so 0 remains usable; compare with this constant.
        /// </summary>
        public const double FedsLegacyNoValue = -1;

        public const string JsonCommandShowUrl = "ShowUrl";
    }
}
