namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Common variables for all applications.
    /// </summary>
    public static class SharedConstants
    {
        /// <summary>
        /// Gets the file name extension of the instrument cache file(s).
        /// </summary>
        public const string InstrumentCacheFileExtension = ".xic";

        /// <summary>
        /// Gets the default language code
        /// </summary>
        public const string DefaultLanguageCode = "en";

        /// <summary>
        /// Gets the default language name
        /// </summary>
        public const string DefaultLanguageName = "English";

        /// <summary>
        /// The neutral resource language that should be embedded in the assemblies satellites
        /// </summary>
        public const string NeutralResourceLanguage = "en";
    }
}
