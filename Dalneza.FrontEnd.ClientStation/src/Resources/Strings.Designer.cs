namespace Dalneza.FrontEnd.ClientStation.Resources
{
	using System;
	using System.Globalization;

	public sealed class Strings : ResourceStrings
	{
		public Strings()
		: base(typeof(Strings))
		{
		}

		internal string GetStringInternal(string name)
		{
			CultureInfo defaultCulture = null;
			return GetStringBase(defaultCulture, name);
		}

		// Command line argument
		public string Process32Bit { get { return GetStringInternal("Process32Bit"); } }
		public string Process64Bit { get { return GetStringInternal("Process64Bit"); } }

		// Strings for AccountSelector control
		public string AllAccountsSelection { get { return GetStringInternal("AllAccountsSelection"); } }
		// Strings for ClientSelector control
		public string AllClientsSelection { get { return GetStringInternal("AllClientsSelection"); } }
		public string NoAllocationKeySelected { get { return GetStringInternal("NoAllocationKeySelected"); } }
		public string AllocationKeyCreateKeySelected { get { return GetStringInternal("AllocationKeyCreateKeySelected"); } }

		// Strings for AllocationKeySummary control
		public string AllocationKeySummary { get { return GetStringInternal("AllocationKeySummary"); } }
		[Obsolete] public string AllocationKeySummary1 { get { return GetStringInternal("AllocationKeySummary1"); } }
		public string AllocationKeySummary2 { get { return GetStringInternal("AllocationKeySummary2"); } }
		public string AllocationKeySummaryTitle1 { get { return GetStringInternal("AllocationKeySummaryTitle1"); } }
		public string AllocationKeySummaryPositionBuildUp { get { return GetStringInternal("AllocationKeySummaryPositionBuildUp"); } }

		// Strings for AllocationKeySelection action pane
		public string AllocationKeySelectorPreviewTooltip { get { return GetStringInternal("AllocationKeySelectorPreviewTooltip"); } }
		public string AllocationKeySelectorAutoTooltip { get { return GetStringInternal("AllocationKeySelectorAutoTooltip"); } }
		public string AllocationKeySelectorPreviewItemBuy { get { return GetStringInternal("AllocationKeySelectorPreviewItemBuy"); } }
		public string AllocationKeySelectorPreviewItemSell { get { return GetStringInternal("AllocationKeySelectorPreviewItemSell"); } }
		public string AllocationKeyStatusInactive { get { return GetStringInternal("AllocationKeyStatusInactive"); } }
		public string AllocationKeyStatusInactiveLong { get { return GetStringInternal("AllocationKeyStatusInactiveLong"); } }
		public string AllocationKeyStatusDeleted { get { return GetStringInternal("AllocationKeyStatusDeleted"); } }
		[Obsolete] public string AllocationKeyStatusOneTime { get { return GetStringInternal("AllocationKeyStatusOneTime"); } }
		public string AllocationKeyStatusUnknown { get { return GetStringInternal("AllocationKeyStatusUnknown"); } }
		public string AllocationBuildUpYes { get { return GetStringInternal("AllocationBuildUpYes"); } }
		public string AllocationBuildUpNo { get { return GetStringInternal("AllocationBuildUpNo"); } }
		public string AllocationAccountTradeNotAllowed { get { return GetStringInternal("AllocationAccountTradeNotAllowed"); } }

		// Strings for Common Code
		// CommandHandler
		public string SettingsErrorApplicationDataFolder1 { get { return GetStringInternal("SettingsErrorApplicationDataFolder1"); } }

		// ExceptionDialog
		public string UserMessageAdditionalInformation { get { return GetStringInternal("UserMessageAdditionalInformation"); } }

		// ModuleInitializer
		public string ErrorLoadingPluginAssembly1 { get { return GetStringInternal("ErrorLoadingPluginAssembly1"); } }

		//PassThroughUrlInput
		public string ErrorInputValidPortNumber { get { return GetStringInternal("ErrorInputValidPortNumber"); } }
		public string ErrorInputValidHostnameOrIpAddress { get { return GetStringInternal("ErrorInputValidHostnameOrIpAddress"); } }
		public string ErrorInputInvalidUrl { get { return GetStringInternal("ErrorInputInvalidUrl"); } }

		//MessageBox Strings
		public string UserMessageBoxOK { get { return GetStringInternal("UserMessageBoxOK"); } }
		public string UserMessageBoxYes { get { return GetStringInternal("UserMessageBoxYes"); } }
		public string UserMessageBoxNo { get { return GetStringInternal("UserMessageBoxNo"); } }
		public string UserMessageBoxAbort { get { return GetStringInternal("UserMessageBoxAbort"); } }
		public string UserMessageBoxRetry { get { return GetStringInternal("UserMessageBoxRetry"); } }
		public string UserMessageBoxCancel { get { return GetStringInternal("UserMessageBoxCancel"); } }
		public string UserMessageBoxIgnore { get { return GetStringInternal("UserMessageBoxIgnore"); } }

		//Contact Us Page
		public string ContactPointContactMessage2 { get { return GetStringInternal("ContactPointContactMessage2"); } }
		public string ContactPointURLLink1 { get { return GetStringInternal("ContactPointURLLink1"); } }
		public string ContactPointEMailLink2 { get { return GetStringInternal("ContactPointEMailLink2"); } }
		public string ContactPointResetLink { get { return GetStringInternal("ContactPointResetLink"); } }
		public string ContactPointTroubleshootLoginLink { get { return GetStringInternal("ContactPointTroubleshootLoginLink"); } }
		public string TechnicalSupport { get { return GetStringInternal("TechnicalSupport"); } }
		public string ClientServices { get { return GetStringInternal("ClientServices"); } }

		// Doqla strings
		public string ErrorMissingManifestResource1 { get { return GetStringInternal("ErrorMissingManifestResource1"); } }
		public string ErrorApplyingTransformation1 { get { return GetStringInternal("ErrorApplyingTransformation1"); } }
		public string ErrorUpdatingFileList { get { return GetStringInternal("ErrorUpdatingFileList"); } }

		// File operations error messages
		public string ErrorGettingNetPositions { get { return GetStringInternal("ErrorGettingNetPositions"); } }
		public string ErrorGettingNetOrders { get { return GetStringInternal("ErrorGettingNetOrders"); } }
		public string ErrorDownloadingFile1 { get { return GetStringInternal("ErrorDownloadingFile1"); } }
		public string ErrorCreatingDirectory1 { get { return GetStringInternal("ErrorCreatingDirectory1"); } }
		public string ErrorDeletingDirectory1 { get { return GetStringInternal("ErrorDeletingDirectory1"); } }
		public string ErrorCopyingDirectory2 { get { return GetStringInternal("ErrorCopyingDirectory2"); } }
		public string ErrorCopyingFile2 { get { return GetStringInternal("ErrorCopyingFile2"); } }
		public string ErrorDeletingFile1 { get { return GetStringInternal("ErrorDeletingFile1"); } }
		public string ErrorRenamingFile1 { get { return GetStringInternal("ErrorRenamingFile1"); } }

		public string ErrorLoadingWorkspace { get { return GetStringInternal("ErrorLoadingWorkspace"); } }
		public string ErrorLoadingWorkspaceReason { get { return GetStringInternal("ErrorLoadingWorkspaceReason"); } }
		public string ErrorLoadingWorkspaceCannotRestore { get { return GetStringInternal("ErrorLoadingWorkspaceCannotRestore"); } }
		public string ErrorLoadingWorkspaceParametersMissing { get { return GetStringInternal("ErrorLoadingWorkspaceParametersMissing"); } }
		public string ErrorLoadingWorkspaceBadValue1 { get { return GetStringInternal("ErrorLoadingWorkspaceBadValue1"); } }
		public string ErrorMifidHandling { get { return GetStringInternal("ErrorMifidHandling"); } }
		public string ErrorServerErrorCode1 { get { return GetStringInternal("ErrorServerErrorCode1"); } }
		public string ErrorMakingFileWriteable1 { get { return GetStringInternal("ErrorMakingFileWriteable1"); } }

		// 'Data disclaimer' indicator
		public string ModifiedPricesNote { get { return GetStringInternal("ModifiedPricesNote"); } }

		// Resources for Shell
		public string NoPriceDataAccessNote { get { return GetStringInternal("NoPriceDataAccessNote"); } }
		public string ShellFailedToCloneWorkspace { get { return GetStringInternal("ShellFailedToCloneWorkspace"); } }

		// 'Server status' indicator
		public string StatusLiveServer { get { return GetStringInternal("StatusLiveServer"); } }
		public string StatusSimulationServer { get { return GetStringInternal("StatusSimulationServer"); } }
		// Resources for Server status actions
		public string DataDisclaimerLabel { get { return GetStringInternal("DataDisclaimerLabel"); } }
		public string SwitchToSimulation { get { return GetStringInternal("SwitchToSimulation"); } }
		public string SwitchToLive { get { return GetStringInternal("SwitchToLive"); } }

		// Error code meanings
		public string ServerCodeNoAccess { get { return GetStringInternal("ServerCodeNoAccess"); } }

		// Resources for Order check approval
		public string OrderApproveTitleCfd1 { get { return GetStringInternal("OrderApproveTitleCfd1"); } }
		public string OrdersApproveTitleCfd1 { get { return GetStringInternal("OrdersApproveTitleCfd1"); } }
		public string OrderApproveTitleStock1 { get { return GetStringInternal("OrderApproveTitleStock1"); } }
		public string OrdersApproveTitleStock1 { get { return GetStringInternal("OrdersApproveTitleStock1"); } }
		public string OrderApproveTitleFutures1 { get { return GetStringInternal("OrderApproveTitleFutures1"); } }
		public string OrdersApproveTitleFutures1 { get { return GetStringInternal("OrdersApproveTitleFutures1"); } }
		public string OrderApproveTitleFuturesStrategies1 { get { return GetStringInternal("OrderApproveTitleFuturesStrategies1"); } }
		public string OrdersApproveTitleFuturesStrategies1 { get { return GetStringInternal("OrdersApproveTitleFuturesStrategies1"); } }
		public string OrderApproveTitleForex1 { get { return GetStringInternal("OrderApproveTitleForex1"); } }
		public string OrdersApproveTitleForex1 { get { return GetStringInternal("OrdersApproveTitleForex1"); } }
		public string OrderApproveTitleForexForward1 { get { return GetStringInternal("OrderApproveTitleForexForward1"); } }
		public string OrdersApproveTitleForexForward1 { get { return GetStringInternal("OrdersApproveTitleForexForward1"); } }
		public string OrdersApproveTitleContractOptionExercise1 { get { return GetStringInternal("OrdersApproveTitleContractOptionExercise1"); } }
		public string OrderApproveTitleContractOption1 { get { return GetStringInternal("OrderApproveTitleContractOption1"); } }
		public string OrdersApproveTitleContractOptions1 { get { return GetStringInternal("OrdersApproveTitleContractOptions1"); } }
		public string OrderApproveSystemDefaultValue { get { return GetStringInternal("OrderApproveSystemDefaultValue"); } }
		public string OrderApproveOrderCanceled { get { return GetStringInternal("OrderApproveOrderCanceled"); } }

		// Context Menu strings
		public string ContextMenuFullScreen { get { return GetStringInternal("ContextMenuFullScreen"); } }
		public string ContextMenuFullScreenCollapse { get { return GetStringInternal("ContextMenuFullScreenCollapse"); } }
		public string ContextMenuClose { get { return GetStringInternal("ContextMenuClose"); } }
		public string ContextMenuAddNewInstrument { get { return GetStringInternal("ContextMenuAddNewInstrument"); } }
		public string ContextMenuAddToFavorites { get { return GetStringInternal("ContextMenuAddToFavorites"); } }
		public string ContextMenuAddRelatedOrdersDialog { get { return GetStringInternal("ContextMenuAddRelatedOrdersDialog"); } }
		public string ContextMenuDefaultSettings { get { return GetStringInternal("ContextMenuDefaultSettings"); } }
		public string ContextMenuOrderDurationSubMenu { get { return GetStringInternal("ContextMenuOrderDurationSubMenu"); } }
		public string ContextMenuEditCopy { get { return GetStringInternal("ContextMenuEditCopy"); } }
		public string ContextMenuEditCut { get { return GetStringInternal("ContextMenuEditCut"); } }
		public string ContextMenuEditDelete { get { return GetStringInternal("ContextMenuEditDelete"); } }
		public string ContextMenuEditDeleteAll { get { return GetStringInternal("ContextMenuEditDeleteAll"); } }
		public string ContextMenuEditPaste { get { return GetStringInternal("ContextMenuEditPaste"); } }
		public string ContextMenuEditSelectAll { get { return GetStringInternal("ContextMenuEditSelectAll"); } }
		[Obsolete] public string ContextMenuSelectInstrument { get { return GetStringInternal("ContextMenuSelectInstrument"); } }
		public string ContextMenuInstrumentSubMenu { get { return GetStringInternal("ContextMenuInstrumentSubMenu"); } }
		public string ContextMenuExportSubMenu { get { return GetStringInternal("ContextMenuExportSubMenu"); } }
		public string ContextMenuSettingsSubMenu { get { return GetStringInternal("ContextMenuSettingsSubMenu"); } }
		public string ContextMenuShowTradePanel { get { return GetStringInternal("ContextMenuShowTradePanel"); } }
		public string ContextMenuShowMarketDepthPanel { get { return GetStringInternal("ContextMenuShowMarketDepthPanel"); } }
		public string ContextMenuShowLiquidityDepthPanel { get { return GetStringInternal("ContextMenuShowLiquidityDepthPanel"); } }
		public string ContextMenuShowOrdersPanel { get { return GetStringInternal("ContextMenuShowOrdersPanel"); } }
		public string ContextMenuShowInformationPanel { get { return GetStringInternal("ContextMenuShowInformationPanel"); } }
		public string ContextMenuShowGreeksPanel { get { return GetStringInternal("ContextMenuShowGreeksPanel"); } }
		public string ContextMenuShowHeaderPanel { get { return GetStringInternal("ContextMenuShowHeaderPanel"); } }
		public string ContextMenuShowButtonPanel { get { return GetStringInternal("ContextMenuShowButtonPanel"); } }
		public string ContextMenuShowProgressBarsOnRelatedOrders { get { return GetStringInternal("ContextMenuShowProgressBarsOnRelatedOrders"); } }
		public string ContextMenuFont { get { return GetStringInternal("ContextMenuFont"); } }
		public string ContextMenuUserGrouping { get { return GetStringInternal("ContextMenuUserGrouping"); } }
		public string ContextMenuAddToNewGroup { get { return GetStringInternal("ContextMenuAddToNewGroup"); } }
		public string ContextMenuRemoveFromGroup { get { return GetStringInternal("ContextMenuRemoveFromGroup"); } }
		public string ContextMenuDefaultNewGroupName { get { return GetStringInternal("ContextMenuDefaultNewGroupName"); } }
		public string UserGroupOther{ get { return GetStringInternal("UserGroupOther"); } }
		public string ContextMenuItemHighlight { get { return GetStringInternal("ContextMenuItemHighlight"); } }
		public string ContextMenuHighlightNoIndication { get { return GetStringInternal("ContextMenuHighlightNoIndication"); } }
		public string ContextMenuHighlightVeryShort { get { return GetStringInternal("ContextMenuHighlightVeryShort"); } }
		public string ContextMenuHighlightShort { get { return GetStringInternal("ContextMenuHighlightShort"); } }
		public string ContextMenuHighlightModerate { get { return GetStringInternal("ContextMenuHighlightModerate"); } }
		public string ContextMenuHighlightLong { get { return GetStringInternal("ContextMenuHighlightLong"); } }
		public string ContextMenuHighlightVeryLong { get { return GetStringInternal("ContextMenuHighlightVeryLong"); } }
		public string ContextMenuHighlightFade { get { return GetStringInternal("ContextMenuHighlightFade"); } }
		public string ContextMenuPrint { get { return GetStringInternal("ContextMenuPrint"); } }
		public string ContextMenuPrintPreview { get { return GetStringInternal("ContextMenuPrintPreview"); } }
		public string ContextMenuSortAscending { get { return GetStringInternal("ContextMenuSortAscending"); } }
		public string ContextMenuSortDescending { get { return GetStringInternal("ContextMenuSortDescending"); } }
		public string ContextMenuManualSortOrder { get { return GetStringInternal("ContextMenuManualSortOrder"); } }
		public string ContextMenuGroupBy { get { return GetStringInternal("ContextMenuGroupBy"); } }
		public string ContextMenuRemoveGrouping { get { return GetStringInternal("ContextMenuRemoveGrouping"); } }
		public string ContextMenuColumns { get { return GetStringInternal("ContextMenuColumns"); } }
		public string ContextMenuHideThisColumn { get { return GetStringInternal("ContextMenuHideThisColumn"); } }
		public string ContextMenuHideColumn1 { get { return GetStringInternal("ContextMenuHideColumn1"); } }
		public string ContextMenuSwitchAccount1 { get { return GetStringInternal("ContextMenuSwitchAccount1"); } }
		public string ContextMenuModuleLinking { get { return GetStringInternal("ContextMenuModuleLinking"); } }
		public string ContextMenuModuleLinkingUnlink { get { return GetStringInternal("ContextMenuModuleLinkingUnlink"); } }
		public string ContextMenuModuleLinkingGroupA { get { return GetStringInternal("ContextMenuModuleLinkingGroupA"); } }
		public string ContextMenuModuleLinkingGroupB { get { return GetStringInternal("ContextMenuModuleLinkingGroupB"); } }
		public string ContextMenuModuleLinkingGroupC { get { return GetStringInternal("ContextMenuModuleLinkingGroupC"); } }
		public string ContextMenuModuleLinkingGroupD { get { return GetStringInternal("ContextMenuModuleLinkingGroupD"); } }
		public string ContextMenuModuleLinkingGroupE { get { return GetStringInternal("ContextMenuModuleLinkingGroupE"); } }
		public string ContextMenuModuleLinkingGroupF { get { return GetStringInternal("ContextMenuModuleLinkingGroupF"); } }
		public string ContextMenuModuleLinkingGroupG { get { return GetStringInternal("ContextMenuModuleLinkingGroupG"); } }
		public string ContextMenuModuleLinkingGroupH { get { return GetStringInternal("ContextMenuModuleLinkingGroupH"); } }
		public string ContextMenuModuleLinkingGroupI { get { return GetStringInternal("ContextMenuModuleLinkingGroupI"); } }
		public string ContextMenuModuleLinkingGroupJ { get { return GetStringInternal("ContextMenuModuleLinkingGroupJ"); } }

		// Resource Strings for Position Module
		public string MarketForex { get { return GetStringInternal("MarketForex"); } }
		public string MarketForexOptions { get { return GetStringInternal("MarketForexOptions"); } }
		public string MarketForexVanillaOptions { get { return GetStringInternal("MarketForexVanillaOptions"); } }
		public string MarketForexExoticOptions { get { return GetStringInternal("MarketForexExoticOptions"); } }
		public string MarketForexForwards { get { return GetStringInternal("MarketForexForwards"); } }
		public string MarketCFDs { get { return GetStringInternal("MarketCFDs"); } }
		public string MarketShares { get { return GetStringInternal("MarketShares"); } }
		public string MarketFutures { get { return GetStringInternal("MarketFutures"); } }
		public string MarketFuturesStrategies { get { return GetStringInternal("MarketFuturesStrategies"); } }
		public string MarketMutualFunds { get { return GetStringInternal("MarketMutualFunds"); } }
		public string MarketBonds { get { return GetStringInternal("MarketBonds"); } }
		public string MarketIndices { get { return GetStringInternal("MarketIndices"); } }
		public string MarketContractOptions { get { return GetStringInternal("MarketContractOptions"); } }
		public string MarketStockIndexOptions { get { return GetStringInternal("MarketStockIndexOptions"); } }
		public string MarketStockOptions { get { return GetStringInternal("MarketStockOptions"); } }
		public string MarketFuturesOptions { get { return GetStringInternal("MarketFuturesOptions"); } }

		// Positions module CueText
		public string PositionsAll { get { return GetStringInternal("PositionsAll"); } }
		public string PositionsForex { get { return GetStringInternal("PositionsForex"); } }
		public string PositionsCFDs { get { return GetStringInternal("PositionsCFDs"); } }
		public string PositionsShares { get { return GetStringInternal("PositionsShares"); } }
		public string PositionsFutures { get { return GetStringInternal("PositionsFutures"); } }
		public string PositionsMutualFunds { get { return GetStringInternal("PositionsMutualFunds"); } }

		// Mi FID
		public string MiFidUnknownProductArea { get { return GetStringInternal("MiFidUnknownProductArea"); } }

		// Net Position
		public string TooltipNetPosition { get { return GetStringInternal("TooltipNetPosition"); } }
		public string NetPositionLabel1 { get { return GetStringInternal("NetPositionLabel1"); } }
		public string NetPositionLabel2 { get { return GetStringInternal("NetPositionLabel2"); } }
		public string NetPositionNoLabel2 { get { return GetStringInternal("NetPositionNoLabel2"); } }
		public string NetPositionLabel4 { get { return GetStringInternal("NetPositionLabel4"); } }
		public string NetPositionNoLabel4 { get { return GetStringInternal("NetPositionNoLabel4"); } }
		public string ToCoverLabel1 { get { return GetStringInternal("ToCoverLabel1"); } }
		public string NetOrdersBuySell2 { get { return GetStringInternal("NetOrdersBuySell2"); } }
		public string NetOrdersBuyToOpenSellToClose2 { get { return GetStringInternal("NetOrdersBuyToOpenSellToClose2"); } }
		public string NetOrdersSellToOpenBuyToClose2 { get { return GetStringInternal("NetOrdersSellToOpenBuyToClose2"); } }

		public string OrderDurationGTC { get { return GetStringInternal("OrderDurationGTC"); } }
		public string OrderDurationDO { get { return GetStringInternal("OrderDurationDO"); } }
		public string OrderDurationFOK { get { return GetStringInternal("OrderDurationFOK"); } }
		public string OrderDurationIOC { get { return GetStringInternal("OrderDurationIOC"); } }
		public string OrderDurationGTD { get { return GetStringInternal("OrderDurationGTD"); } }
		public string OrderDurationGTDWithDate1 { get { return GetStringInternal("OrderDurationGTDWithDate1"); } }
		public string OrderDurationOneWeek1 { get { return GetStringInternal("OrderDurationOneWeek1"); } }
		public string OrderDurationOneMonth1 { get { return GetStringInternal("OrderDurationOneMonth1"); } }
		public string OrderDurationEndWeek1 { get { return GetStringInternal("OrderDurationEndWeek1"); } }
		public string OrderDurationEndMonth1 { get { return GetStringInternal("OrderDurationEndMonth1"); } }
		public string OrderDurationEndYear1 { get { return GetStringInternal("OrderDurationEndYear1"); } }
		public string OrderDurationEndContract1 { get { return GetStringInternal("OrderDurationEndContract1"); } }
		public string OrderDurationCustomDate { get { return GetStringInternal("OrderDurationCustomDate"); } }

		public string LongOrderDurationGTC { get { return GetStringInternal("LongOrderDurationGTC"); } }
		public string LongOrderDurationDO { get { return GetStringInternal("LongOrderDurationDO"); } }
		public string LongOrderDurationFOK { get { return GetStringInternal("LongOrderDurationFOK"); } }
		public string LongOrderDurationIOC { get { return GetStringInternal("LongOrderDurationIOC"); } }
		public string LongOrderDurationGTDWithDate1 { get { return GetStringInternal("LongOrderDurationGTDWithDate1"); } }

		public string OrderRelationOCO { get { return GetStringInternal("OrderRelationOCO"); } }
		public string OrderRelationIfDone { get { return GetStringInternal("OrderRelationIfDone"); } }

		// Order Types (used by the TradePanel control and order processing)
		public string OrderTypeMarket { get { return GetStringInternal("OrderTypeMarket"); } }
		public string OrderTypeLimit { get { return GetStringInternal("OrderTypeLimit"); } }

		public string OrderTypeStopIfBid { get { return GetStringInternal("OrderTypeStopIfBid"); } }
		public string OrderTypeTrailingStopIfBid { get { return GetStringInternal("OrderTypeTrailingStopIfBid"); } }

		public string OrderTypeStopIfOffered { get { return GetStringInternal("OrderTypeStopIfOffered"); } }
		public string OrderTypeTrailingStopIfOffered { get { return GetStringInternal("OrderTypeTrailingStopIfOffered"); } }

		public string OrderTypeStopIfTraded { get { return GetStringInternal("OrderTypeStopIfTraded"); } }
		public string OrderTypeTrailingStopIfTraded { get { return GetStringInternal("OrderTypeTrailingStopIfTraded"); } }

		// These are actually the same as above but in a shorter format
		public string OrderTypeStopIfTradedShortForm { get { return GetStringInternal("OrderTypeStopIfTradedShortForm"); } }
		public string OrderTypeTrailingStopIfTradedShortForm { get { return GetStringInternal("OrderTypeTrailingStopIfTradedShortForm"); } }

		public string OrderTypeStopIfBidOffered { get { return GetStringInternal("OrderTypeStopIfBidOffered"); } }
		public string OrderTypeTrailingStopIfBidOffered { get { return GetStringInternal("OrderTypeTrailingStopIfBidOffered"); } }

		public string OrderTypeGuaranteedStop { get { return GetStringInternal("OrderTypeGuaranteedStop"); } }
		public string OrderTypeTrailingGuaranteedStop { get { return GetStringInternal("OrderTypeTrailingGuaranteedStop"); } }

		// These are actually the same as above but in a shorter format
		public string OrderTypeGuaranteedStopShortForm { get { return GetStringInternal("OrderTypeGuaranteedStopShortForm"); } }
		public string OrderTypeTrailingGuaranteedStopShortForm { get { return GetStringInternal("OrderTypeTrailingGuaranteedStopShortForm"); } }

		public string OrderTypeStopLimit { get { return GetStringInternal("OrderTypeStopLimit"); } }
		public string OrderTypeTrailingStopLimit { get { return GetStringInternal("OrderTypeTrailingStopLimit"); } }
		public string OrderTypeMarketStopOut { get { return GetStringInternal("OrderTypeMarketStopOut"); } }
		public string OrderTypeMarketDefault { get { return GetStringInternal("OrderTypeMarketDefault"); } }
		public string OrderTypeStopNotice { get { return GetStringInternal("OrderTypeStopNotice"); } }
		public string OrderTypeLimitNotice { get { return GetStringInternal("OrderTypeLimitNotice"); } }
		public string OrderTypeMarketExpiry { get { return GetStringInternal("OrderTypeMarketExpiry"); } }

		// Algorithmic Order type stuff, for now the FE does not show any extra info about these orders, just the names of the types
		public string OrderTypeAlgorithmic { get { return GetStringInternal("OrderTypeAlgorithmic"); } }
		public string OrderTypeAlgorithmicMarket { get { return GetStringInternal("OrderTypeAlgorithmicMarket"); } }
		public string OrderTypeAlgorithmicLimit { get { return GetStringInternal("OrderTypeAlgorithmicLimit"); } }
		public string OrderTypeAlgorithmicStopIfTraded { get { return GetStringInternal("OrderTypeAlgorithmicStopIfTraded"); } }

		// Pegged To Mid Order type, for now the FE does not show any extra info about these orders, just the name
		// of the type
		public string OrderTypePeggedToMid { get { return GetStringInternal("OrderTypePeggedToMid"); } }

		// Switch Order type, for now the FE does not show any extra info about these orders, just the name of the
		// type
		public string OrderTypeSwitch { get { return GetStringInternal("OrderTypeSwitch"); } }

		// Traspaso Order types, for now the FE does not show any extra info about these orders, just the name
		// of the types
		public string OrderTypeTraspaso { get { return GetStringInternal("OrderTypeTraspaso"); } }
		public string OrderTypeTraspasoOut { get { return GetStringInternal("OrderTypeTraspasoOut"); } }

		public string TradeMakerOrderModifyWarning { get { return GetStringInternal("TradeMakerOrderModifyWarning"); } }
		public string TradeMakerOrderCancelWarning { get { return GetStringInternal("TradeMakerOrderCancelWarning"); } }

		// General strings
		public string Buy { get { return GetStringInternal("Buy"); } }
		public string Sell { get { return GetStringInternal("Sell"); } }
		public string Bought { get { return GetStringInternal("Bought"); } }
		public string Sold { get { return GetStringInternal("Sold"); } }
		public string LabelBid { get { return GetStringInternal("LabelBid"); } }
		public string LabelAsk { get { return GetStringInternal("LabelAsk"); } }
		public string Ticks { get { return GetStringInternal("Ticks"); } }
		public string Pips { get { return GetStringInternal("Pips"); } }
		public string Percentage { get { return GetStringInternal("Percentage"); } }
		public string Price { get { return GetStringInternal("Price"); } }
		public string On { get { return GetStringInternal("On"); } }
		public string Off { get { return GetStringInternal("Off"); } }
		public string TickSize1 { get { return GetStringInternal("TickSize1"); } }

		// OTC Option Types
		public string Put { get { return GetStringInternal("Put"); } }
		public string Call { get { return GetStringInternal("Call"); } }
		
		public string VanillaPut { get { return GetStringInternal("VanillaPut"); } }
		public string VanillaCall { get { return GetStringInternal("VanillaCall"); } }
		public string BinaryPut { get { return GetStringInternal("BinaryPut"); } }
		public string BinaryCall { get { return GetStringInternal("BinaryCall"); } }
		public string OneTouch { get { return GetStringInternal("OneTouch"); } }
		public string NoTouch { get { return GetStringInternal("NoTouch"); } }
		public string KnockInPut { get { return GetStringInternal("KnockInPut"); } }
		public string KnockInCall { get { return GetStringInternal("KnockInCall"); } }
		public string KnockOutPut { get { return GetStringInternal("KnockOutPut"); } }
		public string KnockOutCall { get { return GetStringInternal("KnockOutCall"); } }
		public string DoubleKnockInPut { get { return GetStringInternal("DoubleKnockInPut"); } }
		public string DoubleKnockInCall { get { return GetStringInternal("DoubleKnockInCall"); } }
		public string DoubleKnockOutPut { get { return GetStringInternal("DoubleKnockOutPut"); } }
		public string DoubleKnockOutCall { get { return GetStringInternal("DoubleKnockOutCall"); } }
		public string DoubleBinaryNoTouch { get { return GetStringInternal("DoubleBinaryNoTouch"); } }

		// For Short Form Display of OTC Options
		public string Vanilla { get { return GetStringInternal("Vanilla"); } }
		public string BinaryTouch { get { return GetStringInternal("BinaryTouch"); } }

		// Expiry Cuts
		public string ExpiryCutUnknown { get { return GetStringInternal("ExpiryCutUnknown"); } }
		public string ExpiryCutNewYork { get { return GetStringInternal("ExpiryCutNewYork"); } }
		public string ExpiryCutTokyo { get { return GetStringInternal("ExpiryCutTokyo"); } }
		public string ExpiryCutBudapest { get { return GetStringInternal("ExpiryCutBudapest"); } }
		public string ExpiryCutMoscow { get { return GetStringInternal("ExpiryCutMoscow"); } }
		public string ExpiryCutMexico { get { return GetStringInternal("ExpiryCutMexico"); } }
		public string ExpiryCutPreciousMetals { get { return GetStringInternal("ExpiryCutPreciousMetals"); } }
		public string ExpiryCutTurkey { get { return GetStringInternal("ExpiryCutTurkey"); } }
		public string ExpiryCutWarsaw { get { return GetStringInternal("ExpiryCutWarsaw"); } }

		public string ExpiryCutUnknownLong { get { return GetStringInternal("ExpiryCutUnknownLong"); } }
		public string ExpiryCutNewYorkLong { get { return GetStringInternal("ExpiryCutNewYorkLong"); } }
		public string ExpiryCutTokyoLong { get { return GetStringInternal("ExpiryCutTokyoLong"); } }
		public string ExpiryCutBudapestLong { get { return GetStringInternal("ExpiryCutBudapestLong"); } }
		public string ExpiryCutMoscowLong { get { return GetStringInternal("ExpiryCutMoscowLong"); } }
		public string ExpiryCutMexicoLong { get { return GetStringInternal("ExpiryCutMexicoLong"); } }
		public string ExpiryCutPreciousMetalsLong { get { return GetStringInternal("ExpiryCutPreciousMetalsLong"); } }
		public string ExpiryCutTurkeyLong { get { return GetStringInternal("ExpiryCutTurkeyLong"); } }
		public string ExpiryCutWarsawLong { get { return GetStringInternal("ExpiryCutWarsawLong"); } }

		// Exercise method
		[Obsolete, System.Diagnostics.CodeAnalysis.SuppressMessage("Naming Rules", "DALNEZA0001:PublicPropertyNameParameters", Justification="Third party abbreviation exception")]
		public string ExerciseMethodTypeSpot { get { return GetStringInternal("ExcerciseMethodTypeSpot"); } }
		[Obsolete, System.Diagnostics.CodeAnalysis.SuppressMessage("Naming Rules", "DALNEZA0001:PublicPropertyNameParameters", Justification="Third party abbreviation exception")]
		public string ExerciseMethodTypeCash { get { return GetStringInternal("ExcerciseMethodTypeCash"); } }
		public string ExerciseMethodTypeSpotAndCash { get { return GetStringInternal("ExerciseMethodTypeSpotAndCash"); } }

		// Order Actions
		public string ToOpen { get { return GetStringInternal("ToOpen"); } }
		public string ToClose { get { return GetStringInternal("ToClose"); } }
		public string BuyToOpen { get { return GetStringInternal("BuyToOpen"); } }
		public string SellToOpen { get { return GetStringInternal("SellToOpen"); } }
		public string BuyToClose { get { return GetStringInternal("BuyToClose"); } }
		public string SellToClose { get { return GetStringInternal("SellToClose"); } }

		// Misc options for OptionsOrder
		public string Assigned { get { return GetStringInternal("Assigned"); } }
		public string Exercised { get { return GetStringInternal("Exercised"); } }
		public string NormalType { get { return GetStringInternal("NormalType"); } }
		public string Assignment { get { return GetStringInternal("Assignment"); } }
		public string Exercise { get { return GetStringInternal("Exercise"); } }
		public string CashSettled { get { return GetStringInternal("CashSettled"); } }
		public string PhysicalDelivery { get { return GetStringInternal("PhysicalDelivery"); } }

		// Exercise style of ContractOption
		public string ContractOptionExerciseAmerican { get { return GetStringInternal("ContractOptionExerciseAmerican"); } }
		public string ContractOptionExerciseEuropean { get { return GetStringInternal("ContractOptionExerciseEuropean"); } }

		// Strings used by the trade panel
		public string LabelRequestLivePrice { get { return GetStringInternal("LabelRequestLivePrice"); } }
		public string LabelCancelPriceRequest { get { return GetStringInternal("LabelCancelPriceRequest"); } }
		public string ButtonRequestLivePrice { get { return GetStringInternal("ButtonRequestLivePrice"); } }

		public string LabelEnableQuickTrade { get { return GetStringInternal("LabelEnableQuickTrade"); } }
		public string LabelCancelEnableQuickTrade { get { return GetStringInternal("LabelCancelEnableQuickTrade"); } }

		//strings used in the favorites dialog
		public string FavoriteTopFolder { get { return GetStringInternal("FavoriteTopFolder"); } }
		public string FavoriteDefaultRCU { get { return GetStringInternal("FavoriteDefaultRCU"); } }

		// Strings used by the instrument tree

		// First group of strings is for product type (that is, instrument type)
		public string InstrumentShowForex { get { return GetStringInternal("InstrumentShowForex"); } }
		public string InstrumentShowForexOptions { get { return GetStringInternal("InstrumentShowForexOptions"); } }
		public string InstrumentShowShares { get { return GetStringInternal("InstrumentShowShares"); } }
		public string InstrumentShowStockOptions { get { return GetStringInternal("InstrumentShowStockOptions"); } }
		public string InstrumentShowCFDs { get { return GetStringInternal("InstrumentShowCFDs"); } }
		public string InstrumentShowFunds { get { return GetStringInternal("InstrumentShowFunds"); } }
		public string InstrumentShowBonds { get { return GetStringInternal("InstrumentShowBonds"); } }
		public string InstrumentShowContractOptions { get { return GetStringInternal("InstrumentShowContractOptions"); } }
		public string InstrumentShowFutures { get { return GetStringInternal("InstrumentShowFutures"); } }
		public string InstrumentShowIndices { get { return GetStringInternal("InstrumentShowIndices"); } }

		public string InstrumentFilterSettings { get { return GetStringInternal("InstrumentFilterSettings"); } }
		public string InstrumentTreeExpandText { get { return GetStringInternal("InstrumentTreeExpandText"); } }
		public string InstrumentTreeCollapseContractType { get { return GetStringInternal("InstrumentTreeCollapseContractType"); } }
		public string InstrumentTreeCollapseExchange { get { return GetStringInternal("InstrumentTreeCollapseExchange"); } }
		public string InstrumentTreeCollapseSector { get { return GetStringInternal("InstrumentTreeCollapseSector"); } }
		public string InstrumentTreeExpandFull { get { return GetStringInternal("InstrumentTreeExpandFull"); } }
		public string InstrumentTreeNewFolder { get { return GetStringInternal("InstrumentTreeNewFolder"); } }
		public string InstrumentTreeRenameFolder { get { return GetStringInternal("InstrumentTreeRenameFolder"); } }
		public string InstrumentTreeShowNotTradableInstruments { get { return GetStringInternal("InstrumentTreeShowNotTradableInstruments"); } }
		public string InstrumentTreeDeleteFolderProhibited { get { return GetStringInternal("InstrumentTreeDeleteFolderProhibited"); } }
		public string InstrumentTreeDeleteFolderWarning { get { return GetStringInternal("InstrumentTreeDeleteFolderWarning"); } }


		public string InstrumentTreeFolderNameInUse { get { return GetStringInternal("InstrumentTreeFolderNameInUse"); } }


		public string InstrumentTreeOrganizeBySmartMode { get { return GetStringInternal("InstrumentTreeOrganizeBySmartMode"); } }
		public string InstrumentTreeOrganizeByExchange { get { return GetStringInternal("InstrumentTreeOrganizeByExchange"); } }
		public string InstrumentTreeOrganizeBySector { get { return GetStringInternal("InstrumentTreeOrganizeBySector"); } }
		public string InstrumentTreeInstrumentGroups { get { return GetStringInternal("InstrumentTreeInstrumentGroups"); } }

		// Strings used for SubGroup names
		public string InstrumentTreeCFDText { get { return GetStringInternal("InstrumentTreeCFDText"); } }
		public string InstrumentTreePositions { get { return GetStringInternal("InstrumentTreePositions"); } }
		public string InstrumentTreeContractOptions { get { return GetStringInternal("InstrumentTreeContractOptions"); } }
		public string InstrumentTreeFuturesStrategies { get { return GetStringInternal("InstrumentTreeFuturesStrategies"); } }

		// Strings used by Client/Account tree
		public string ClientAccountTreeOrganizeByOwners { get { return GetStringInternal("ClientAccountTreeOrganizeByOwners"); } }
		public string ClientAccountTreeOrganizeByClients { get { return GetStringInternal("ClientAccountTreeOrganizeByClients"); } }
		public string ClientAccountTreeOrganizeByAccounts { get { return GetStringInternal("ClientAccountTreeOrganizeByAccounts"); } }
		public string ClientAccountTreeCollapseToTopFolders { get { return GetStringInternal("ClientAccountTreeCollapseToTopFolders"); } }
		public string ClientAccountTreeCollapseToFolders { get { return GetStringInternal("ClientAccountTreeCollapseToFolders"); } }
		public string ClientAccountTreeExpandFull { get { return GetStringInternal("ClientAccountTreeExpandFull"); } }

		public string InstrumentTreeSubGroupStockIndices { get { return GetStringInternal("InstrumentTreeSubGroupStockIndices"); } }
		public string InstrumentTreeSubGroupMetals { get { return GetStringInternal("InstrumentTreeSubGroupMetals"); } }
		public string InstrumentTreeSubGroupCommodities { get { return GetStringInternal("InstrumentTreeSubGroupCommodities"); } }
		public string InstrumentTreeSubGroupETFs { get { return GetStringInternal("InstrumentTreeSubGroupETFs"); } }
		public string InstrumentTreeSubGroupWarrants { get { return GetStringInternal("InstrumentTreeSubGroupWarrants"); } }
		public string InstrumentTreeSubGroupInterestRatesAndBonds { get { return GetStringInternal("InstrumentTreeSubGroupInterestRatesAndBonds"); } }
		public string InstrumentTreeSubGroupCfdOnStockIndicesExpiring { get { return GetStringInternal("InstrumentTreeSubGroupCfdOnStockIndicesExpiring"); } }
		public string InstrumentTreeSubGroupCfdOnStockIndices { get { return GetStringInternal("InstrumentTreeSubGroupCfdOnStockIndices"); } }


		// Strings used in the ProcessOrderFormatter
		public string ProcessOrderFormat7 { get { return GetStringInternal("ProcessOrderFormat7"); } }
		public string ProcessOrderFormat8 { get { return GetStringInternal("ProcessOrderFormat8"); } }
		public string ProcessOrderFormat9 { get { return GetStringInternal("ProcessOrderFormat9"); } }

		// Strings used to display instrument type (category) names (RIT-61843)
		public string InstrumentTypeBonds { get { return GetStringInternal("InstrumentTypeBonds"); } }
		public string InstrumentTypeContractFutures { get { return GetStringInternal("InstrumentTypeContractFutures"); } }
		public string InstrumentTypeFuturesOptions { get { return GetStringInternal("InstrumentTypeFuturesOptions"); } }
		public string InstrumentTypeContractsForDifference { get { return GetStringInternal("InstrumentTypeContractsForDifference"); } }
		public string InstrumentTypeForexAll { get { return GetStringInternal("InstrumentTypeForexAll"); } }
		public string InstrumentTypeForexForward { get { return GetStringInternal("InstrumentTypeForexForward"); } }
		public string InstrumentTypeForexSpot { get { return GetStringInternal("InstrumentTypeForexSpot"); } }
		public string InstrumentTypeForexSpotOTCOptionEU { get { return GetStringInternal("InstrumentTypeForexSpotOTCOptionEU"); } }
		public string InstrumentTypeForexBinaryOption { get { return GetStringInternal("InstrumentTypeForexBinaryOption"); } }
		public string InstrumentTypeForexKnockInOption { get { return GetStringInternal("InstrumentTypeForexKnockInOption"); } }
		public string InstrumentTypeForexKnockOutOption { get { return GetStringInternal("InstrumentTypeForexKnockOutOption"); } }
		public string InstrumentTypeForexNoTouchOption { get { return GetStringInternal("InstrumentTypeForexNoTouchOption"); } }
		public string InstrumentTypeForexOneTouchOption { get { return GetStringInternal("InstrumentTypeForexOneTouchOption"); } }
		public string InstrumentTypeIndices { get { return GetStringInternal("InstrumentTypeIndices"); } }
		public string InstrumentTypeIndexCfd { get { return GetStringInternal("InstrumentTypeIndexCfd"); } }
		public string InstrumentTypeMutualFunds { get { return GetStringInternal("InstrumentTypeMutualFunds"); } }
		public string InstrumentTypeShareIndices { get { return GetStringInternal("InstrumentTypeShareIndices"); } }
		public string InstrumentTypeStockOptions { get { return GetStringInternal("InstrumentTypeStockOptions"); } }
		public string InstrumentTypeStockIndexOptions { get { return GetStringInternal("InstrumentTypeStockIndexOptions"); } }
		public string InstrumentTypeShares { get { return GetStringInternal("InstrumentTypeShares"); } }
		public string InstrumentTypeCfdOnFutures { get { return GetStringInternal("InstrumentTypeCfdOnFutures"); } }
		public string InstrumentTypeFuturesStrategies { get { return GetStringInternal("InstrumentTypeFuturesStrategies"); } }

		// Strings used for Subtype (not used for RIT-61843)
		public string InstrumentSubtypeETFs { get { return GetStringInternal("InstrumentSubtypeETFs"); } }

		// Strings used by other tooltips
		public string TooltipDragStartIcon1 { get { return GetStringInternal("TooltipDragStartIcon1"); } }
		public string TooltipBrowseForInstrument { get { return GetStringInternal("TooltipBrowseForInstrument"); } }
		public string TooltipModuleLinked1 { get { return GetStringInternal("TooltipModuleLinked1"); } }

		// Strings used by the client/account selector
		public string AccountShared { get { return GetStringInternal("AccountShared"); } }

		// Strings used for account group categories (RIT-VIOLET-72745)
		public string AccountGroupTrial { get { return GetStringInternal("AccountGroupTrial"); } }
		public string AccountGroupNormal { get { return GetStringInternal("AccountGroupNormal"); } }

		// Strings used in the OrderHandler
		public string ErrorNoPositionSpecified { get { return GetStringInternal("ErrorNoPositionSpecified"); } }
		public string ErrorUnknownPosition1 { get { return GetStringInternal("ErrorUnknownPosition1"); } }
		public string ErrorUnknownNetPosition1 { get { return GetStringInternal("ErrorUnknownNetPosition1"); } }
		public string ErrorFailedToGetPositionData1 { get { return GetStringInternal("ErrorFailedToGetPositionData1"); } }
		public string ErrorFailedToGetAllocatedPositionData1 { get { return GetStringInternal("ErrorFailedToGetAllocatedPositionData1"); } }
		public string ErrorUnsupportedInstrumentType { get { return GetStringInternal("ErrorUnsupportedInstrumentType"); } }
		public string ErrorPositionClosed1 { get { return GetStringInternal("ErrorPositionClosed1"); } }
		public string ErrorUnknownInstrument1 { get { return GetStringInternal("ErrorUnknownInstrument1"); } }
		public string ErrorUnsupportedInstrument1 { get { return GetStringInternal("ErrorUnsupportedInstrument1"); } }
		public string ErrorNoAllocationKeySpecified { get { return GetStringInternal("ErrorNoAllocationKeySpecified"); } }
		public string ErrorBlockTradingAccountOnly1 { get { return GetStringInternal("ErrorBlockTradingAccountOnly1"); } }
		public string ErrorBlockTradingAccountNotFound1 { get { return GetStringInternal("ErrorBlockTradingAccountNotFound1"); } }
		public string ErrorCannotEditAlgorithmicOrder { get { return GetStringInternal("ErrorCannotEditAlgorithmicOrder"); } }
		public string ErrorRetrievingPositionData { get { return GetStringInternal("ErrorRetrievingPositionData"); } }
		public string ErrorClosePositionNotSupported { get { return GetStringInternal("ErrorClosePositionNotSupported"); } }
		public string ErrorPositionRelatedOrdersNotSupported { get { return GetStringInternal("ErrorPositionRelatedOrdersNotSupported"); } }
		public string ErrorCannotCloseToClose { get { return GetStringInternal("ErrorCannotCloseToClose"); } }

		// Strings used in TradePanel
		public string TooltipBuyDirectButton { get { return GetStringInternal("TooltipBuyDirectButton"); } }
		public string TooltipSellDirectButton { get { return GetStringInternal("TooltipSellDirectButton"); } }
		public string TooltipSellMarketButtonDuration1 { get { return GetStringInternal("TooltipSellMarketButtonDuration1"); } }
		public string TooltipBuyMarketButtonDuration1 { get { return GetStringInternal("TooltipBuyMarketButtonDuration1"); } }
		public string TooltipSellLimitButtonDuration2 { get { return GetStringInternal("TooltipSellLimitButtonDuration2"); } }
		public string TooltipBuyLimitButtonDuration2 { get { return GetStringInternal("TooltipBuyLimitButtonDuration2"); } }
		public string TooltipSellLimitButtonDuration3 { get { return GetStringInternal("TooltipSellLimitButtonDuration3"); } }
		public string TooltipBuyLimitButtonDuration3 { get { return GetStringInternal("TooltipBuyLimitButtonDuration3"); } }
		public string TooltipJoinBidButtonDuration1 { get { return GetStringInternal("TooltipJoinBidButtonDuration1"); } }
		public string TooltipJoinOfferButtonDuration1 { get { return GetStringInternal("TooltipJoinOfferButtonDuration1"); } }
		public string TooltipSellBidButtonDuration1 { get { return GetStringInternal("TooltipSellBidButtonDuration1"); } }
		public string TooltipBuyOfferButtonDuration1 { get { return GetStringInternal("TooltipBuyOfferButtonDuration1"); } }
		public string TooltipTradeInTradeTicket1 { get { return GetStringInternal("TooltipTradeInTradeTicket1"); } }
		public string TooltipTradeInOrderTicket1 { get { return GetStringInternal("TooltipTradeInOrderTicket1"); } }
		public string TooltipPriceControlDelayedPrice { get { return GetStringInternal("TooltipPriceControlDelayedPrice"); } }
		public string TooltipPriceControlDelayedPrice1 { get { return GetStringInternal("TooltipPriceControlDelayedPrice1"); } }
		public string TooltipPriceControlIndicativePrice { get { return GetStringInternal("TooltipPriceControlIndicativePrice"); } }
		public string TooltipPriceControlOldIndicativePrice { get { return GetStringInternal("TooltipPriceControlOldIndicativePrice"); } }
		public string TooltipPriceControlTradablePrice { get { return GetStringInternal("TooltipPriceControlTradablePrice"); } }
		public string TooltipPriceControlRealTimePrice { get { return GetStringInternal("TooltipPriceControlRealTimePrice"); } }
		public string TooltipPriceControlVwap { get { return GetStringInternal("TooltipPriceControlVwap"); } }
		public string TooltipPriceControlNotOnlineTradable { get { return GetStringInternal("TooltipPriceControlNotOnlineTradable"); } }
		public string TooltipPriceControlDma { get { return GetStringInternal("TooltipPriceControlDma"); } }
		public string TooltipPriceControlNoAccessToPrice { get { return GetStringInternal("TooltipPriceControlNoAccessToPrice"); } }
		public string TooltipPriceControlNoMarket { get { return GetStringInternal("TooltipPriceControlNoMarket"); } }
		public string TooltipPriceControlEmptyOrderBookAsk { get { return GetStringInternal("TooltipPriceControlEmptyOrderBookAsk"); } }
		public string TooltipPriceControlEmptyOrderBookBid { get { return GetStringInternal("TooltipPriceControlEmptyOrderBookBid"); } }
		public string TooltipPriceControlPricePending { get { return GetStringInternal("TooltipPriceControlPricePending"); } }

		public string TradingIsDisabled { get { return GetStringInternal("TradingIsDisabled"); } }

		public string ToolTipTrailingStopLinkIndicator { get { return GetStringInternal("ToolTipTrailingStopLinkIndicator"); } }

		public string ToolTipTradeIdeas1 { get { return GetStringInternal("ToolTipTradeIdeas1"); } }
		public string ToolTipTradeIdeaHeading { get { return GetStringInternal("ToolTipTradeIdeaHeading"); } }
		public string ToolTipInstrumentNotShortable { get { return GetStringInternal("ToolTipInstrumentNotShortable"); } }
		public string TooltipTurnFilterOff { get { return GetStringInternal("TooltipTurnFilterOff"); } }
		public string TooltipTurnFilterOn { get { return GetStringInternal("TooltipTurnFilterOn"); } }
		public string HyperlinkMoreDetails { get { return GetStringInternal("HyperlinkMoreDetails"); } }

		// Strings used for KeyboardHandler
		public string ActionBuy { get { return GetStringInternal("ActionBuy"); } }
		public string ActionSell { get { return GetStringInternal("ActionSell"); } }
		public string ActionBuyMarket { get { return GetStringInternal("ActionBuyMarket"); } }
		public string ActionSellMarket { get { return GetStringInternal("ActionSellMarket"); } }
		public string ActionBuyMkt { get { return GetStringInternal("ActionBuyMkt"); } }
		public string ActionSellMkt { get { return GetStringInternal("ActionSellMkt"); } }
		public string ActionBuyMaxSlippage1 { get { return GetStringInternal("ActionBuyMaxSlippage1"); } }
		public string ActionSellMaxSlippage1 { get { return GetStringInternal("ActionSellMaxSlippage1"); } }
		public string ActionBuyLmt1 { get { return GetStringInternal("ActionBuyLmt1"); } }
		public string ActionSellLmt1 { get { return GetStringInternal("ActionSellLmt1"); } }
		public string ActionMarketShort { get { return GetStringInternal("ActionMarketShort"); } }
		public string ActionMktShort { get { return GetStringInternal("ActionMktShort"); } }
		public string ActionMaxSlippageShort { get { return GetStringInternal("ActionMaxSlippageShort"); } }
		public string ActionLmtShort { get { return GetStringInternal("ActionLmtShort"); } }
		public string ActionBuyLimit1 { get { return GetStringInternal("ActionBuyLimit1"); } }
		public string ActionSellLimit1 { get { return GetStringInternal("ActionSellLimit1"); } }
		[Obsolete] public string ActionClosePosition { get { return GetStringInternal("ActionClosePosition"); } }
		public string ActionPlaceOrder { get { return GetStringInternal("ActionPlaceOrder"); } }
		public string ActionSquareNetPosition { get { return GetStringInternal("ActionSquareNetPosition"); } }
		public string ActionReduceNetPosition { get { return GetStringInternal("ActionReduceNetPosition"); } }
		public string ActionStart { get { return GetStringInternal("ActionStart"); } }

		// Strings used for various dialogs
		public string DealerBroadcastHeading { get { return GetStringInternal("DealerBroadcastHeading"); } }

		// Strings used in AmountSelector
		public string LabelAmountNormal { get { return GetStringInternal("LabelAmountNormal"); } }
		
		// Unit strings
		public string LabelAmountOunces { get { return GetStringInternal("LabelAmountOunces"); } }
		public string LabelAmountShares { get { return GetStringInternal("LabelAmountShares"); } }
		public string LabelAmountCfds { get { return GetStringInternal("LabelAmountCfds"); } }
		public string LabelAmountFutures { get { return GetStringInternal("LabelAmountFutures"); } }
		public string LabelAmountMutualFunds { get { return GetStringInternal("LabelAmountMutualFunds"); } }
		public string LabelAmountContractOptions { get { return GetStringInternal("LabelAmountContractOptions"); } }

		// Strings used in MarketDepth
		public string MarketDepthColumnOrderCount { get { return GetStringInternal("MarketDepthColumnOrderCount"); } }
		public string MarketDepthColumnAccumulated { get { return GetStringInternal("MarketDepthColumnAccumulated"); } }
		public string MarketDepthColumnSize { get { return GetStringInternal("MarketDepthColumnSize"); } }
		public string MarketDepthColumnBidPrice { get { return GetStringInternal("MarketDepthColumnBidPrice"); } }
		public string MarketDepthColumnAskPrice { get { return GetStringInternal("MarketDepthColumnAskPrice"); } }

		// Strings used in AmountHandler
		public string AmountErrorLoadingFile1 { get { return GetStringInternal("AmountErrorLoadingFile1"); } }
		public string AmountErrorUpdating { get { return GetStringInternal("AmountErrorUpdating"); } }
		public string AmountErrorSearching { get { return GetStringInternal("AmountErrorSearching"); } }
		public string AmountErrorDeleting { get { return GetStringInternal("AmountErrorDeleting"); } }
		public string AmountEditAmount { get { return GetStringInternal("AmountEditAmount"); } }
		public string AmountEditAmount1 { get { return GetStringInternal("AmountEditAmount1"); } }
		public string AmountEditAmounts { get { return GetStringInternal("AmountEditAmounts"); } }
		public string AmountEditAmountsNotAllowedTooltip { get { return GetStringInternal("AmountEditAmountsNotAllowedTooltip"); } }
		public string AmountErrorDeletingAll { get { return GetStringInternal("AmountErrorDeletingAll"); } }
		public string AmountCurrencyPerTick1 { get { return GetStringInternal("AmountCurrencyPerTick1"); } }
		public string AmountNominalValue { get { return GetStringInternal("AmountNominalValue"); } }

		// Strings used in WorkspaceHandler
		public string ErrorFailedToSaveSettings { get { return GetStringInternal("ErrorFailedToSaveSettings"); } }

		// Strings used in UI
		// Filter UI
		public string FilteredBy1 { get { return GetStringInternal("FilteredBy1"); } }
		public string FilterLongText2 { get { return GetStringInternal("FilterLongText2"); } }
		public string FilterShortText2 { get { return GetStringInternal("FilterShortText2"); } }
		public string FilterLongTextInstrument2 { get { return GetStringInternal("FilterLongTextInstrument2"); } }
		public string FilterShortTextInstrument2 { get { return GetStringInternal("FilterShortTextInstrument2"); } }
		public string FilterLongTextAccount2 { get { return GetStringInternal("FilterLongTextAccount2"); } }
		public string FilterShortTextAccount2 { get { return GetStringInternal("FilterShortTextAccount2"); } }

		// Error display UI
		public string ErrorWithErrorCodeLayout2 { get { return GetStringInternal("ErrorWithErrorCodeLayout2"); } }
		public string ClickHereToGetHelp { get { return GetStringInternal("ClickHereToGetHelp"); } }

		// Resource strings used in the settings tool
		public string Workspace { get { return GetStringInternal("Workspace"); } }
		public string StaticWorkspaceTemplate { get { return GetStringInternal("StaticWorkspaceTemplate"); } }
		public string DynamicWorkspaceTemplate { get { return GetStringInternal("DynamicWorkspaceTemplate"); } }
		public string CueTextInstrument { get { return GetStringInternal("CueTextInstrument"); } }

		// Labels in the column and group selection control
		public string ColumnAndGroupSelectorTitle { get { return GetStringInternal("ColumnAndGroupSelectorTitle"); } }
		public string ColumnAndGroupSelectorDefaultColumns { get { return GetStringInternal("ColumnAndGroupSelectorDefaultColumns"); } }
		public string ColumnAndGroupSelectorDefaultGrouping { get { return GetStringInternal("ColumnAndGroupSelectorDefaultGrouping"); } }

// Column headings
		// Option-specific
		public string ColumnHeadingVolatilityBid { get { return GetStringInternal("ColumnHeadingVolatilityBid"); } }
		public string ColumnHeadingVolatilityAsk { get { return GetStringInternal("ColumnHeadingVolatilityAsk"); } }
		public string ColumnHeadingVolatilityMid { get { return GetStringInternal("ColumnHeadingVolatilityMid"); } }
		public string ColumnHeadingDelta { get { return GetStringInternal("ColumnHeadingDelta"); } }
		public string ColumnHeadingGamma { get { return GetStringInternal("ColumnHeadingGamma"); } }
		public string ColumnHeadingVega { get { return GetStringInternal("ColumnHeadingVega"); } }
		public string ColumnHeadingRho { get { return GetStringInternal("ColumnHeadingRho"); } }
		public string ColumnHeadingTheta { get { return GetStringInternal("ColumnHeadingTheta"); } }

		public string ColumnHeadingBidSize { get { return GetStringInternal("ColumnHeadingBidSize"); } }
		public string ColumnHeadingAskSize { get { return GetStringInternal("ColumnHeadingAskSize"); } }
		public string ColumnHeadingLastUpdated { get { return GetStringInternal("ColumnHeadingLastUpdated"); } }
		public string ColumnHeadingLastClose { get { return GetStringInternal("ColumnHeadingLastClose"); } }
		public string ColumnHeadingHigh { get { return GetStringInternal("ColumnHeadingHigh"); } }
		public string ColumnHeadingLow { get { return GetStringInternal("ColumnHeadingLow"); } }
		public string ColumnHeadingBid { get { return GetStringInternal("ColumnHeadingBid"); } }
		public string ColumnHeadingAsk { get { return GetStringInternal("ColumnHeadingAsk"); } }
		public string ColumnHeadingOpen { get { return GetStringInternal("ColumnHeadingOpen"); } }
		public string ColumnHeadingNetChange { get { return GetStringInternal("ColumnHeadingNetChange"); } }
		public string ColumnHeadingPercentChange { get { return GetStringInternal("ColumnHeadingPercentChange"); } }
		public string ColumnHeadingVolume { get { return GetStringInternal("ColumnHeadingVolume"); } }
		public string ColumnHeadingStrike { get { return GetStringInternal("ColumnHeadingStrike"); } }
		public string ColumnHeadingOpenInterest { get { return GetStringInternal("ColumnHeadingOpenInterest"); } }
		public string ColumnHeadingLastTraded { get { return GetStringInternal("ColumnHeadingLastTraded"); } }
		public string ColumnHeadingExchange { get { return GetStringInternal("ColumnHeadingExchange"); } }
		public string ColumnHeadingCountry { get { return GetStringInternal("ColumnHeadingCountry"); } }
		public string ColumnHeadingMarket { get { return GetStringInternal("ColumnHeadingMarket"); } }
		public string ColumnHeadingSector { get { return GetStringInternal("ColumnHeadingSector"); } }
		public string ColumnHeadingPositionId { get { return GetStringInternal("ColumnHeadingPositionId"); } }
		public string ColumnHeadingInstrument { get { return GetStringInternal("ColumnHeadingInstrument"); } }
		public string ColumnHeadingSymbol { get { return GetStringInternal("ColumnHeadingSymbol"); } }
		public string ColumnHeadingDescription { get { return GetStringInternal("ColumnHeadingDescription"); } }
		public string ColumnHeadingNoticeDate { get { return GetStringInternal("ColumnHeadingNoticeDate"); } }
		public string ColumnHeadingLastTradingDate { get { return GetStringInternal("ColumnHeadingLastTradingDate"); } }
		public string ColumnHeadingExpiryDate { get { return GetStringInternal("ColumnHeadingExpiryDate"); } }

		public string ColumnUnavailable { get { return GetStringInternal("ColumnUnavailable"); } }

		// Coupled FX Forwards (RIT-VIOLET-15934)
		public string TitleForwardDescription2 { get { return GetStringInternal("TitleForwardDescription2"); } }

		// Strings used in the OrderNode.AsXml()

		// Header title indicating the type of order XML
		public string XmlLabelAddOrder { get { return GetStringInternal("XmlLabelAddOrder"); } }
		public string XmlLabelAddOrders { get { return GetStringInternal("XmlLabelAddOrders"); } }
		public string XmlLabelChangeOrder { get { return GetStringInternal("XmlLabelChangeOrder"); } }
		public string XmlLabelChangeOrders { get { return GetStringInternal("XmlLabelChangeOrders"); } }
		public string XmlLabelExercisePosition { get { return GetStringInternal("XmlLabelExercisePosition"); } }

		// Relation
		public string XmlLabelRelation { get { return GetStringInternal("XmlLabelRelation"); } }

		// Instrument specific
		public string XmlLabelInstrument { get { return GetStringInternal("XmlLabelInstrument"); } }
		public string XmlLabelStock { get { return GetStringInternal("XmlLabelStock"); } }
		public string XmlLabelContract { get { return GetStringInternal("XmlLabelContract"); } }
		public string XmlLabelForexCross { get { return GetStringInternal("XmlLabelForexCross"); } }

		// Order specific
		public string XmlLabelOrderId { get { return GetStringInternal("XmlLabelOrderId"); } }
		public string XmlLabelLinkId { get { return GetStringInternal("XmlLabelLinkId"); } }
		public string XmlLabelOrderBuySell { get { return GetStringInternal("XmlLabelOrderBuySell"); } }
		public string XmlLabelOrderType { get { return GetStringInternal("XmlLabelOrderType"); } }
		public string XmlLabelOrderPrice { get { return GetStringInternal("XmlLabelOrderPrice"); } }
		public string XmlLabelOrderLimitPrice { get { return GetStringInternal("XmlLabelOrderLimitPrice"); } }
		public string XmlLabelOrderDuration { get { return GetStringInternal("XmlLabelOrderDuration"); } }
		public string XmlLabelOrderTrailingStopPriceChangeThreshold { get { return GetStringInternal("XmlLabelOrderTrailingStopPriceChangeThreshold"); } }
		public string XmlLabelOrderTrailingStopPriceDistance { get { return GetStringInternal("XmlLabelOrderTrailingStopPriceDistance"); } }
		public string XmlLabelCostIfFilled { get { return GetStringInternal("XmlLabelCostIfFilled"); } }
		public string XmlLabelYearlyExpensePercent { get { return GetStringInternal("XmlLabelYearlyExpensePercent"); } }
		public string XmlLabelTrailingCommission { get { return GetStringInternal("XmlLabelTrailingCommission"); } }
		public string XmlLabelOpenClose { get { return GetStringInternal("XmlLabelOpenClose"); } }

		public string XmlLabelSharePrice { get { return GetStringInternal("XmlLabelSharePrice"); } }
		public string XmlLabelEstimatedCFDPrice { get { return GetStringInternal("XmlLabelEstimatedCFDPrice"); } }

		// Allocation Keys for Blocks
		public string XmlLabelAllocationKey { get { return GetStringInternal("XmlLabelAllocationKey"); } }
		public string XmlLabelPositionBuildUp { get { return GetStringInternal("XmlLabelPositionBuildUp"); } }

		// Options specific
		public string XmlLabelOrderExpiry { get { return GetStringInternal("XmlLabelOrderExpiry"); } }
		public string XmlLabelOrderExpiryTime { get { return GetStringInternal("XmlLabelOrderExpiryTime"); } }
		public string XmlLabelOrderStrike { get { return GetStringInternal("XmlLabelOrderStrike"); } }
		public string XmlLabelOrderCallPut { get { return GetStringInternal("XmlLabelOrderCallPut"); } }
		public string XmlLabelOrderExerciseId { get { return GetStringInternal("XmlLabelOrderExerciseId"); } }
		public string XmlLabelOrderRatio { get { return GetStringInternal("XmlLabelOrderRatio"); } }

		// Position specific
		public string XmlLabelPositionId { get { return GetStringInternal("XmlLabelPositionId"); } }
		public string XmlLabelLongShort { get { return GetStringInternal("XmlLabelLongShort"); } }
		public string XmlLabelPositionPrice { get { return GetStringInternal("XmlLabelPositionPrice"); } }
		public string XmlLabelLong { get { return GetStringInternal("XmlLabelLong"); } }
		public string XmlLabelShort { get { return GetStringInternal("XmlLabelShort"); } }
		public string XmlLabelAccount { get { return GetStringInternal("XmlLabelAccount"); } }

		// Used for printing
		public string XmlLabelPositionTitle { get { return GetStringInternal("XmlLabelPositionTitle"); } }
		public string XmlLabelOrdersTitle { get { return GetStringInternal("XmlLabelOrdersTitle"); } }
		public string XmlLabelOrderTitle { get { return GetStringInternal("XmlLabelOrderTitle"); } }

		public string XmlLabelRelationEntryOrder { get { return GetStringInternal("XmlLabelRelationEntryOrder"); } }
		public string XmlLabelRelationIfDoneOCO { get { return GetStringInternal("XmlLabelRelationIfDoneOCO"); } }
		public string XmlLabelRelationIfDone { get { return GetStringInternal("XmlLabelRelationIfDone"); } }
		public string XmlLabelRelationOCO { get { return GetStringInternal("XmlLabelRelationOCO"); } }

		public string XmlLabelDma { get { return GetStringInternal("XmlLabelDma"); } }

		// Combination Orders
		public string XmlLabelRelationCombinationOrderMaster { get { return GetStringInternal("XmlLabelRelationCombinationOrderMaster"); } }
		public string XmlLabelRelationCombinationOrderSlave { get { return GetStringInternal("XmlLabelRelationCombinationOrderSlave"); } }

		public string XmlLabelForwardDate { get { return GetStringInternal("XmlLabelForwardDate"); } }
		public string XmlLabelUnderlyingLegs { get { return GetStringInternal("XmlLabelUnderlyingLegs"); } }

		// Algorithmic Orders tooltips and other strings
		public string XmlAlgorithmicOrderStrategyDescription { get { return GetStringInternal("XmlAlgorithmicOrderStrategyDescription"); } }

		public string XmlAlgorithmicOrderVolumeLimit { get { return GetStringInternal("XmlAlgorithmicOrderVolumeLimit"); } }
		public string XmlAlgorithmicOrderVolumeTarget { get { return GetStringInternal("XmlAlgorithmicOrderVolumeTarget"); } }
		public string XmlAlgorithmicOrderVolumeReference { get { return GetStringInternal("XmlAlgorithmicOrderVolumeReference"); } }


		public string XmlAlgorithmicOrderMinVolume { get { return GetStringInternal("XmlAlgorithmicOrderMinVolume"); } }
		public string XmlAlgorithmicOrderUrgency { get { return GetStringInternal("XmlAlgorithmicOrderUrgency"); } }
		public string XmlAlgorithmicOrderMinQuantity { get { return GetStringInternal("XmlAlgorithmicOrderMinQuantity"); } }


		public string XmlAlgorithmicOrderStartTime { get { return GetStringInternal("XmlAlgorithmicOrderStartTime"); } }
		public string XmlAlgorithmicOrderEndTime { get { return GetStringInternal("XmlAlgorithmicOrderEndTime"); } }
		public string XmlAlgorithmicOrderExcludedAuctions { get { return GetStringInternal("XmlAlgorithmicOrderExcludedAuctions"); } }
		public string XmlAlgorithmicOrderTargetSchedule { get { return GetStringInternal("XmlAlgorithmicOrderTargetSchedule"); } }


		public string XmlAlgorithmicOrderIWouldPrice { get { return GetStringInternal("XmlAlgorithmicOrderIWouldPrice"); } }
		public string XmlAlgorithmicOrderDisplayQuantity { get { return GetStringInternal("XmlAlgorithmicOrderDisplayQuantity"); } }
		public string XmlAlgorithmicOrderDisplayQuantity1 { get { return GetStringInternal("XmlAlgorithmicOrderDisplayQuantity1"); } }
		public string XmlAlgorithmicOrderDisplayQuantityDepth { get { return GetStringInternal("XmlAlgorithmicOrderDisplayQuantityDepth"); } }
		public string XmlAlgorithmicOrderDarkPosting { get { return GetStringInternal("XmlAlgorithmicOrderDarkPosting"); } }
		public string XmlAlgorithmicOrderDarkBlockCross { get { return GetStringInternal("XmlAlgorithmicOrderDarkBlockCross"); } }
		public string XmlAlgorithmicOrderDarkBlockLimitPrice { get { return GetStringInternal("XmlAlgorithmicOrderDarkBlockLimitPrice"); } }
		public string XmlAlgorithmicOrderNighthawkAllocationRate { get { return GetStringInternal("XmlAlgorithmicOrderNighthawkAllocationRate"); } }
		public string XmlAlgorithmicOrderIncludeAuctions { get { return GetStringInternal("XmlAlgorithmicOrderIncludeAuctions"); } }
		public string XmlAlgorithmicOrderExecutionStyle { get { return GetStringInternal("XmlAlgorithmicOrderExecutionStyle"); } }

		public string VolumeReferencePrimary { get { return GetStringInternal("VolumeReferencePrimary"); } }
		public string VolumeReferencePrimaryAndAlternate { get { return GetStringInternal("VolumeReferencePrimaryAndAlternate"); } }

		public string XmlAlgorithmicOrderIWould { get { return GetStringInternal("XmlAlgorithmicOrderIWould"); } }
		public string XmlAlgorithmicOrderPassive { get { return GetStringInternal("XmlAlgorithmicOrderPassive"); } }
		public string XmlAlgorithmicOrderNone { get { return GetStringInternal("XmlAlgorithmicOrderNone"); } }
		public string XmlAlgorithmicOrderYes { get { return GetStringInternal("XmlAlgorithmicOrderYes"); } }
		public string XmlAlgorithmicOrderNo { get { return GetStringInternal("XmlAlgorithmicOrderNo"); } }


		// Strings used by the LiquidityDepthPanel
		public string LiquidityDepthTitle { get { return GetStringInternal("LiquidityDepthTitle"); } }

		// Strings used by the MarketDepthPanel
		public string MarketDepthTitle { get { return GetStringInternal("MarketDepthTitle"); } }
		public string MarketDepthTitleWithCurrency1 { get { return GetStringInternal("MarketDepthTitleWithCurrency1"); } }

		// Strings used by the ValueDatePanel
		public string ValueDateOneWeek { get { return GetStringInternal("ValueDateOneWeek"); } }
		public string ValueDateIMMFirst { get { return GetStringInternal("ValueDateIMMFirst"); } }
		public string ValueDateIMMSecond { get { return GetStringInternal("ValueDateIMMSecond"); } }
		public string ValueDateTwoWeeks { get { return GetStringInternal("ValueDateTwoWeeks"); } }
		public string ValueDateThreeWeeks { get { return GetStringInternal("ValueDateThreeWeeks"); } }
		public string ValueDateOneMonth { get { return GetStringInternal("ValueDateOneMonth"); } }
		public string ValueDateTwoMonths { get { return GetStringInternal("ValueDateTwoMonths"); } }
		public string ValueDateThreeMonths { get { return GetStringInternal("ValueDateThreeMonths"); } }
		public string ValueDateSixMonths { get { return GetStringInternal("ValueDateSixMonths"); } }
		public string ValueDateSpot { get { return GetStringInternal("ValueDateSpot"); } }

		// FX Futures
		public string ValueDateDescription2 { get { return GetStringInternal("ValueDateDescription2"); } }
		public string ValueDateTitle2 { get { return GetStringInternal("ValueDateTitle2"); } }

		public string LabelValueDate { get { return GetStringInternal("LabelValueDate"); } }
		public string LabelSpotDate { get { return GetStringInternal("LabelSpotDate"); } }

		// Strings used by the AAOP info control.
		public string DirectMarketAccessMode { get { return GetStringInternal("DirectMarketAccessMode"); } }

		// Strings about time.
		public string MarketLocalTime { get { return GetStringInternal("MarketLocalTime"); } }

		public string LocalTime { get { return GetStringInternal("LocalTime"); } }

		// Strings used by the expand/collapse context menu options
		public string ExpandCollapseContextMenu { get { return GetStringInternal("ExpandCollapseContextMenu"); } }
		public string CollapseAll { get { return GetStringInternal("CollapseAll"); } }
		public string ExpandOneLevel { get { return GetStringInternal("ExpandOneLevel"); } }
		public string ExpandAll { get { return GetStringInternal("ExpandAll"); } }

		// Product classification
		public string ProductClassificationNotApplicable { get { return GetStringInternal("ProductClassificationNotApplicable"); } }
		public string ProductClassificationRetail { get { return GetStringInternal("ProductClassificationRetail"); } }
		public string ProductClassificationProfessional { get { return GetStringInternal("ProductClassificationProfessional"); } }
		public string ProductClassificationEligibleCounterpart { get { return GetStringInternal("ProductClassificationEligibleCounterpart"); } }

		//export grid data to spreadsheet
		public string TextLong { get { return GetStringInternal("TextLong"); } }
		public string TextShort { get { return GetStringInternal("TextShort"); } }
		public string CSVFormat { get { return GetStringInternal("CSVFormat"); } }
		public string ExportToCSV { get { return GetStringInternal("ExportToCSV"); } }

		public string ContextMenuExportSelectedToCSV { get { return GetStringInternal("ContextMenuExportSelectedToCSV"); } }
		public string ContextMenuExportAllToCSV { get { return GetStringInternal("ContextMenuExportAllToCSV"); } }

		//export to csv error file save
		public string FileSaveFailed1 { get { return GetStringInternal("FileSaveFailed1"); } }

		// CFD_Utils
		public string DateTimeFormatWithGmt1 { get { return GetStringInternal("DateTimeFormatWithGmt1"); } }
		public string Gmt { get { return GetStringInternal("Gmt"); } }
		public string GmtPlus1 { get { return GetStringInternal("GmtPlus1"); } }
		public string GmtMinus1 { get { return GetStringInternal("GmtMinus1"); } }

		// ModuleInitializer
		public string ErrorInitializingModule1 { get { return GetStringInternal("ErrorInitializingModule1"); } }

		// MarketConnSettings
		public string ConnectionTypeAuto { get { return GetStringInternal("ConnectionTypeAuto"); } }
		public string ConnectionTypeTLS { get { return GetStringInternal("ConnectionTypeTLS"); } }
		public string ConnectionTypeHTTPS { get { return GetStringInternal("ConnectionTypeHTTPS"); } }
		public string ProxyDetectionMethodAuto { get { return GetStringInternal("ProxyDetectionMethodAuto"); } }
		public string ProxyDetectionMethodManual { get { return GetStringInternal("ProxyDetectionMethodManual"); } }
		public string ProxyDetectionMethodDisabled { get { return GetStringInternal("ProxyDetectionMethodDisabled"); } }

		// Strings to identify the Amount as lots
		public string Lot { get { return GetStringInternal("Lot"); } }
		public string Lots { get { return GetStringInternal("Lots"); } }

		//  Strings to display the Account and PositionId
		public string Account1 { get { return GetStringInternal("Account1"); } }
		public string PositionId1 { get { return GetStringInternal("PositionId1"); } }

		// Error Strings

		// Position Module
		public string ErrorPositionClosedOrExercised { get { return GetStringInternal("ErrorPositionClosedOrExercised"); } }
		public string ErrorUnknownPosition { get { return GetStringInternal("ErrorUnknownPosition"); } }

		// MS Browser class
		public string BrowserUnsupportedProtocolType { get { return GetStringInternal("BrowserUnsupportedProtocolType"); } }
		public string BrowserPage404Error { get { return GetStringInternal("BrowserPageError_404"); } }
		public string BrowserPageError { get { return GetStringInternal("BrowserPageError"); } }
		public string BrowserUrlError { get { return GetStringInternal("BrowserUrlError"); } }

		// Keyboard Trading Actions
		public string TradingActionArmDisarmTrading { get { return GetStringInternal("TradingActionArmDisarmTrading"); } }
		public string TradingActionBuy { get { return GetStringInternal("TradingActionBuy"); } }
		public string TradingActionRequestLivePrice { get { return GetStringInternal("TradingActionRequestLivePrice"); } }
		public string TradingActionSell { get { return GetStringInternal("TradingActionSell"); } }
		public string TradingActionSetAmount { get { return GetStringInternal("TradingActionSetAmount"); } }
		public string TradingActionSetAccount { get { return GetStringInternal("TradingActionSetAccount"); } }
		public string TradingActionSetInstrument { get { return GetStringInternal("TradingActionSetInstrument"); } }
		public string TradingActionSpeedAmountDown { get { return GetStringInternal("TradingActionSpeedAmountDown"); } }
		public string TradingActionSpeedAmountUp { get { return GetStringInternal("TradingActionSpeedAmountUp"); } }

		// Keyboard Action Information String
		public string KeyboardActionInformationCannotSetAmount { get { return GetStringInternal("KeyboardActionInformationCannotSetAmount"); } }

		// Expnad Ribbon Tooltip
		public string TooltipExpandRibbon { get { return GetStringInternal("TooltipExpandRibbon"); } }
		public string TooltipCollapseRibbon { get { return GetStringInternal("TooltipCollapseRibbon"); } }

		// SettlementModule extra title strings
		public string ModuleExtraTitleSpot { get { return GetStringInternal("ModuleExtraTitleSpot"); } }
		public string ModuleExtraTitleForward { get { return GetStringInternal("ModuleExtraTitleForward"); } }

		// Validation error strings
		public string ValidationErrorXMustBeGreater2 { get { return GetStringInternal("ValidationErrorXMustBeGreater2"); } }
		public string ValidationErrorMinimumValueUnknown { get { return GetStringInternal("ValidationErrorMinimumValueUnknown"); } }

		// Strings for SettingsTabs
		public string SettingsTabVisibleColumns { get { return GetStringInternal("SettingsTabVisibleColumns"); } }
		public string SettingsTabDefaultModuleSettings { get { return GetStringInternal("SettingsTabDefaultModuleSettings"); } }
		public string SettingsTabGrouping { get { return GetStringInternal("SettingsTabGrouping"); } }

		// for settings select all menu
		public string SettingsSelectAllColumn { get { return GetStringInternal("SettingsSelectAllColumn"); } }

		// Strings for DateRange selector
		public string DateRangeToday { get { return GetStringInternal("DateRangeToday"); } }
		public string DateRangeYesterday { get { return GetStringInternal("DateRangeYesterday"); } }
		public string DateRangeLast2Days { get { return GetStringInternal("DateRangeLast2Days"); } }
		public string DateRangeLast7Days { get { return GetStringInternal("DateRangeLast7Days"); } }
		public string DateRangeLast14Days { get { return GetStringInternal("DateRangeLast14Days"); } }
		public string DateRangeCustomDate { get { return GetStringInternal("DateRangeCustomDate"); } }

		// Strings for date range UI toolbar
		public string LabelTextFrom1 { get { return GetStringInternal("LabelTextFrom1"); } }
		public string LabelTextTo1 { get { return GetStringInternal("LabelTextTo1"); } }

		// LoginPage
		public string LoginWarningTimeout { get { return GetStringInternal("LoginWarningTimeout"); } }
		public string LoginErrorNavigation2 { get { return GetStringInternal("LoginErrorNavigation2"); } }
		public string LoginWarningInvalidResponce { get { return GetStringInternal("LoginWarningInvalidResponce"); } }
		public string LoginFailed { get { return GetStringInternal("LoginFailed"); } }
		public string LoginFatalBrowserTooOld2 { get { return GetStringInternal("LoginFatalBrowserTooOld2"); } }
		public string LoginTryAgain { get { return GetStringInternal("LoginTryAgain"); } }

		// PluginLoader
		public string ErrorLoadingModule1 { get { return GetStringInternal("ErrorLoadingModule1"); } }
		public string ErrorCreatingClass1 { get { return GetStringInternal("ErrorCreatingClass1"); } }
		public string ErrorLaunchingModule1 { get { return GetStringInternal("ErrorLaunchingModule1"); } }

		// Strings shown when trying to navigate to a different language
		public string ModuleCancelCloseLanguageChange { get { return GetStringInternal("ModuleCancelCloseLanguageChange"); } }

		public string AaopInfoControlTooltip { get { return GetStringInternal("AaopInfoControlTooltip"); } }

		// Strings to be used by the source attribution UI
		public string SourceAttributionDescriptionTooltip1 { get { return GetStringInternal("SourceAttributionDescriptionTooltip1"); } }

		// Strings to be shown for specific information items
		public string InformationItemBidAsk1 { get { return GetStringInternal("InformationItemBidAsk1"); } }
		public string InformationItemLastTraded { get { return GetStringInternal("InformationItemLastTraded"); } }
		public string InformationItemDayHighBid { get { return GetStringInternal("InformationItemDayHighBid"); } }
		public string InformationItemDayLowAsk { get { return GetStringInternal("InformationItemDayLowAsk"); } }
		public string InformationItemPercentChange { get { return GetStringInternal("InformationItemPercentChange"); } }
		public string InformationItemValueDate { get { return GetStringInternal("InformationItemValueDate"); } }
		public string InformationItemEstimatedCfdPrice { get { return GetStringInternal("InformationItemEstimatedCfdPrice"); } }
		public string InformationItemEtoBoxPrice { get { return GetStringInternal("InformationItemEtoBoxPrice"); } }
		public string InformationItemLastTradingDate { get { return GetStringInternal("InformationItemLastTradingDate"); } }
		public string InformationItemExpiryDate { get { return GetStringInternal("InformationItemExpiryDate"); } }
		public string InformationItemNetPosition { get { return GetStringInternal("InformationItemNetPosition"); } }
		public string InformationItemNetOrders { get { return GetStringInternal("InformationItemNetOrders"); } }
		public string InformationItemNoticeDate { get { return GetStringInternal("InformationItemNoticeDate"); } }
		public string InformationItemLotSize { get { return GetStringInternal("InformationItemLotSize"); } }
		public string InformationItemOpenInterest { get { return GetStringInternal("InformationItemOpenInterest"); } }
		public string InformationItemExerciseStyle { get { return GetStringInternal("InformationItemExerciseStyle"); } }
		public string InformationItemSettlementStyle { get { return GetStringInternal("InformationItemSettlementStyle"); } }
		public string InformationUnderItemlyingInstrument { get { return GetStringInternal("InformationUnderItemlyingInstrument"); } }
		public string InformationItemContractSize { get { return GetStringInternal("InformationItemContractSize"); } }
		public string InformationItemCostIfFilled1 { get { return GetStringInternal("InformationItemCostIfFilled1"); } }
		public string InformationItemEstimatedNominalValue1 { get { return GetStringInternal("InformationItemEstimatedNominalValue1"); } }
		public string InformationItemPremium1 { get { return GetStringInternal("InformationItemPremium1"); } }
		public string InformationItemEstimatedTotal1 { get { return GetStringInternal("InformationItemEstimatedTotal1"); } }
		public string InformationItemGreeksVolatilityBid { get { return GetStringInternal("InformationItemGreeksVolatilityBid"); } }
		public string InformationItemGreeksVolatilityAsk { get { return GetStringInternal("InformationItemGreeksVolatilityAsk"); } }
		public string InformationItemGreeksVolatilityMid { get { return GetStringInternal("InformationItemGreeksVolatilityMid"); } }
		public string InformationItemGreeksDeltaMid { get { return GetStringInternal("InformationItemGreeksDeltaMid"); } }
		public string InformationItemGreeksGammaMid { get { return GetStringInternal("InformationItemGreeksGammaMid"); } }
		public string InformationItemGreeksVegaMid { get { return GetStringInternal("InformationItemGreeksVegaMid"); } }
		public string InformationItemGreeksRhoMid { get { return GetStringInternal("InformationItemGreeksRhoMid"); } }
		public string InformationItemGreeksThetaMid { get { return GetStringInternal("InformationItemGreeksThetaMid"); } }
		public string InformationItemCostIfFilledTooltip { get { return GetStringInternal("InformationItemCostIfFilledTooltip"); } }

		public string PositionDetailsHaveChanged { get { return GetStringInternal("PositionDetailsHaveChanged"); } }
		public string NetOrderDetailsHaveChanged { get { return GetStringInternal("NetOrderDetailsHaveChanged"); } }

		public string ReservedPositionsError { get { return GetStringInternal("ReservedPositionsError"); } }

		public string MaxSlippageActiveTooltip { get { return GetStringInternal("MaxSlippageActiveTooltip"); } }
		public string MaxSlippageDeactiveTooltip { get { return GetStringInternal("MaxSlippageDeactiveTooltip"); } }

		public string CloudSettingSameValueAlreadyPersists { get { return GetStringInternal("CloudSettingSameValueAlreadyPersists"); } }
		public string CloudSettingKeyDoesNotExist { get { return GetStringInternal("CloudSettingKeyDoesNotExist"); } }
		public string CloudSettingUnspecifiedError { get { return GetStringInternal("CloudSettingUnspecifiedError"); } }
		public string CloudSettingUnknownError { get { return GetStringInternal("CloudSettingUnknownError"); } }
		public string CloudSettingNettingModeRemoveOrdersFirst { get { return GetStringInternal("CloudSettingNettingModeRemoveOrdersFirst"); } }

		public string SaveProblemReportForCloudSettings2 { get { return GetStringInternal("SaveProblemReportForCloudSettings2"); } }

		public string ErrorNetPositionHasRelatedOrders { get { return GetStringInternal("ErrorNetPositionHasRelatedOrders"); } }

		public string MessagePartialFill2 { get { return GetStringInternal("MessagePartialFill2"); } }

		public string TooltipProfitBaseCurrency1 { get { return GetStringInternal("ToolTipProfitBaseCurrency1"); } }
		public string TooltipLossBaseCurrency1 { get { return GetStringInternal("ToolTipLossBaseCurrency1"); } }

		public string ToolTipExchangeRateEODDisclaimerOpenPosition { get { return GetStringInternal("ToolTipExchangeRateEODDisclaimerOpenPosition"); } }
		public string ToolTipExchangeRateEODDisclaimerClosedPosition { get { return GetStringInternal("ToolTipExchangeRateEODDisclaimerClosedPosition"); } }
		public string ToolTipExchangeRateLockingDisclaimerOpenPosition { get { return GetStringInternal("ToolTipExchangeRateLockingDisclaimerOpenPosition"); } }

		// Market Depth Columns.
		public string ToolTipMarketDepthClick { get { return GetStringInternal("ToolTipMarketDepthClick"); } }

		public string MarginRequiredBuy { get { return GetStringInternal("MarginRequiredBuy"); } }
		public string MarginRequiredSell { get { return GetStringInternal("MarginRequiredSell"); } }

		public string InitialMarginRequiredBuy { get { return GetStringInternal("InitialMarginRequiredBuy"); } }
		public string InitialMarginRequiredSell { get { return GetStringInternal("InitialMarginRequiredSell"); } }
		public string MaintenanceMarginRequiredBuy { get { return GetStringInternal("MaintenanceMarginRequiredBuy"); } }
		public string MaintenanceMarginRequiredSell { get { return GetStringInternal("MaintenanceMarginRequiredSell"); } }
		public string NetFreeBalance { get { return GetStringInternal("NetFreeBalance"); } }
		public string InitialNetFreeBalance { get { return GetStringInternal("InitialNetFreeBalance"); } }
		public string TooltipInitialNetFreeBalance { get { return GetStringInternal("TooltipInitialNetFreeBalance"); } }

		public string TooltipInitialMarginImpactBuy { get { return GetStringInternal("TooltipInitialMarginImpactBuy"); } }
		public string TooltipInitialMarginImpactSell { get { return GetStringInternal("TooltipInitialMarginImpactSell"); } }
		public string TooltipMaintenanceMarginImpactBuy { get { return GetStringInternal("TooltipMaintenanceMarginImpactBuy"); } }
		public string TooltipMaintenanceMarginImpactSell { get { return GetStringInternal("TooltipMaintenanceMarginImpactSell"); } }

		public string MarginBasedOnMarketPrice { get { return GetStringInternal("MarginBasedOnMarketPrice"); } }

		public string WhatIndexCaption { get { return GetStringInternal("WhatIndexCaption"); } }
		public string WhatIndexPrompt { get { return GetStringInternal("WhatIndexPrompt"); } }
		public string ClientStationEditAmountStrategySingle { get { return GetStringInternal("ClientStationEditAmountStrategySingle"); } }
		public string ClientStationEditAmountStrategyDed { get { return GetStringInternal("ClientStationEditAmountStrategyDed"); } }
	}
}
