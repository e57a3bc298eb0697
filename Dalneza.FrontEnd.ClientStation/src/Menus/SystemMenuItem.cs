/*
 * Fixed ids of the built-in menu items, all negative, grouped in ranges: top-level menus from -1,
 * File items from -10, View from -32, Tools from -50, Window at -70, Help from -90, MRU entries
 * from -100 and -299, trading from -701 and module actions from -800. The later members alias
 * earlier ones or fill gaps in these ranges.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public enum SystemMenuItem
    {
        /// <summary>
        /// The top-level menus run -1 to -7; -8 and -9 are taken by NoFile and NoTrading further
        /// down.
        /// </summary>
        File = -1,
        View = -2,
        Tools = -3,
        Window = -4,
        Help = -5,
        Separator =	-6,
        Trading = -7,

        FileNewSubMenu = -10,
        FileNewEmpty = -11,
        /// <summary>
        /// No member takes -13; FileOpen follows at -14.
        /// </summary>
        FileNew =  -12,
        FileOpen = -14,
        FileMerge = -15,
        FileSave = -16,
        FileSaveAs = -17,
        FilePrint = -18,
        FilePrintPreview = -19,
        FileLogin = -20,
        FileLogout = -21,
        FileExit = -22,
        FileProperties = -23,
        FileWorkspace = -24,
        FileEnableTrading = -25,
        FileOptions = -26,
        FileTradeConfirmations = -27,
        FileOptionsMenu = -28,
        FilePrintMenu = -29,

        ViewAdd = -32,
        ViewClone = -33,
        ViewProperties = -34,
        ViewDelete = -35,
        /// <summary>
        /// Of -36 to -39 only -36 is taken, by FileTrading further down.
        /// </summary>
        ViewTradeConfirmations = -40,
        ViewGroup = -41,
        ViewNavigateGroup = -42,

        ToolsCustomize = -50,
        ToolsEnableNonTradableInstruments = -51,
        ToolsEnableTrading = -52,
        ToolsChangePassword = -53,
        ToolsOptions = -54,
        ToolsKeybindings = -55,
        ToolsTradingOptions = -56,
        ToolsGroup = -57,
        ToolsToggleMenuState = -58,

        WindowGroup = -70,

        HelpHelp = -90,
        HelpAbout = -91,
        HelpDataDisclaimer = -92,

        /// <summary>
        /// The four MRU slots take -100 to -103, so slot n is -99 - n; MruSep follows at -104.
        /// </summary>
        MruItem1 = -100,
        MruItem2 = -101,
        MruItem3 = -102,
        MruItem4 = -103,
        MruSep = -104,

        /// <summary>
        /// Only the first view MRU item is named; MruViewSep sits just above it at -299.
        /// </summary>
        MruViewSep = -299,
        MruViewItem1 = -300,

        TradingPlatform = -701,
        TradingWindow = -702,
        TradingLogin = -703,

        ModuleFullScreen = -800,

        // Names the callers use for the items above, and further items.
        DataDisclaimer = HelpDataDisclaimer,
        FilePopUpTradeConfirmations = FileTradeConfirmations,
        /// <summary>
        /// FilePopUpTradeSetting equals ToolsOptions (-54), not FileOptions (-26).
        /// </summary>
        FilePopUpTradeSetting = ToolsOptions,
        WorkspaceNewEmpty = FileNewEmpty,
        WorkspaceOpenVSProperties = FileProperties,
        NewViewAdd = ViewAdd,
        NewViewClone = ViewClone,
        NewViewDelete = ViewDelete,
        ToolsEnableNonTradableInstrument = ToolsEnableNonTradableInstruments,
        ShowNonTradableInstruments = ToolsEnableNonTradableInstruments,
        PlatformOptions = ToolsTradingOptions,
        PlatformEnableTrading = ToolsEnableTrading,
        EnableDisableTrading = ToolsEnableTrading,
        PlatformLogin = TradingLogin,
        MenuHelpAbout = HelpAbout,
        MenuHelp = Help,
        MenuTools = Tools,
        MenuTrading = Trading,
        FullScreenModule = ModuleFullScreen,
        /// <summary>
        /// Three names equal ModuleFullScreen (-800), so a switch over this enum can carry only one
        /// case label for them.
        /// </summary>
        SystemActionToggleFullScreenModule = ModuleFullScreen,
        SystemMenuTracking = ModuleFullScreen,
        CollapseRibbon = ToolsToggleMenuState,
        SystemMenuHelpOnScreen = HelpHelp,
        NoFile = -8,
        NoTrading = -9,
        MergeEnd = -30,
        FileView = -31,
        FileTrading = -36,
        HelpGroup = -93,
        SystemMenuContentsAndSearch = -94,
        Platform = -704,
        ModuleMenu = -705,
        MenuApplGroup = -710,
        MenuViewQuote = -711,
        MenuSnapQuote = -712,
        MenuTradeSingleOrder = -713,
        MissingFieldsDialog = -801,
        DetailDialog = -802,
        NewsSearch = -803,
        NoteMessageManager = -804,
        UpperTileModule = -805,
        OpenFilter = -806,
        OpenIndicator = -807,
        OpenDrawing = -808,
        ChooseTemplate = -809,
        NextSnapshotModule = -810,
        /// <summary>
        /// These alias File items: SystemMenuFindSymbol is -18 (FilePrint), SystemMenuQuickTrade
        /// -16 (FileSave), SystemMenuWatchInstruments -14 (FileOpen).
        /// </summary>
        SystemMenuFindSymbol = FilePrint,
        SystemMenuQuickTrade = FileSave,
        SystemMenuWatchInstruments = FileOpen,
    }
}
