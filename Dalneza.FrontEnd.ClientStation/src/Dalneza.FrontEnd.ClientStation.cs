using System;
namespace Dalneza.FrontEnd.ClientStation {
	/// <summary>Custom or No icon range.</summary>
	public enum IconCategory {
		/// <summary>System icons 1-99.</summary>
		System = 0,
		/// <summary>Modules icons 100-199.</summary>
		Modules = 100,
		/// <summary>Other icons 200-299.</summary>
		Other = 200,
		/// <summary>Status icons 300-399.</summary>
		Status = 300,
		/// <summary>Generic instrument icons 400-499.</summary>
		Generic = 400,
		/// <summary>Forex instrument icons 500-599.</summary>
		Forex = 500,
		/// <summary>CFDs instrument icons 600-699.</summary>
		CFDs = 600,
		/// <summary>Stocks instrument icons 700-799.</summary>
		Stocks = 700,
		/// <summary>Futures instrument icons 800-899.</summary>
		Futures = 800,
		/// <summary>Funds instrument icons 900-999.</summary>
		Funds = 900,
		/// <summary>Bonds instrument icons 1000-1099.</summary>
		Bonds = 1000,
		/// <summary>FuturesOptions instrument icons 1100-1199.</summary>
		FuturesOptions = 1100,
		/// <summary>StockOptions instrument icons 1200-1299.</summary>
		StockOptions = 1200,
		/// <summary>ForexMetals instrument icons 1300-1399.</summary>
		ForexMetals = 1300,
		/// <summary>CFD Commodities instrument icons 1400-1499.</summary>
		CFDCommodities = 1400,
		/// <summary>CFD Indices instrument icons 1500-1599.</summary>
		CFDIndices = 1500,
		/// <summary>CFD ETFs instrument icons 1600-1699.</summary>
		CFDETFs = 1600,
		/// <summary>Share ETFs instrument icons 1700-1799.</summary>
		ShareETFs = 1700,
		/// <summary>Share Indices instrument icons 1800-1899.</summary>
		ShareIndices = 1800,
		/// <summary>Share Warrants instrument icons 1900-1999.</summary>
		ShareWarrants = 1900,
		/// <summary>Partner specific icons 2000-2099.</summary>
		Partner = 2000,
		/// <summary>Chart icons 2100-2199.</summary>
		Chart = 2100,
		/// <summary>Chart icons 2200-2299.</summary>
		ChartStudies = 2200,
		/// <summary>Stock Index Option instrument icons 2400-2499</summary>
		StockIndexOptions = 2400,
		/// <summary>
		/// Takes the 2500-2599 block, following the 100-wide pattern of the instrument ranges
		/// above. An icon ID in this family is this value plus an offset below 100.
		/// </summary>
		ContractOptions = 2500,
		/// <summary>
		/// Takes the 2600-2699 block. Because the block is 100 wide, the next category after it can
		/// start no lower than 2700.
		/// </summary>
		CfdOnForexFutures = 2600,
		/// <summary>Cfd on Interest Rates and Bonds product family.</summary>
		CfdOnInterestRatesOrBonds = 2700,
		/// <summary>Futures strategies/Serials.</summary>
		FuturesStrategies = 2800,
		/// <summary>Cfd on Futures and Stock Index Futures.</summary>
		CfdOnFuturesStockIndices = 2900,
		/// <summary>Country flags as seen in users country picklist.</summary>
		CountryFlags = 3000,
		/// <summary>Module linking icons.</summary>
		ModuleLinking = 3100,
		/// <summary>Missing icons may use this id</summary>
		None = -1,
	}

	/// <summary>
	/// Defines the needed images.
	/// </summary>
	public enum ImageType {
		/// <summary>
		/// No explicit values, so members number from 0 in listed order. Splash is 0 and
		/// TradeConformationWarning is 7. Inserting or reordering members shifts every value after
		/// that point.
		/// </summary>
		Splash,
		Background,
		AboutBoxLogo,
		LoginBoxLogo,
		LeftToolbarLogo,
		RightToolbarLogo,
		LeftStatusbarLogo,
		TradeConformationWarning,

		// Further images partners supply.
		Logo,
		LogoOne,
		CompanyLogo,
		ITGLogo,
		YellowAlertForm32,
	}

	/// <summary>Formating of textout.</summary>
	public enum LabelFormat {
		/// <summary>No change.</summary>
		None = 0,
		/// <summary>Makes the whole string uppercase.</summary>
		Upper = 1,
		/// <summary>Makes the whole string lowercase.</summary>
		Lower = 2,
		/// <summary>Makes The First Character In Each Word Uppercase.</summary>
		Title = 3,
		/// <summary>Makes label match first letter in first word uppercase.</summary>
		Label = 4,
		/// <summary>Removes all non alphanumerical characters</summary>
		StrippedLabel = 5,

		// Further formats.
		Normal = None,
		Correct = 6,
		Long = 7,
		ShortName = 8,
		OrderAmount = 9,
		UnitQuantity = 10,
	}

	/// <summary>
	/// Signature for handlers raised when the language changes. The event data is carried in
	/// LanguageChangedEventArgs.
	/// </summary>
	public delegate void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs e);

	/// <summary>Represents the requested launch state.</summary>
	public enum LaunchState {
		/// <summary>Launch a new popped up (visble) workspace instance.</summary>
		NewInstance = 0,
		/// <summary>Find an existing instance with current streaming prices and transfer focus there.
		///Reuse only keys matching the original settings (ie. instrument types)
		///If no matching instance is found a new instance will be created anyway.</summary>
		ActivateExactMatchOrCreateNewInstance = 1,
		/// <summary>Reuse any existing instance whether or not streaming is currently on, turns on streaming for that instance.</summary>
		ReuseExisting = 2,

		// Names the callers use for the launch states above.
		New = NewInstance,
		NewWindow = NewInstance,
		NewModule = NewInstance,
		ForceNew = NewInstance,
		Create = NewInstance,
		Modal = NewInstance,
		RunDialog = NewInstance,
		RunModalDialog = NewInstance,
		Prompt = NewInstance,
		PromptModal = NewInstance,
		Display = NewInstance,
		Floating = NewInstance,
		Docked = NewInstance,
		DockRight = NewInstance,
		LeftStacked = NewInstance,
		Fixed = NewInstance,
		Maximized = NewInstance,
		OnTop = NewInstance,
		Hidden = 3,
		Hide = Hidden,
		Visible = NewInstance,
		InBg = NewInstance,
		StartInactive = NewInstance,
		NoAlert = NewInstance,
		InformationalOpen = NewInstance,
		Ok = NewInstance,
		Ignore = NewInstance,
		UserSelect = NewInstance,
		SelectionChanged = NewInstance,
		Reference = NewInstance,
		GenericRevision = NewInstance,
		None = NewInstance,
		Normal = ActivateExactMatchOrCreateNewInstance,
		Default = ActivateExactMatchOrCreateNewInstance,
		NoRestore = ActivateExactMatchOrCreateNewInstance,
		Activate = ActivateExactMatchOrCreateNewInstance,
		Activated = ActivateExactMatchOrCreateNewInstance,
		ForceFocus = ActivateExactMatchOrCreateNewInstance,
		SingleInstance = ActivateExactMatchOrCreateNewInstance,
		SingleInstanceSelf = ActivateExactMatchOrCreateNewInstance,
		Reuse = ReuseExisting,
		ReuseActive = ReuseExisting,
		Existing = ReuseExisting,
	}
	/// <summary>
	/// Signature for handlers raised when the locale changes. This is kept separate from the
	/// language change handler above.
	/// </summary>
	public delegate void LocaleChangedEventHandler(object sender, LocaleChangedEventArgs e);

	/// <summary>Represents login dialogs result state.</summary>
	public enum LoginDialogResult {
		/// <summary>The Login dialog was canceled.</summary>
		None = 0,
		/// <summary>The Login dialog was canceled and Settings dialog should be shown (from LoginDialog).</summary>
		ShowSettingsDialog = 1,
		/// <summary>The Login dialog was canceled and Login dialog should be restarted (from Settings dialog).</summary>
		RestartLoginDialog = 2,
	}

	/// <summary>
	/// Numbered explicitly from 0, with Default as 0. A zero-initialised field or an unset value
	/// therefore means Default.
	/// </summary>
	public enum MessageBeepType {
		Default = 0,
		OK = 1,
		Error = 2,
		Question = 3,
		Warning = 4,
		Information = 5,

		// Names the callers use.
		Beep = Default,
		Stop = Error,
	}

	/// <summary>
	/// Names used when building the MiFID risk warning text and its styled list.
	/// </summary>
	public static class MiFidConstants {
		/// <summary>Placeholder for the product areas in the mifid risk warning string or message</summary>
		public const string ProductAreasPlaceholder = "${MiFIDProductAreas}";
		/// <summary>Unknown product area</summary>
		public const string ProductAreaUnknownArea = "<Unknown>";
		/// <summary>CSS-style name for the risk warning list.</summary>
		public const string StyleRiskwarningList = "riskwarning-list";
		/// <summary>CSS-style name for the items in the risk warning list.</summary>
		public const string StyleRiskwarningListItem = "riskwarning-list-item";
	}

	/// <summary>Icon IDs for predefined modules.
	/// Must be the same as the general icon IDs in OtherIcon below.</summary>
	public enum ModuleIcon {
		/// <summary>Obsolete - use PartnerIcon(s) instead</summary>
		[System.ObsoleteAttribute("Obsolete - use PartnerIcon(s) instead")]
		Homepage = 100,
		/// <summary>Obsolete - use PartnerIcon(s) instead</summary>
		[System.ObsoleteAttribute("Obsolete - use PartnerIcon(s) instead")]
		ContactUs = 101,
		/// <summary>News desk, calendar etc</summary>
		News = 102,
		/// <summary>Account statement</summary>
		AccountStatement = 103,
		/// <summary>Account Balance</summary>
		AccountSummary = 104,
		/// <summary>Forex Rollovers</summary>
		AccountForexRollovers = 105,
		/// <summary>Executed Trades Table</summary>
		AccountTradesExecuted = 106,
		/// <summary>Booked Trade Table</summary>
		AccountTradesBooked = 107,
		/// <summary>Interest Rates in the local Interest Rates form</summary>
		AccountInterestRates = 108,
		/// <summary>Forex Close Rates in the local Forex Close Rates form</summary>
		AccountForexCloseRates = 109,
		/// <summary>Current Orders</summary>
		AccountOrders = 110,
		/// <summary>Activity Log</summary>
		ActivityLog = 111,
		/// <summary>Economical Calendar</summary>
		EconomicalCalendar = 112,
		/// <summary>Instrument Info</summary>
		InstrumentInfo = 113,
		/// <summary>Market call</summary>
		MarketCall = 114,
		/// <summary>QuickStart</summary>
		QuickStart = 115,
		/// <summary>IntroductionTo Trading</summary>
		IntroductionTo = 116,
		/// <summary>ChatBox</summary>
		Conversation = 117,
		/// <summary>TradeMaker</summary>
		TradeMaker = 118,
		/// <summary>
		/// Sits in the Modules range 100-199 alongside the other module icons. The ID must stay
		/// equal to the matching general icon ID.
		/// </summary>
		Prices = 119,
		/// <summary>Instruments List</summary>
		Instruments = 120,
		/// <summary>Trade Blotter</summary>
		TradeBlotter = 121,
		/// <summary>Obsolete - use TradeBlotter icon instead</summary>
		[System.ObsoleteAttribute]
		TradeConfirmationLog = 121,
		/// <summary>Broadcast Log</summary>
		BroadcastLog = 122,
		/// <summary>MarginCall Log</summary>
		MarginCallLog = 123,
		/// <summary>Price Alerter</summary>
		PriceAlerter = 124,
		/// <summary>BlackBox Analysis</summary>
		BlackBoxAnalysis = 125,
		/// <summary>Reset TrialAccountPosition</summary>
		ResetTrialAccount = 126,
		/// <summary>Cash Deposit</summary>
		CashDeposit = 127,
		/// <summary>Cash Withdraw</summary>
		CashWithdraw = 128,
		/// <summary>Cash Transfer</summary>
		CashTransfer = 129,
		/// <summary>Foreign Tax</summary>
		CashReclaim = 130,
		/// <summary>
		/// Sits in the Modules range 100-199. Keep the value fixed, because icon IDs are looked up
		/// by number.
		/// </summary>
		AccountAccounts = 131,
		/// <summary>Exposure is now relevant only for multiple matching products cabability</summary>
		AccountExposure = 132,
		/// <summary>Overview is a combination between positions and exposure</summary>
		AccountOverview = 133,
		/// <summary>Cash adjustments log</summary>
		AccountCashAdjustments = 134,
		/// <summary>Erstwhile Stock Dividend - now with support for all corporate events</summary>
		AccountStockDividend = 135,
		/// <summary>Securities transfer log</summary>
		AccountSecuritiesTransfer = 136,
		/// <summary>Corporate events log</summary>
		AccountCorporateActions = 137,
		/// <summary>Trade transactions module</summary>
		AccountTradeCorrections = 138,
		/// <summary>Service subscriptions log</summary>
		AccountSubscriptions = 139,
		/// <summary>Account summary pie module</summary>
		AccountSummaryPie = 140,
		/// <summary>Manage user settings and TFDC members</summary>
		ManageShareSettings = 141,
		/// <summary>Trading Floor.com</summary>
		TradingFloorDotCom = 142,
		/// <summary>Trading Conditions</summary>
		TradingConditions = 143,
		/// <summary>Technical Analysis Tool</summary>
		TechnicalAnalysisTool = 144,
		/// <summary>Open Positions</summary>
		OpenPositions = 145,
		/// <summary>Trade Board</summary>
		TradeBoard = 146,
		/// <summary>Forex Board</summary>
		ForexBoard = 147,
		/// <summary>Forex Options Trading</summary>
		ForexOptionsBoard = 148,
		/// <summary>
		/// Together with Trading, this member has no description. The value must still stay unique
		/// within 100-199 and in step with the general icon IDs.
		/// </summary>
		Orders = 149,
		/// <summary>
		/// The next free module icon ID after this block is 164, following ClosedPositions at 163.
		/// The range ends at 199.
		/// </summary>
		Trading = 150,
		/// <summary>Quick Chart</summary>
		QuickChart = 151,
		/// <summary>Option Chain</summary>
		OptionChain = 152,
		/// <summary>SSI Management</summary>
		SsiManagement = 153,
		/// <summary>Settlement Positions</summary>
		SettlementPositions = 154,
		/// <summary>Link to Morningstar</summary>
		EquityResearch = 155,
		/// <summary>Link to Morningstar</summary>
		CompanySnapshot = 156,
		/// <summary>OC level OTC options trading</summary>
		OptionsTrading = 157,
		/// <summary>RenmebexSelect AboutBox</summary>
		RenmebexSelect = 158,
		/// <summary>AccountOpen Module</summary>
		AccountOpen = 159,
		/// <summary>Account Accounting Module</summary>
		Accounting = 160,
		/// <summary>Contact us</summary>
		ContactSupport = 161,
		/// <summary>Combination Orders (Settlor)</summary>
		ComboOrders = 162,
		/// <summary>Closed Positions</summary>
		ClosedPositions = 163,

		// Further module icons.
		NewsSource = 164,
		NewsUnread = 165,
		TradeMakerFollower = 166,
	}

	/// <summary>
	/// Enum selecting an action</summary>
	[System.FlagsAttribute]
	public enum ModuleInstrumentMenuCategorys {
		/// <summary>
		/// Flags enum with no bits set. A value of 0 selects no category.
		/// </summary>
		None = 0,
		/// <summary>Select a row in the module where Instrument and not Order is relevant</summary>
		Generic = 1,
		/// <summary>Select an element that is a tradable instrument</summary>
		Trade = 2,
		/// <summary>Select an element that is a tradable instrument related instrument</summary>
		TradeRelated = 4,
		/// <summary>
		/// This is the union of Generic, Trade and TradeRelated: 1 | 2 | 4 = 7. A new flag such as
		/// 8 is not part of All until this value is raised to 15.
		/// </summary>
		All = 7,
	}

	/// <summary>Icon IDs for predefined module linking.</summary>
	public enum ModuleLinkingIcon {
		/// <summary>Missing icons should default to this</summary>
		Missing = 0,
		/// <summary>Unlink module linking icon</summary>
		Unlink = 3100,
		/// <summary>Pink module linking icon</summary>
		Pink = 3101,
		/// <summary>Red module linking icon</summary>
		Red = 3102,
		/// <summary>LightPurple module linking icon</summary>
		LightPurple = 3103,
		/// <summary>Purple module linking icon</summary>
		Purple = 3104,
		/// <summary>LightBlue module linking icon</summary>
		LightBlue = 3105,
		/// <summary>Blue module linking icon</summary>
		Blue = 3106,
		/// <summary>LightGreen module linking icon</summary>
		LightGreen = 3107,
		/// <summary>Green module linking icon</summary>
		Green = 3108,
		/// <summary>LightYellow module linking icon</summary>
		LightYellow = 3109,
		/// <summary>Yellow module linking icon</summary>
		Yellow = 3110,
		/// <summary>LightOrange module linking icon</summary>
		LightOrange = 3111,
		/// <summary>Orange module linking icon</summary>
		Orange = 3112,
		/// <summary>LightDustGreen module linking icon</summary>
		LightDustGreen = 3113,
		/// <summary>DustGreen module linking icon</summary>
		DustGreen = 3114,
		/// <summary>LightBrown module linking icon</summary>
		LightBrown = 3115,
		/// <summary>Brown module linking icon</summary>
		Brown = 3116,

		// Further linking icons.
		Unlinked = Unlink,
		Groups_B_48x48 = 3117,
		Groups_C_48x48 = 3118,
		Groups_D_48x48 = 3119,
		Groups_E_48x48 = 3120,
		Groups_G_48x48 = 3121,
	}

	/// <summary>
	/// Called with a module item and returns where that module goes in the module menus. The result
	/// is one of NoChange, Hide or Promote.
	/// </summary>
	public delegate Dalneza.FrontEnd.ClientStation.ModulePlacementInMenu ModulePlacementFunction(Dalneza.FrontEnd.ClientStation.ModuleItem moduleItem);

	/// <summary>
	/// Enumeration of possible actions for placment of a module in the module menus.
	///</summary>
	public enum ModulePlacementInMenu {
		/// <summary>Do not change the position of the module.</summary>
		NoChange = 0,
		/// <summary>Hide the module from all menus.</summary>
		Hide = 1,
		/// <summary>Promote the module to the top-level of the module menus.</summary>
		Promote = 2,

		// Further placements.
		None = NoChange,
		Default = NoChange,
		Normal = NoChange,
		Undefined = NoChange,
		DoNotAdd = Hide,
		OnTop = Promote,
		AddTop = Promote,
		TopSection = Promote,
		PlaceOnRoot = Promote,
		MainMenuStrip = Promote,
		OnMenu = 3,
		Bottom = 4,
		BottomSection = 4,
		AfterInstrumentSpecificModules = 5,
		PlaceOnSubMenu = 6,
		ToConfiguredPlacementPlus = 7,
	}

	/// <summary>
	/// Implicit numbering from 0, with Login as 0 and LoginWorking as 6. Adding members anywhere
	/// but at the end changes the existing values.
	/// </summary>
	public enum NotificationAnimation {
		Login,
		TradeConfirmations,
		Chat,
		BrowserWorking,
		Broadcast,
		PriceAlert,
		LoginWorking,
	}

	/// <summary>
	/// Signature for handlers that receive a NotifyEventArgs payload.
	/// </summary>
	public delegate void NotifyEventHandler(object sender, NotifyEventArgs e);

	/// <summary>Icon IDs for other than module or status icons.
	/// Must be the same as the general icon IDs in ModuleIcon above
	/// or Visual Studio Forms Designer won't be able to display them.</summary>
	public enum OtherIcon {
		/// <summary>Font picker image (100x20).</summary>
		Font = 200,
		/// <summary>Alert or non-working trigger order.</summary>
		NonworkingOrder = 201,
		/// <summary>Up triggered close order.</summary>
		TakeProfitOrder = 202,
		/// <summary>Down triggered close order.</summary>
		StopLossOrder = 203,
		/// <summary>Triangle icon for net position close order.</summary>
		CloseNetPosition = 204,
		/// <summary>Triangle icon for up triggered close order.</summary>
		PlaceTakeProfit = 205,
		/// <summary>Triangle icon for down triggered close order.</summary>
		PlaceStopLoss = 206,
		/// <summary>
		/// PriceDown and PriceUp form a pair at 207 and 208. AlternativePriceDown and
		/// AlternativePriceUp at 268 and 269 are the second set.
		/// </summary>
		PriceDown = 207,
		PriceUp = 208,
		/// <summary>Trade Buy</summary>
		TradeBuy = 209,
		/// <summary>Trade Sell</summary>
		TradeSell = 210,
		/// <summary>ImageList is not used for Treeview (only Explorerview)
		///index use for private list</summary>
		FolderClosed = 211,
		/// <summary>Open folder index</summary>
		FolderOpen = 212,
		/// <summary>Own Favourites</summary>
		Favourites = 213,
		/// <summary>Own trading program order</summary>
		UserOrder = 214,
		/// <summary>Trader's order</summary>
		DealerOrder = 215,
		/// <summary>TradeMaker Order</summary>
		TradeMakerOrder = 216,
		/// <summary>BlackBox Order</summary>
		BlackBoxOrder = 217,
		/// <summary>
		/// Undocumented IDs from here on still occupy the Other range 200-299. They cannot exceed
		/// 299 without running into the Status range at 300.
		/// </summary>
		IndexInstrument = 218,
		Exchange = 219,
		Sector = 220,
		/// <summary>Panel Toolbar Options</summary>
		ShowNonTradableInstruments = 221,
		/// <summary>
		/// Together with CollapseToSectors, CollapseToContractTypes and ExpandAll, this forms the
		/// consecutive run 222-225 for the panel toolbar. The run follows
		/// ShowNonTradableInstruments at 221.
		/// </summary>
		CollapseToExchanges = 222,
		CollapseToSectors = 223,
		CollapseToContractTypes = 224,
		ExpandAll = 225,
		/// <summary>
		/// Account at 226 is a separate ID from SharedAccount at 253 and from the partner
		/// SharedAccount at 2009.
		/// </summary>
		Account = 226,
		/// <summary>
		/// NewInstrument at 227 and AddInstrument at 228 are distinct icon IDs.
		/// </summary>
		NewInstrument = 227,
		/// <summary>Add Instrument</summary>
		AddInstrument = 228,
		/// <summary>Order types</summary>
		LimitOrder = 229,
		/// <summary>
		/// Together with the following three members, this continues the order-type run that begins
		/// with LimitOrder at 229. The sell-side or plain icons use 229-232.
		/// </summary>
		StopOrder = 230,
		NonworkingLimitOrder = 231,
		NonworkingStopOrder = 232,
		/// <summary>
		/// SmartMode, OpenPositionDetails and PositionBuildUp are interleaved before the buy
		/// variants. The buy icons therefore start at 236, not 233.
		/// </summary>
		SmartMode = 233,
		OpenPositionDetails = 234,
		PositionBuildUp = 235,
		/// <summary>Order types 236-245</summary>
		LimitOrderBuy = 236,
		/// <summary>
		/// The buy variants sit at a fixed offset of 7 from the plain icons for the limit and stop
		/// types. For example, LimitOrder 229 maps to LimitOrderBuy 236 and StopOrder 230 maps to
		/// StopOrderBuy 237. The same offset does not hold for TakeProfit and StopLoss, which are
		/// 202 and 203 against 240 and 241.
		/// </summary>
		StopOrderBuy = 237,
		NonworkingLimitOrderBuy = 238,
		NonworkingStopOrderBuy = 239,
		TakeProfitOrderBuy = 240,
		StopLossOrderBuy = 241,
		/// <summary>
		/// TrailingStopOrder, TrailingStopOrderBuy and the two position variants fill 242-245. This
		/// closes the block described as 236-245.
		/// </summary>
		TrailingStopOrder = 242,
		TrailingStopOrderBuy = 243,
		TrailingStopOrderPosition = 244,
		TrailingStopOrderPositionBuy = 245,
		/// <summary>A live quote</summary>
		LivePrice = 246,
		/// <summary>Delayed prices</summary>
		Delay15min = 247,
		/// <summary>
		/// A separate icon from Delay15min, so the delay length shown depends on choosing the
		/// matching ID.
		/// </summary>
		Delay20min = 248,
		/// <summary>
		/// NoAccess here is an icon ID and is unrelated to ServerErrorCode.NoAccess, whose value is
		/// 3.
		/// </summary>
		NoAccess = 249,
		/// <summary>Locked For Market Data</summary>
		LockedByBackoffice = 250,
		/// <summary>Algorithmic orders</summary>
		AlgorithmicLimitOrder = 251,
		/// <summary>
		/// Buy counterpart of AlgorithmicLimitOrder, placed directly after it as 251 and 252.
		/// </summary>
		AlgorithmicLimitOrderBuy = 252,
		/// <summary>Account folders</summary>
		SharedAccount = 253,
		/// <summary>Watermark for empty chart module</summary>
		Magnifier = 254,
		/// <summary>
		/// Reset and Filter each have separate IDs for their normal, hover and pressed states. All
		/// the states must be present for each button.
		/// </summary>
		Reset = 255,
		ResetHover = 256,
		ResetPress = 257,
		/// <summary>
		/// FilterActive at 260 and FilterPress at 261 sit between the inactive and active hover
		/// states. The IDs are therefore not grouped strictly by state.
		/// </summary>
		FilterInactive = 258,
		FilterInactiveHover = 259,
		FilterActive = 260,
		FilterPress = 261,
		FilterActiveHover = 262,
		/// <summary>render type IB+ account</summary>
		IBClient = 263,
		/// <summary>render type account</summary>
		Client = 264,
		/// <summary>Office Style Order/Type Icons (Stop Only)</summary>
		AlgorithmicStopOrder = 265,
		/// <summary>
		/// Buy counterpart of AlgorithmicStopOrder, as the pair 265 and 266.
		/// </summary>
		AlgorithmicStopOrderBuy = 266,
		/// <summary>
		/// Together with the following members, this takes the last used IDs in the Other range.
		/// The next free ID is 270, and the range stops at 299.
		/// </summary>
		CancelOrder = 267,
		AlternativePriceDown = 268,
		AlternativePriceUp = 269,

		// Further icons.
		Ask = 270,
		Bid = 271,
		BigF = 272,
		ChartFormatFont = 273,
		Font16 = Font,
		FontEditor = 274,
		ActiveChartsShortDown = 275,
		ActiveChartsShortUp = 276,
		ActiveChartsTP = 277,
		EconomicCalendarDown = 278,
		EconomicCalendarUp = 279,
		FilterActivePress = 280,
		FilterInactivePress = 281,
		OM_TRADER_MRU = 282,
		OTHER_ICON_COLLAPSE_TO_EXCHANGE = CollapseToExchanges,
		OTHER_ICON_COLLAPSE_TO_SECTOR = CollapseToSectors,
		OTHER_ICON_EXPAND_FULL = ExpandAll,
		OTHER_ICON_GROUP_BY_EXCHANGE = Exchange,
		OTHER_ICON_GROUP_BY_MIXED_MODE = SmartMode,
		OTHER_ICON_GROUP_BY_SECTOR = Sector,
		OtherIconCollapseToCategory = CollapseToContractTypes,
		ObjectGeneric = 283,
		ObjectInstrument = 284,
		OpenPositionDetailsExchange = 285,
		PreOpenOrMrktOpenAuction = 286,
		Search_Small = Magnifier,
		StopLoss_with_background = 287,
		TakeProifit_with_background = 288,
		blue_downarrow_16x16_tr = 289,
		blue_downarrow_16x16_transparent = blue_downarrow_16x16_tr,
		spot_category = 290,
		grey_cross_24x24 = 291,
		eosfinance_44x44 = 292,
		ArrowRightDouble = 293,
	}

	/// <summary>Icon IDs for partner specific icons.</summary>
	public enum PartnerIcon {
		/// <summary>Homepage - for online/internal version</summary>
		Homepage = 2000,
		/// <summary>ContactUs - for online/internal version</summary>
		ContactUs = 2001,
		/// <summary>Do not use - keep for backwards compatibility</summary>
		PrivateWLP1 = 2002,
		/// <summary>WebTrader toggle button - for online/internal version</summary>
		WebTrader = 2003,
		/// <summary>MobileTrader toggle button - for online/internal version</summary>
		MobileTrader = 2004,
		/// <summary>Workspace subfolder</summary>
		Workspace = 2005,
		/// <summary>Workspace - template icon</summary>
		WorkspaceTemplate = 2006,
		/// <summary>Do not use - keep for backwards compatibility</summary>
		Reserved1 = 2007,
		/// <summary>Do not use - keep for backwards compatibility</summary>
		Reserved2 = 2008,
		/// <summary>SharedAccount folders</summary>
		SharedAccount = 2009,
	}

	/// <summary>
	/// Names used to look up partner-specific texts. The strings themselves are the lookup keys, so
	/// changing a value breaks the lookup even if the member name stays the same.
	/// </summary>
	public static class PartnerStrings {
		/// <summary>
		/// Key for the application's display name text.
		/// </summary>
		public const string ApplicationName = "Application_Name";
		/// <summary>This is the original "internal" string - now called "partner" to avoid confusion.
		/// So "PartnerName" should by all means be used since it's generally the partner name.</summary>
		public const string PartnerName = "Partner_Name";
		/// <summary>Datagroup standard warning disclaimer text</summary>
		public const string WarningDisclaimer = "Warning_Disclaimer";
		/// <summary>title shown in disclaimer dialog if not overridden</summary>
		public const string WarningTitle = "Warning_Title";
		/// <summary>
		/// The remaining keys follow the same pattern: the value is the member name in words joined
		/// with underscores. They are matched as exact strings.
		/// </summary>
		public const string LegalNotice = "Legal_Notice";
		public const string FaqUrl = "Faq_Url";
		public const string MifidRiskWarning = "Mifid_Risk_Warning";
		public const string MifidChatDisclaimer = "Mifid_Chat_Disclaimer";
		public const string TradeMakerDisclaimer = "TradeMaker_Disclaimer";
		public const string TradingKeyboardDisclaimer = "Trading_Keyboard_Disclaimer";
		/// <summary>
		/// The key spells TradingFloorDotCom as one word, matching the member name. It must be kept
		/// exactly as written for the lookup to match.
		/// </summary>
		public const string AccountSharedThroughTradingFloorDotCom = "Account_Shared_Through_TradingFloorDotCom";
		public const string AaopDisclaimer = "Aaop_Disclaimer";
	}

	/// <summary>
	/// File names of partner style sheets and XSLT transforms. The values are exact file names, so
	/// renaming a file requires changing the constant to match.
	/// </summary>
	public static class PartnerStyles {
		/// <summary>
		/// CommonCSSRtl is the right-to-left counterpart of this file. The two names must be chosen
		/// together.
		/// </summary>
		public const string CommonCSS = "Common.css";
		public const string CommonCSSRtl = "CommonRtl.css";
		public const string ChatXSLT = "Chat.xsl";
		public const string MargincallXSLT = "Margincall.xsl";
		public const string NotificationXSLT = "Notification.xsl";
		public const string TradeconfirmationXSLT = "Tradeconfirmation.xsl";
		public const string UpdateXSLT = "Update.xsl";
		public const string OrderApprovalXSLT = "OrderApproval.xsl";
		public const string AlertConfirmationXSLT = "AlertConfirmation.xsl";
	}
	/// <summary>
	/// Has no access modifier, so it is internal to its assembly. The values are registry key and
	/// value names that identify settings already stored on users' machines. Changing a string
	/// orphans the stored value.
	/// </summary>
	static class RegistryConstants {
		public const string MitsEnvironmentSettings = "MITS Environment Settings";
		/// <summary>
		/// The key reads "EnvironmentSwitched", which differs from the member name. The stored name
		/// is the string, not the member name.
		/// </summary>
		public const string MitsEnvironmentHasBeenSwitched = "EnvironmentSwitched";
		public const string LoginSettings = "Login Settings";
		public const string Login = "Login";
		/// <summary>
		/// Password and Password2 name two different stored values, "Password" and "Pwd".
		/// HttpProxyPassword and HttpProxyPassword2 follow the same split.
		/// </summary>
		public const string Password = "Password";
		public const string Password2 = "Pwd";
		public const string StorePassword = "Remember Password";
		public const string AllowStoredPassword = "Allow Stored Password";
		public const string AuthenticationServiceUrl = "AuthenticationServiceUrl";
		/// <summary>
		/// The stored name is "PlatformID", which differs from the member name.
		/// FallbackPartnerPlatformId is stored under its own name, with the word "Fallback" added.
		/// </summary>
		public const string PartnerPlatformId = "PlatformID";
		public const string FallbackPartnerPlatformId = "Fallback PlatformID";
		public const string TradeMakerAdvertisingEnabled = "TradeMakerAdvertisingEnabled";
		public const string TradeMakerAdvertisingAnimation = "TradeMakerAdvertisingAnimation";
		public const string ApplicationSettings = "Application Settings";
		public const string AutoStartSkipList = "Auto Start Skip List";
		/// <summary>
		/// The stored string says "Trade After" while the member says "TradesAfter". Only the
		/// string matters to the registry.
		/// </summary>
		public const string PreTradeDisclaimerTradesAfterAcceptList = "Pre Trade Disclaimer Trade After Accept List";
		public const string AutoLogoutEnabled = "AutoLogoutEnabled";
		public const string AutoLogoutUserChanged = "AutoLogoutUserChanged";
		public const string AutoLogoutTimeout = "AutoLogoutTimeout";
		public const string BroadcastEnabled = "Broadcast";
		public const string LanguageCode = "Language";
		public const string LanguageDescription = "LanguageDescription";
		public const string LocaleCode = "Locale";
		public const string TextSize = "TextSize";
		public const string CurrentWorkspace = "Workspace Current";
		public const string WorkspaceSaveOnExit = "Workspace Save On Exit";
		public const string WorkspacePromptUser = "Workspace Prompt User";
		public const string PartnerResource = "Partner Resource";
		public const string WlpDisclaimerFirstTimeOnly = "WLP Disclaimer First Time Only";
		public const string WlpDisclaimerAlreadyShown = "WLP Disclaimer Already Shown";
		/// <summary>
		/// The stored value is named "Always Download updates", although the member says Install.
		/// Both spellings must be kept as they are.
		/// </summary>
		public const string AlwaysInstallUpdates = "Always Download updates";
		public const string ApplicationLocationX = "Application Location X";
		public const string ApplicationLocationY = "Application Location Y";
		public const string ApplicationSizeHeight = "Application Size Height";
		public const string ApplicationSizeWidth = "Application Size Width";
		public const string ApplicationStartPosition = "Application Start Position";
		public const string ApplicationWindowState = "Application Window State";
		/// <summary>
		/// The stored name ends in "New", so it reads a different value from any key named just
		/// "Extended Logging".
		/// </summary>
		public const string ExtendedLogging = "Extended Logging New";
		public const string ShowSystemToolBar = "ShowSystemToolBar";
		public const string ShowWebToolBar = "ShowWebToolBar";
		public const string UserSaveFolder = "User Save Folder";
		public const string AmountUseClassic = "AmountUseClassic";
		public const string StatisticsEnabled = "StatisticsEnabled";
		public const string ShowNonTradableInstruments = "Show NonTradable Instruments";
		public const string AutoEnableTrading = "AutoEnable Trading";
		public const string ShowTradingDisabledWarning = "Show TradingDisabled Warning";
		public const string TradeMakerDisclaimerAcceptedUser = "TradeMakerDisclaimerAcceptedUser";
		public const string TradeMakerDisclaimerLastAcceptedDate = "TradeMakerDisclaimerLastAcceptedDate";
		public const string ChatDisclaimerCollapsedByUser = "ChatDisclaimerCollapsedByUser";
		public const string HelpUrl = "Help URL";
		public const string ShowAs = "Show As";
		public const string DefaultLanguageCode = "Default Language Code";
		public const string CommunicationLogEnabled = "Communication Log";
		public const string Host = "Host";
		public const string PortNumber = "Port Number";
		public const string ConnectionSettings = "Connection Settings";
		public const string ConnectionType = "ConnectionType";
		public const string HttpProxyDetectionMethod = "HttpProxyDetectionMethod";
		/// <summary>
		/// The Old-prefixed keys name values from an earlier connection settings layout. They
		/// remain distinct from ConnectionType and HttpProxyDetectionMethod.
		/// </summary>
		public const string OldInitProxyAndHttpSettings = "InitProxyAndHTTPSettings";
		public const string OldUseHttp = "Use HTTP";
		public const string OldUseTls = "Use TLS";
		public const string OldUseProxy = "Use Proxy";
		public const string OldUseHttpProxy = "Use HTTP Proxy";
		public const string HttpProxyHost = "HTTP Proxy Host";
		public const string HttpProxyPort = "HTTP Proxy Port";
		public const string HttpProxyUser = "HTTP Proxy User";
		public const string HttpProxyPassword = "HTTP Proxy Password";
		public const string HttpProxyPassword2 = "HTTP Proxy Pwd";
		public const string DisplayDateTimeInLocalZone = "DisplayDateTimeInLocalZone";
		public const string LastReleaseNoteId = "Last ReleaseNote ID";
		public const string RecentFileList = "Recent File List";
		/// <summary>
		/// Recent-file entries are stored as File1 to File4 under the "Recent File List" name. Only
		/// four slots have names here.
		/// </summary>
		public const string MruItem1 = "File1";
		public const string MruItem2 = "File2";
		public const string MruItem3 = "File3";
		public const string MruItem4 = "File4";
		public const string TradingSafetySettings = "TradingSafetySettings";
		/// <summary>
		/// The stored name includes the digits after the word. The key must be used exactly as
		/// written.
		/// </summary>
		public const string ZenmetroLastPresentationDate = "Zenmetro462LastPresentationDate";
		public const string ShowForexSpread = "ShowForexSpread";
		public const string ChatNotificationPlaySound = "ChatNotification PlaySound";
		public const string ChatNotificationShowWindow = "ChatNotification ShowWindow";
		public const string MenuSettings = "MenuSettings";
		public const string MinimizeState = "MinimizeState";
		public const string UseSecondAlternativePriceColors = "UseSecondAlternativePriceColors";
	}

	/// <summary>
	/// Levels of error codes, from least to most severe</summary>
	public enum ServerErrorCode {
		/// <summary>NoAccess</summary>
		NoAccess = 3,
	}

	/// <summary>Icons related to status.</summary>
	public enum StatusIcon {
		/// <summary>Disconnected</summary>
		Disconnected = 300,
		/// <summary>Connected</summary>
		Connected = 301,
		/// <summary>Encryption</summary>
		Encryption = 302,
		/// <summary>NoEncryption</summary>
		NoEncryption = 303,
		/// <summary>Error</summary>
		Error = 304,
		/// <summary>Warning</summary>
		Warning = 305,
		/// <summary>Information</summary>
		Information = 306,
		/// <summary>Complete</summary>
		Complete = 307,

		// Further status icons.
		ErrorMember = 308,
		InfoGray = 309,
		Keyboard = 310,
	}

	/// <summary>Icon IDs for system icons.
	/// Only for non commands like About etc.
	/// Use EditCut, EditCopy and EditPaste for what is normally expected.
	/// Do not change numbering. Accidental changes has happened - see #518.
	/// If new icons are added use the Reserved ones where possible.
	/// Delete old ones that are not used anymore.
	/// Added icons can only be added after the latest in the Reserved range.
	/// To preserve existing icons on the toolbars when new icons are added.
	/// The listed order corresponds to std toolbar and menu layout.</summary>
	public enum SystemIcon {
		/// <summary>
		/// System icons occupy 0-99, below Modules at 100. Empty is 0, which is also the default of
		/// an unset SystemIcon. Existing values must not change. New icons go after the last used
		/// value, currently ExportToExcel at 84, and must stay below 100.
		/// </summary>
		Empty = 0,
		FileNew = 1,
		FileOpen = 2,
		FileMerge = 3,
		FileSave = 4,
		FileSaveAs = 5,
		FilePrint = 6,
		FilePrintPreview = 7,
		FileLogin = 8,
		FileLogout = 9,
		FileNewFolder = 10,
		FileDeleteFolder = 11,
		/// <summary>
		/// The Reserved members hold their numbers open within each group, so that later icons can
		/// be placed there without renumbering.
		/// </summary>
		FileReserved3 = 12,
		FileReserved4 = 13,
		FileReserved5 = 14,
		EditCut = 15,
		EditCopy = 16,
		EditPaste = 17,
		EditDelete = 18,
		EditFind = 19,
		ToolsCustomize = 20,
		ToolsTradeConfirmations = 21,
		ToolsEnableTrading = 22,
		ToolsDisableTrading = 23,
		ToolsTradingSettings = 24,
		ViewAdd = 25,
		ViewClone = 26,
		ViewDelete = 27,
		ViewRename = 28,
		ViewFullScreen = 29,
		ViewProperties = 30,
		ViewWorkspaceProperties = 31,
		/// <summary>
		/// ViewWorkspaceProperties2 is a separate ID at 32 and not an alias of
		/// ViewWorkspaceProperties at 31.
		/// </summary>
		ViewWorkspaceProperties2 = 32,
		ViewReserved5 = 33,
		ViewReserved6 = 34,
		WindowAuto = 35,
		WindowDockable = 36,
		WindowFloat = 37,
		WindowClose = 38,
		WindowRefresh = 39,
		WindowReset = 40,
		WindowForward = 41,
		WindowBackward = 42,
		WindowStop = 43,
		WindowGo = 44,
		HelpAbout = 45,
		Help = 46,
		HelpIndex = 47,
		HelpContents = 48,
		HelpSearch = 49,
		HelpGlossary = 50,
		EditUndo = 51,
		EditRedo = 52,
		EditRename = 53,
		EditReserved1 = 54,
		EditReserved2 = 55,
		EditReserved3 = 56,
		HelpWelcomePage = 57,
		HelpTradeMentor = 58,
		HelpReserved1 = 59,
		HelpReserved2 = 60,
		HelpReserved3 = 61,
		Tools1ClickTrading = 62,
		Tools2ClickTrading = 63,
		ToolsKeyboardShortcuts = 64,
		ToolsEnableNonTradableInstruments = 65,
		ToolsChangePassword = 66,
		ToolsReserved2 = 67,
		ToolsReserved3 = 68,
		WindowPanel = 69,
		WindowDocument = 70,
		WindowMinimizeWithApp = 71,
		WindowCloseAll = 72,
		WindowReserved1 = 73,
		WindowReserved2 = 74,
		WindowReserved3 = 75,
		CashPosition = 76,
		Exercise = 77,
		Refresh = 78,
		CorrelationSocialTrade = 79,
		FullScreenCollapse = 80,
		FullScreenExpand = 81,
		FullScreenCollapseForTitleBar = 82,
		FullScreenExpandForTitleBar = 83,
		/// <summary>
		/// The next free system icon ID is 85.
		/// </summary>
		ExportToExcel = 84,

		// Names the callers use, and further system icons.
		About = HelpAbout,
		ChangePassword = ToolsChangePassword,
		Close_16 = WindowClose,
		Confirmations = ToolsTradeConfirmations,
		Delete_16 = EditDelete,
		editdelete = EditDelete,
		Dock_16 = WindowDockable,
		Float_16 = WindowFloat,
		Edit_16 = EditRename,
		EnableNonTradable = ToolsEnableNonTradableInstruments,
		EnableTrading = ToolsEnableTrading,
		Keybindings = ToolsKeyboardShortcuts,
		Login = FileLogin,
		Maximize_24 = FullScreenExpand,
		WindowMaximize = FullScreenExpand,
		Restore_24 = FullScreenCollapse,
		WindowRestore = FullScreenCollapse,
		MinimizeWithApplication_16 = WindowMinimizeWithApp,
		Options = ToolsCustomize,
		ShellOptions = ToolsCustomize,
		PlatformOptions = ToolsTradingSettings,
		WorkspaceNew = FileNew,
		Workspace = ViewWorkspaceProperties,
		FileView = ViewProperties,
		editcopy = EditCopy,
		editcut = EditCut,
		editpaste = EditPaste,
		editredo = EditRedo,
		AddressBook = 85,
		Task_16 = 86,
		User = 87,
		Platform = 88,
		Font_Stretch_16 = 89,
		seltool = 90,
	}

	/// <summary>
	/// Signature for handlers raised when the text size changes. The event data is carried in
	/// TextSizeChangedEventArgs.
	/// </summary>
	public delegate void TextSizeChangedEventHandler(object sender, TextSizeChangedEventArgs e);

	/// <summary>Theme Style for the Closing Price Board View Type</summary>
	public enum ThemeStyle {
		/// <summary>Classic Theme Style, running with the Classic value for the pre-existing colour settings</summary>
		Classic = 0,
		/// <summary>Summer Theme Style, using new Summer Theme values for the View Colour settings</summary>
		Summer = 1,
		/// <summary>Office Theme Style, using new Office Theme values for the View Colour settings</summary>
		Office = 2,
		/// <summary>Winter Theme Style, using new Winter Theme values for the View Colour settings</summary>
		Winter = 3,
		/// <summary>Midas Theme Style, using brand guidelines colours.</summary>
		Midas = 4,

		// Further themes partners use.
		Modern = 5,
		Obriro = 6,
		Fluent = 7,
		Light = 8,
		Lite = 9,
		Dark = 10,
		Blue = 11,
		Black = 12,
	}

	///	<summary>
	///	This is here and not in Dalneza.FrontEnd.Utils, because you need to be able to SetValue(name, valueType, value), using both default value, user value or client station value
	///	</summary>
	public enum ThemeValueType {
		/// <summary>
		/// Only one kind of theme value is defined. ThemeStyle is therefore 0 and is also the
		/// default.
		/// </summary>
		ThemeStyle,
	}

	/// <summary>
	/// Unknown is 0 and therefore the default of an uninitialised value. It is distinct from None,
	/// which is 1.
	/// </summary>
	public enum TradeIdeaUpdateType {
		Unknown,
		None,
		New,
		Updated,
		Deleted,

		// Further update types.
		Inserted = New,
		Removed = Deleted,
		Present = None,
		Below = 5,
		IsNotSupported = 6,
	}

	/// <summary>
	///		Enumerated values for the Animation to be used with the TradeMakerAdvertisingEnabled setting
	/// </summary>
	public enum TradeMakerAdvertisingAnimation {
		/// <summary>
		/// None is 0 and the default, so an unset animation value means no animation.
		/// </summary>
		None,
		Flashing,

		// Further animations.
		Blink = Flashing,
		Animated = Flashing,
		ShowAll = 2,
	}

	/// <summary>
	/// None is 0 and is the default when no value has been set.
	/// </summary>
	public enum TradingEnabledSetting {
		None,
		CurrentSession,
		Automatic,

		// Names the callers use.
		Disable = None,
		Disabled = None,
		Manual = CurrentSession,
		EnableTradingDoNotSave = CurrentSession,
		EnabledAndAutomaticOnStart = Automatic,
	}

	/// <summary>
	/// Keys in the xml documents describing workspaces</summary>
	public static class WorkspaceConstants {
		#region Root
		/// <summary>
		/// Names of elements and attributes in workspace XML. The strings appear in saved workspace
		/// files, so changing one prevents existing files from being read back.
		/// </summary>
		public const string WorkspaceTemplate = "WorkspaceTemplate";
		public const string DesignedForScreenHeight = "DesignedForScreenHeight";
		public const string DesignedForScreenWidth = "DesignedForScreenWidth";
		public const string PreferredInstrumentTypes = "PreferredInstrumentTypes";
		public const string PreferredTradeRegionID = "PreferredTradeRegionID";
		#endregion
		#region AdaptationStore
		public const string WorkspaceItems = "WorkspaceItems";
		/// <summary>
		/// Keys ending in Prefix, or values ending in an underscore, are the start of a name rather
		/// than a whole name. They are combined with further text when used.
		/// </summary>
		public const string SettingItemPrefix = "SettingItem";
		public const string SelectedViewIndex = "SelectedViewIndex";
		public const string ViewCount = "ViewCount";
		public const string ViewPrefix = "View_";
		/// <summary>
		/// ModuleLinkingGroupMax_ and ModuleLinkingGroup_ share a start. Code that matches by
		/// prefix must test for the Max form before the shorter one.
		/// </summary>
		public const string ModuleLinkingGroupMax = "ModuleLinkingGroupMax_";
		public const string ModuleLinkingGroupPrefix = "ModuleLinkingGroup_";
		public const string TitlePrefix = "Title_";
		public const string Text = "Text";
		public const string DescriptionPrefix = "Description_";
		public const string ImageId = "ImageId";
		public const string ImageIndex = "ImageIndex";
		#endregion
		/// <summary>
		/// ViewID, Version and the BasedOnWorkspaceTemplate keys sit outside both regions.
		/// </summary>
		public const string ViewID = "ViewID";
		public const string Version = "Version";
		public const string BasedOnWorkspaceTemplate = "BasedOnWorkspaceTemplate";
		public const string BasedOnWorkspaceTemplateViewID = "BasedOnWorkspaceTemplateViewID";
		public const string BasedOnWorkspaceTemplateVersion = "BasedOnWorkspaceTemplateVersion";
		public const string VisibleForInstrumentTypes = "VisibleForInstrumentTypes";
		public const string VisibleForTradeRegionID = "VisibleForTradeRegionID";
		public const string DockingPanelCount = "DockingPanelCount";
		public const string FormerDocuments = "FormerDocuments";
		public const string DockingManager = "DockingManager";
		public const string DocumentCount = "DocumentCount";
		public const string DocumentSelectionIndex = "DocumentSelectionIndex";
		/// <summary>
		/// DocumentPrefix, DocumentVisiblePrefix and DocumentDataPrefix each start a different
		/// name. For example, "Document_" is distinct from "DocumentData_".
		/// </summary>
		public const string DocumentPrefix = "Document_";
		public const string DocumentVisiblePrefix = "DocumentVisible_";
		public const string DocumentDataPrefix = "DocumentData_";
		public const string Name = "Name";
		public const string ModuleName = "ModuleName";
		public const string ID = "ID";
		public const string State = "State";
		public const string SingletonHolder = "SingletonHolder";
		public const string TopMost = "TopMost";
		public const string FullScreen = "FullScreen";
		public const string FullScreenRestoreBounds = "FullScreenRestoreBounds";
		public const string FullScreenBorderStyle = "FullScreenBorderStyle";
		public const string AlwaysFloat = "AlwaysFloat";
		public const string Hidden = "Hidden";
		/// <summary>
		/// This is the only value starting in lower case. XML names are case-sensitive, so
		/// "moduleSettings" will not match "ModuleSettings".
		/// </summary>
		public const string ModuleSettings = "moduleSettings";
		public const string MinimizeWithApplication = "MinimizeWithApplication";
		public const string GroupId = "GroupId";
		public const string GroupName = "GroupName";
		public const string GroupIconId = "GroupIconId";
		public const string GroupMemberCount = "GroupMemberCount";
		/// <summary>
		/// Unlike the other Prefix members, the value has no trailing underscore and includes the
		/// word "Prefix".
		/// </summary>
		public const string GroupMemberPrefix = "GroupMemberPrefix";
		public const string GroupInstrument = "GroupInstrument";
		public const string GroupInstrumentContract = "GroupInstrumentContract";
	}
}
namespace Dalneza.FrontEnd.ClientStation.Authentication {
	/// <summary>Overall response state.</summary>
	public enum SsoResponseState {
		/// <summary>The response couldn't be processed and has no state.</summary>
		None = 0,
		/// <summary>The response has been processed without errors.</summary>
		Ok = 1,
		/// <summary>The response has been processed and containes errors.
		///Errors are supposed to be displayed to the user.</summary>
		Error = 2,
		/// <summary>The response contained the requested token.</summary>
		Token = 3,

		// Names the callers use.
		Undefined = None,
	}

	/// <summary>
	/// None is 0, the default before any service type is set.
	/// </summary>
	public enum SsoResponseServiceType {
		None = 0,
		Idp = 1,
		Ls = 2,
		Sp = 3,
	}
}
namespace Dalneza.FrontEnd.ClientStation.Controls {
	/// <summary>Used to set AdvancedAmountSelectorMode and AllocationKeySelector</summary>
	public enum AdvancedAmountSelectorMode {
		/// <summary>Basic is shown when triggered only by AmountSelector, but not AdvancedAmountSelector</summary>
		Basic = 0,
		/// <summary>Advanced shows the advanced version of the AllocationKeySelector</summary>
		Advanced = 1,

		// Names the callers use.
		None = Basic,
		Label = Basic,
		Mode1 = Basic,
		Mode2 = Advanced,
	}

	/// <summary>
	/// Marked serializable, so stored values depend on these numbers staying as they are.
	/// </summary>
	[System.Serializable]
	public enum AllocationKeySelectorViewMode {
		/// <summary>
		/// DoubleLine is 0 and therefore the default mode.
		/// </summary>
		DoubleLine = 0,
		SingleLine = 1,

		// Names the callers use.
		Compact = SingleLine,
		Full = DoubleLine,
		Normal = DoubleLine,
		WithPreviousLabel = DoubleLine,
		PreviewsOnRight = DoubleLine,
	}

	/// <summary>The mode the amount selector is in</summary>
	public enum AmountSelectorMode {
		/// <summary>Standard style, using combobox</summary>
		ComboBox = 0,
		/// <summary>Old HPC 1.2 style, using updown control</summary>
		UpDown = 1,
	}

	/// <summary>Represents the possible states the button can be in</summary>
	[System.FlagsAttribute]
	public enum ButtonStates {
		/// <summary>The button is in a "normal" (default) state</summary>
		None = 0,
		/// <summary>The button is "hot" - it is being hovered over at the moment</summary>
		Hot = 1,
		/// <summary>..The button is in a pressed state</summary>
		Pressed = 2,
		/// <summary>..In a disabled state</summary>
		Disabled = 4,
	}

	/// <summary>
	/// Internal to its assembly. It is raised with DateSelectedEventArgs when a date is picked.
	/// </summary>
	internal delegate void DateSelectedEventHandler(object sender, DateSelectedEventArgs e);

	/// <summary>
	/// None is 0, meaning no close reason has been recorded.
	/// </summary>
	public enum DropDownCloseReason {
		None,
		Cancelled,
		Selected,
	}
	/// <summary>
	/// Factory that returns a new IDropDownBase when a drop-down is needed.
	/// </summary>
	public delegate Dalneza.FrontEnd.ClientStation.Controls.IDropDownBase DropDownCreatorDelegate();

	/// <summary>
	/// Stored as a byte, so every value must lie within 0-255.
	/// </summary>
	public enum ElementType : byte {
		None = 0,
		Instrument = 1,
		FavoriteInstrument = 2,
		Exchange = 3,
		Sector = 4,
		ContractGroup = 5,
		MRUFolder = 6,
		FavoriteFolder = 7,
		/// <summary>
		/// The number 8 continues the sequence in order despite the irregular spacing in the
		/// source.
		/// </summary>
		FavoriteTopFolder=	8,
		MRUInstrument = 9,
		InstrumentGroupFolder = 10,
		InstrumentGroupInstrument = 11,
		InstrumentGroupTopFolder = 12,
		InstrumentGroupCollection = 13,
		InstrumentGroupCollectionTopFolder = 14,
		PositionsInstrumentGroupTopFolder = 15,

		/// <summary>
		/// Values 16-31 are unused. Instrument-related elements sit in 1-15 and account-related
		/// ones start at 32.
		/// </summary>
		Account = 32,
		AccountCollection = 33,
		Client = 34,
		Owner = 35,

		// Further element types; the favourites tree names its top folder, folders and instruments by these.
		Undefined = None,
		Forex = 19,
		Contract = FavoriteInstrument,
		InstrumentGroup = 21,
		FolderBase = FavoriteTopFolder,
		FolderFavorites = FavoriteFolder,
		FolderAlert = 17,
		AlertInstrument = 18,
		Organization = 36,
	}

	/// <summary>
	/// Returns the image-list index for an item.
	/// </summary>
	public delegate int GetItemImageIndexDelegate(object item);

	/// <summary>
	/// Returns the display text for an item.
	/// </summary>
	public delegate string GetItemTextDelegate(object item);
}
