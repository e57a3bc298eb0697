// Ignore Spelling: col

#pragma warning disable 1591  // Missing XML comment for publicly visible type or member

namespace Dalneza.FrontEnd.ClientStation.Modules {
    using System.Globalization;
    using System.Resources;

    /// This is a generated class and any changes made to it will be overwritten when the code is regenerated.
    /// To add more resources, modify the resx file and set the "Custom Tool" property to PublicResXFileCodeGenerator.
    internal sealed class Strings : ResourceStrings {

        /// <summary>
        /// The single instance, created lazily by Instance under _syncObject.
        /// </summary>
        private static Strings instance = null;

        #region Accessibles

        /// <summary>
        /// Each accessor asks for its resource by name on every read with no explicit culture; no
        /// value is stored in this class.
        /// </summary>
        internal static string EmptyString =>
        GetString("EmptyString");

        internal static string DateColumn =>
        GetString("DateColumn");

        internal static string StoryIdColumn =>
        GetString("StoryIdColumn");

        internal static string ProviderColumn =>
        GetString("ProviderColumn");

        internal static string SectorColumn =>
        GetString("SectorColumn");

        internal static string HeadlineColumn =>
        GetString("HeadlineColumn");

        internal static string IconColumn =>
        GetString("IconColumn");

        internal static string CountryColumn =>
        GetString("CountryColumn");

        internal static string LanguageColumn =>
        GetString("LanguageColumn");

        /// <summary>
        /// Returned by BuildFilterText and BuildInstrumentText when nothing is selected.
        /// </summary>
        internal static string AllItems =>
        GetString("AllItems");

        internal static string FilterTitle =>
        GetString("FilterTitle");

        internal static string HighlightTitle =>
        GetString("HighlightTitle");

        internal static string ProvidersTitle =>
        GetString("ProvidersTitle");

        internal static string CountriesTitle =>
        GetString("CountriesTitle");

        internal static string SelectCountriesText =>
        GetString("SelectCountriesText");

        internal static string SelectProvidersText =>
        GetString("SelectProvidersText");

        internal static string ProvidersLable =>
        GetString("ProvidersLable");

        /// <summary>
        /// Used by SelectedNodeData.GetSelectionStrings as a format string with the selection count
        /// as its only argument, so the resource may use placeholder {0} only; a higher index makes
        /// string.Format throw.
        /// </summary>
        internal static string ManyItemsSuffix1 =>
        GetString("ManyItemsSuffix1");

        internal static string ErrorLablePermanently =>
        GetString("ErrorLablePermanently");

        internal static string ErrorLableTemporeriy =>
        GetString("ErrorLableTemporeriy");

        internal static string AllProviders =>
        GetString("AllProviders");

        internal static string ProviderValidationFailure =>
        GetString("ProviderValidationFailure");

        internal static string RelatedNewsLabel =>
        GetString("RelatedNewsLabel");

        internal static string CompaniesLabel =>
        GetString("CompaniesLabel");

        internal static string SectorsLabel =>
        GetString("SectorsLabel");

        internal static string SubjectsLabel =>
        GetString("SubjectsLabel");

        internal static string CountriesLabel =>
        GetString("CountriesLabel");

        internal static string ContextMenuOpenStoryWindows =>
        GetString("ContextMenuOpenStoryWindows");

        internal static string ContextMenuFont =>
        GetString("ContextMenuFont");

        internal static string ContextMenuCloseAllStoryWindows =>
        GetString("ContextMenuCloseAllStoryWindows");

        internal static string ContextMenuShowStoryAsText =>
        GetString("ContextMenuShowStoryAsText");

        internal static string ContextMenuShowHeaderPanel =>
        GetString("ContextMenuShowHeaderPanel");

        internal static string ContextMenuShowHeadlineDetailsPanel =>
        GetString("ContextMenuShowHeadlineDetailsPanel");

        internal static string ContextMenuShowTheLatestHeadlineOnTheTop =>
        GetString("ContextMenuShowTheLatestHeadlineOnTheTop");

        internal static string ContextMarkAsRead =>
        GetString("ContextMarkAsRead");

        internal static string ContextMarkAsUnread =>
        GetString("ContextMarkAsUnread");

        internal static string ContextMenuChangeHotColor =>
        GetString("ContextMenuChangeHotColor");

        internal static string ContextMenuProviders =>
        GetString("ContextMenuProviders");

        internal static string ContextMenuShowRelatedNews =>
        GetString("ContextMenuShowRelatedNews");

        internal static string ErrorNewsConnection =>
        GetString("ErrorNewsConnection");

        internal static string ErrorPersistingProviders =>
        GetString("ErrorPersistingProviders");

        internal static string ErrorRetrievingProviders =>
        GetString("ErrorRetrievingProviders");

        internal static string ErrorPersistingCountries =>
        GetString("ErrorPersistingCountries");

        internal static string ErrorRetrievingCountries =>
        GetString("ErrorRetrievingCountries");

        internal static string ErrorPersistingColumnCollection =>
        GetString("ErrorPersistingColumnCollection");

        internal static string ErrorRetrievingColumnCollection =>
        GetString("ErrorRetrievingColumnCollection");

        internal static string IncorrectStoryStateMessage =>
        GetString("IncorrectStoryStateMessage");

        internal static string EmptyFiltrationResultMessage =>
        GetString("EmptyFiltrationResultMessage");

        internal static string DownloadMessage =>
        GetString("DownloadMessage");

        internal static string EmptyResultMessage =>
        GetString("EmptyResultMessage");

        /// <summary>
        /// Caption given by GetModuleCaptionForQuery when zero or several criteria are set, and
        /// also the label for multi-code filters or several instruments.
        /// </summary>
        internal static string AdvancedSearch =>
        GetString("AdvancedSearch");

        /// <summary>
        /// Caption given by GetModuleCaptionForQuery when the query is not live and nothing else is
        /// set.
        /// </summary>
        internal static string HistoricSearch =>
        GetString("HistoricSearch");

        internal static string ConfirmTitle =>
        GetString("ConfirmTitle");

        internal static string ConfirmOverwrite =>
        GetString("ConfirmOverwrite");

        internal static string ConfirmDelete =>
        GetString("ConfirmDelete");

        internal static string ConfirmLoseChanges =>
        GetString("ConfirmLoseChanges");

        internal static string ConfirmSaveSearch =>
        GetString("ConfirmSaveSearch");

        internal static string ConfirmSaveEmptySearch =>
        GetString("ConfirmSaveEmptySearch");

        internal static string ErrorNoMatchingStories =>
        GetString("ErrorNoMatchingStories");

        internal static string ErrorNoMatchingStoriesFoundYet =>
        GetString("ErrorNoMatchingStoriesFoundYet");

        internal static string ErrorInvalidSearchTerms =>
        GetString("ErrorInvalidSearchTerms");

        internal static string ErrorTooManyResults =>
        GetString("ErrorTooManyResults");

        internal static string ErrorUnableToRetrieveNews =>
        GetString("ErrorUnableToRetrieveNews");

        internal static string ErrorFetchingStory =>
        GetString("ErrorFetchingStory");

        internal static string LoadingNews =>
        GetString("LoadingNews");

        internal static string ErrorGettingNewsAccess =>
        GetString("ErrorGettingNewsAccess");

        internal static string NoNewsServicesAvailable =>
        GetString("NoNewsServicesAvailable");

        internal static string UnsupportedInstrumentFromModuleLinking1 =>
        GetString("UnsupportedInstrumentFromModuleLinking1");

        internal static string InvalidInstrumentsInQuery1 =>
        GetString("InvalidInstrumentsInQuery1");

        internal static string ConfirmSaveNeedsNameTitle =>
        GetString("ConfirmSaveNeedsNameTitle");

        internal static string ConfirmSaveNeedsName =>
        GetString("ConfirmSaveNeedsName");

        internal static string ContextMenuHighlightHotNews =>
        GetString("ContextMenuHighlightHotNews");

        internal static string InstrumentLinkTooltip =>
        GetString("InstrumentLinkTooltip");

        internal static string RegionLinkTooltip =>
        GetString("RegionLinkTooltip");

        internal static string SectorLinkTooltip =>
        GetString("SectorLinkTooltip");

        internal static string SubjectLinkTooltip =>
        GetString("SubjectLinkTooltip");

        internal static string OpenReportLinkText =>
        GetString("OpenReportLinkText");

        internal static string TooltipNoUnreadStories =>
        GetString("TooltipNoUnreadStories");

        internal static string TooltipOneUnreadStory =>
        GetString("TooltipOneUnreadStory");

        internal static string TooltipSomeUnreadStories =>
        GetString("TooltipSomeUnreadStories");

        internal static string TooltipManyUnreadStories1 =>
        GetString("TooltipManyUnreadStories1");

        #endregion

        #region Resources

        /// <summary>
        /// Private, so the only object ever made is the one Instance creates; the type is handed to
        /// the ResourceStrings base.
        /// </summary>
        private Strings() : base(typeof(Strings)) {
        }

        /// <summary>
        /// The lock is taken on every read, even after creation, so two threads can never both
        /// create an instance. _syncObject is set by the static field initializers before any
        /// static member can read it, even though it is declared last.
        /// </summary>
        private static Strings Instance {
            get {
                lock (_syncObject) {
                    if (instance == null) {
                        instance = new Strings();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Passes an explicit null culture and leaves its meaning to GetStringBase.
        /// </summary>
        public static string GetString(string name) {
            return GetString((CultureInfo)null, name);
        }

        /// <summary>
        /// Every lookup goes through the single shared instance.
        /// </summary>
        public static string GetString(CultureInfo culture, string name) {
            return Instance.GetStringBase(culture, name);
        }

        /// <summary>
        /// The untyped null binds to the culture overload: that overload applies in its normal
        /// form, while this overload would need its params array expanded, so this call does not
        /// recurse.
        /// </summary>
        public static string FormatString(string name, params object[] args) {
            return FormatString(null, name, args);
        }

        /// <summary>
        /// Formatting is delegated to FormatStringBase with the caller's arguments unchanged.
        /// </summary>
        public static string FormatString(CultureInfo culture, string name, params object[] args) {
            return Instance.FormatStringBase(culture, name, args);
        }

        #endregion

        #region Private variables

        /// <summary>
        /// Lock guarding the lazy creation in Instance.
        /// </summary>
        private static readonly object _syncObject = new object();

        #endregion
    }
}
#pragma warning restore 1591
