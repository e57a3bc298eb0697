namespace Dalneza.FrontEnd.ClientStation.Resources.Shell
{
    internal sealed class Strings
        : ResourceStrings
    {

        internal static string ShellErrorFullTrustRequired
        {
            get
            {
                return GetStringInternal("ShellErrorFullTrustRequired");
            }
        }
        internal static string DotNetActionAdmin2
        {
            get
            {
                return GetStringInternal("DotNetActionAdmin2");
            }
        }
        internal static string DotNetActionUser1
        {
            get
            {
                return GetStringInternal("DotNetActionUser1");
            }
        }
        internal static string DotNetBodyAdmin1
        {
            get
            {
                return GetStringInternal("DotNetBodyAdmin1");
            }
        }
        internal static string DotNetBodyExtraAdmin
        {
            get
            {
                return GetStringInternal("DotNetBodyExtraAdmin");
            }
        }
        internal static string DotNetBodyUser1
        {
            get
            {
                return GetStringInternal("DotNetBodyUser1");
            }
        }
        internal static string DotNetDayCount1
        {
            get
            {
                return GetStringInternal("DotNetDayCount1");
            }
        }
        internal static string DotNet462NotSupported
        {
            get
            {
                return GetStringInternal("DotNet462NotSupported");
            }
        }
        internal static string DotNetDownloading
        {
            get
            {
                return GetStringInternal("DotNetDownloading");
            }
        }
        internal static string DotNetGettingFromMicrosoftUpdate1
        {
            get
            {
                return GetStringInternal("DotNetGettingFromMicrosoftUpdate1");
            }
        }
        internal static string DotNetHeader
        {
            get
            {
                return GetStringInternal("DotNetHeader");
            }
        }
        internal static string DotNetInstalling
        {
            get
            {
                return GetStringInternal("DotNetInstalling");
            }
        }
        internal static string DotNetSeriousActionAdmin2
        {
            get
            {
                return GetStringInternal("DotNetSeriousActionAdmin2");
            }
        }
        internal static string DotNetSeriousActionUser1
        {
            get
            {
                return GetStringInternal("DotNetSeriousActionUser1");
            }
        }
        internal static string DotNetSeriousGettingFromMicrosoftUpdate1
        {
            get
            {
                return GetStringInternal("DotNetSeriousGettingFromMicrosoftUpdate1");
            }
        }
        internal static string DotNetSeriousHeader
        {
            get
            {
                return GetStringInternal("DotNetSeriousHeader");
            }
        }
        internal static string DotNetSuccessfullyInstalled
        {
            get
            {
                return GetStringInternal("DotNetSuccessfullyInstalled");
            }
        }
        internal static string DotNetUnsuccessfullyInstalled
        {
            get
            {
                return GetStringInternal("DotNetUnsuccessfullyInstalled");
            }
        }
        internal static string DotNetDownloadFailed
        {
            get
            {
                return GetStringInternal("DotNetDownloadFailed");
            }
        }
        internal static string DotNetMicrosoftDownloadLink
        {
            get
            {
                return GetStringInternal("DotNetMicrosoftDownloadLink");
            }
        }
        internal static string AutomaticallyLogout1
        {
            get
            {
                return GetStringInternal("AutomaticallyLogout1");
            }
        }
        internal static string LastLoginTime1
        {
            get
            {
                return GetStringInternal("LastLoginTime1");
            }
        }
        internal static string LastLoginTime2
        {
            get
            {
                return GetStringInternal("LastLoginTime2");
            }
        }
        internal static string ErrorFailedToCreateConnection1
        {
            get
            {
                return GetStringInternal("ErrorFailedToCreateConnection1");
            }
        }
        internal static string ErrorMessageBoxCaption
        {
            get
            {
                return GetStringInternal("ErrorMessageBoxCaption");
            }
        }
        internal static string SystemMenuFile
        {
            get
            {
                return GetStringInternal("SystemMenuFile");
            }
        }
        internal static string SystemMenuTrading
        {
            get
            {
                return GetStringInternal("SystemMenuTrading");
            }
        }
        internal static string SystemMenuView
        {
            get
            {
                return GetStringInternal("SystemMenuView");
            }
        }
        internal static string SystemMenuTools
        {
            get
            {
                return GetStringInternal("SystemMenuTools");
            }
        }
        internal static string SystemMenuModule
        {
            get
            {
                return GetStringInternal("SystemMenuModule");
            }
        }
        internal static string SystemMenuHelp
        {
            get
            {
                return GetStringInternal("SystemMenuHelp");
            }
        }
        internal static string Appropriate
        {
            get
            {
                return GetStringInternal("Appropriate");
            }
        }
        internal static string NotAppropriate
        {
            get
            {
                return GetStringInternal("NotAppropriate");
            }
        }
        internal static string SystemMenuFileNew
        {
            get
            {
                return GetStringInternal("SystemMenuFileNew");
            }
        }
        internal static string SystemMenuFileNewEmptyWorkspace
        {
            get
            {
                return GetStringInternal("SystemMenuFileNewEmptyWorkspace");
            }
        }
        internal static string SystemMenuFileOpen
        {
            get
            {
                return GetStringInternal("SystemMenuFileOpen");
            }
        }
        internal static string SystemMenuFileSave
        {
            get
            {
                return GetStringInternal("SystemMenuFileSave");
            }
        }
        internal static string SystemMenuFileSaveAs
        {
            get
            {
                return GetStringInternal("SystemMenuFileSaveAs");
            }
        }
        internal static string SystemMenuFilePrint
        {
            get
            {
                return GetStringInternal("SystemMenuFilePrint");
            }
        }
        internal static string SystemMenuFilePrintPreview
        {
            get
            {
                return GetStringInternal("SystemMenuFilePrintPreview");
            }
        }
        internal static string SystemMenuFileLogin
        {
            get
            {
                return GetStringInternal("SystemMenuFileLogin");
            }
        }
        internal static string SystemMenuFileLogout
        {
            get
            {
                return GetStringInternal("SystemMenuFileLogout");
            }
        }
        internal static string SystemMenuFileExit
        {
            get
            {
                return GetStringInternal("SystemMenuFileExit");
            }
        }
        internal static string SystemMenuFileProperties
        {
            get
            {
                return GetStringInternal("SystemMenuFileProperties");
            }
        }
        internal static string SystemMenuViewAdd
        {
            get
            {
                return GetStringInternal("SystemMenuViewAdd");
            }
        }
        internal static string SystemMenuViewClone
        {
            get
            {
                return GetStringInternal("SystemMenuViewClone");
            }
        }
        internal static string SystemMenuViewDelete
        {
            get
            {
                return GetStringInternal("SystemMenuViewDelete");
            }
        }
        internal static string SystemMenuViewTradeConfirmations
        {
            get
            {
                return GetStringInternal("SystemMenuViewTradeConfirmations");
            }
        }
        internal static string SystemMenuToolsEnableTrading
        {
            get
            {
                return GetStringInternal("SystemMenuToolsEnableTrading");
            }
        }
        internal static string SystemMenuToolsDisableTrading
        {
            get
            {
                return GetStringInternal("SystemMenuToolsDisableTrading");
            }
        }
        internal static string SystemMenuViewProperties
        {
            get
            {
                return GetStringInternal("SystemMenuViewProperties");
            }
        }
        internal static string SystemMenuToolsTradeSettings
        {
            get
            {
                return GetStringInternal("SystemMenuToolsTradeSettings");
            }
        }
        internal static string SystemMenuToolsEnableNonTradableInstruments
        {
            get
            {
                return GetStringInternal("SystemMenuToolsEnableNonTradableInstruments");
            }
        }
        internal static string SystemMenuToolsOption
        {
            get
            {
                return GetStringInternal("SystemMenuToolsOption");
            }
        }
        internal static string SystemMenuToolsKeybindings
        {
            get
            {
                return GetStringInternal("SystemMenuToolsKeybindings");
            }
        }
        internal static string SystemMenuChangePassword
        {
            get
            {
                return GetStringInternal("SystemMenuChangePassword");
            }
        }
        internal static string SystemMenuHelpAbout1
        {
            get
            {
                return GetStringInternal("SystemMenuHelpAbout1");
            }
        }
        internal static string SystemMenuPlatform
        {
            get
            {
                return GetStringInternal("SystemMenuPlatform");
            }
        }
        internal static string SystemActionToggleModuleFullScreen
        {
            get
            {
                return GetStringInternal("SystemActionToggleModuleFullScreen");
            }
        }
        internal static string AutoTemplateDefault
        {
            get
            {
                return GetStringInternal("AutoTemplateDefault");
            }
        }
        internal static string AutoTemplateEmpty
        {
            get
            {
                return GetStringInternal("AutoTemplateEmpty");
            }
        }
        internal static string AutoTemplateLanguage
        {
            get
            {
                return GetStringInternal("AutoTemplateLanguage");
            }
        }
        internal static string AutoTemplateResolution
        {
            get
            {
                return GetStringInternal("AutoTemplateResolution");
            }
        }
        internal static string ViewNewView
        {
            get
            {
                return GetStringInternal("ViewNewView");
            }
        }
        internal static string ViewCloneView1
        {
            get
            {
                return GetStringInternal("ViewCloneView1");
            }
        }
        internal static string ViewMaximumViewsReached1
        {
            get
            {
                return GetStringInternal("ViewMaximumViewsReached1");
            }
        }
        internal static string ViewErrorInitializeModule
        {
            get
            {
                return GetStringInternal("ViewErrorInitializeModule");
            }
        }

        internal static string LoginFailedIllegalLoginOrPassword
        {
            get
            {
                return GetStringInternal("LoginFailedIllegalLoginOrPassword");
            }
        }
        internal static string LoginFailedSessionKeyMismatch1
        {
            get
            {
                return GetStringInternal("LoginFailedSessionKeyMismatch1");
            }
        }
        internal static string LoginFailedUserAlreadyLoggedIn1
        {
            get
            {
                return GetStringInternal("LoginFailedUserAlreadyLoggedIn1");
            }
        }
        internal static string ReLoginFailedUserAlreadyLoggedIn1
        {
            get
            {
                return GetStringInternal("ReLoginFailedUserAlreadyLoggedIn1");
            }
        }
        internal static string LoginKMOnlyGenKey
        {
            get
            {
                return GetStringInternal("LoginKMOnlyGenKey");
            }
        }
        internal static string LoginKMOnlyKeyNotAuth1
        {
            get
            {
                return GetStringInternal("LoginKMOnlyKeyNotAuth1");
            }
        }
        internal static string LoginFailedLockedOut1
        {
            get
            {
                return GetStringInternal("LoginFailedLockedOut1");
            }
        }
        internal static string LoginKMOnlyImportKey1
        {
            get
            {
                return GetStringInternal("LoginKMOnlyImportKey1");
            }
        }
        internal static string LoginTrialExpired1
        {
            get
            {
                return GetStringInternal("LoginTrialExpired1");
            }
        }
        internal static string LoginKeyManagementError
        {
            get
            {
                return GetStringInternal("LoginKeyManagementError");
            }
        }
        internal static string LoginLastLoginAttemptUnsuccessfully
        {
            get
            {
                return GetStringInternal("LoginLastLoginAttemptUnsuccessfully");
            }
        }

        internal static string OptionsDefaultSettingsPageLoadError
        {
            get
            {
                return GetStringInternal("OptionsDefaultSettingsPageLoadError");
            }
        }
        internal static string OptionsKeyRestored
        {
            get
            {
                return GetStringInternal("OptionsKeyRestored");
            }
        }
        internal static string OptionsKeyGenAsk1
        {
            get
            {
                return GetStringInternal("OptionsKeyGenAsk1");
            }
        }
        internal static string OptionsKeyGenerated1
        {
            get
            {
                return GetStringInternal("OptionsKeyGenerated1");
            }
        }
        internal static string OptionsKeySaved
        {
            get
            {
                return GetStringInternal("OptionsKeySaved");
            }
        }
        internal static string OptionsKeyDeleted
        {
            get
            {
                return GetStringInternal("OptionsKeyDeleted");
            }
        }
        internal static string OptionsKeyGenerateError
        {
            get
            {
                return GetStringInternal("OptionsKeyGenerateError");
            }
        }
        internal static string OptionsKeyDelAsk
        {
            get
            {
                return GetStringInternal("OptionsKeyDelAsk");
            }
        }
        internal static string OptionsKeyDeleteError
        {
            get
            {
                return GetStringInternal("OptionsKeyDeleteError");
            }
        }
        internal static string OptionsKeySaveError
        {
            get
            {
                return GetStringInternal("OptionsKeySaveError");
            }
        }
        internal static string OptionsKeyRestoreErrorCheckFile
        {
            get
            {
                return GetStringInternal("OptionsKeyRestoreErrorCheckFile");
            }
        }
        internal static string OptionsKeyRestoreErrorPassword
        {
            get
            {
                return GetStringInternal("OptionsKeyRestoreErrorPassword");
            }
        }
        internal static string OptionsKeyRestoreErrorWeakKey
        {
            get
            {
                return GetStringInternal("OptionsKeyRestoreErrorWeakKey");
            }
        }
        internal static string OptionsKeyRestoreEnterPassword
        {
            get
            {
                return GetStringInternal("OptionsKeyRestoreEnterPassword");
            }
        }
        internal static string OptionsKeyLoadHeader
        {
            get
            {
                return GetStringInternal("OptionsKeyLoadHeader");
            }
        }
        internal static string OptionsKeySaveHeader
        {
            get
            {
                return GetStringInternal("OptionsKeySaveHeader");
            }
        }
        internal static string OptionsAskSave
        {
            get
            {
                return GetStringInternal("OptionsAskSave");
            }
        }
        internal static string OptionsSavingCommunicationSettings
        {
            get
            {
                return GetStringInternal("OptionsSavingCommunicationSettings");
            }
        }
        internal static string OptionsMustChangePassword
        {
            get
            {
                return GetStringInternal("OptionsMustChangePassword");
            }
        }
        internal static string OptionsChangePasswordCompleted
        {
            get
            {
                return GetStringInternal("OptionsChangePasswordCompleted");
            }
        }
        internal static string OptionsChangePasswordErrorNewMustDiffer
        {
            get
            {
                return GetStringInternal("OptionsChangePasswordErrorNewMustDiffer");
            }
        }
        internal static string OptionsChangePasswordErrorNotConfirmed
        {
            get
            {
                return GetStringInternal("OptionsChangePasswordErrorNotConfirmed");
            }
        }
        internal static string OptionsChangePasswordOldIncorrect
        {
            get
            {
                return GetStringInternal("OptionsChangePasswordOldIncorrect");
            }
        }
        internal static string OptionsChangePasswordRecommendedLength1
        {
            get
            {
                return GetStringInternal("OptionsChangePasswordRecommendedLength1");
            }
        }
        internal static string OptionsTextSizeLargest
        {
            get
            {
                return GetStringInternal("OptionsTextSizeLargest");
            }
        }
        internal static string OptionsTextSizeLarger
        {
            get
            {
                return GetStringInternal("OptionsTextSizeLarger");
            }
        }
        internal static string OptionsTextSizeMedium
        {
            get
            {
                return GetStringInternal("OptionsTextSizeMedium");
            }
        }
        internal static string OptionsTextSizeSmaller
        {
            get
            {
                return GetStringInternal("OptionsTextSizeSmaller");
            }
        }
        internal static string OptionsTextSizeSmallest
        {
            get
            {
                return GetStringInternal("OptionsTextSizeSmallest");
            }
        }
        internal static string CaptionUnavailableSymbol
        {
            get
            {
                return GetStringInternal("CaptionUnavailableSymbol");
            }
        }
        internal static string OptionsAnimationNone
        {
            get
            {
                return GetStringInternal("OptionsAnimationNone");
            }
        }
        internal static string OptionsAnimationFlashing
        {
            get
            {
                return GetStringInternal("OptionsAnimationFlashing");
            }
        }
        internal static string OptionsSafetyQuickTradeNone
        {
            get
            {
                return GetStringInternal("OptionsSafetyQuickTradeNone");
            }
        }
        internal static string OptionsSafetyQuickTradeEnable
        {
            get
            {
                return GetStringInternal("OptionsSafetyQuickTradeEnable");
            }
        }
        internal static string OptionsSafetyOrdersNone
        {
            get
            {
                return GetStringInternal("OptionsSafetyOrdersNone");
            }
        }
        internal static string OptionsSafetyOrdersApprove
        {
            get
            {
                return GetStringInternal("OptionsSafetyOrdersApprove");
            }
        }
        internal static string OptionsSafetyOrdersEnable
        {
            get
            {
                return GetStringInternal("OptionsSafetyOrdersEnable");
            }
        }
        internal static string ProxySettingsFormCaption1
        {
            get
            {
                return GetStringInternal("ProxySettingsFormCaption1");
            }
        }
        internal static string OptionsFormCurrentAutoDetectTooltip4
        {
            get
            {
                return GetStringInternal("OptionsFormCurrentAutoDetectTooltip4");
            }
        }
        internal static string StatusConnectedTip
        {
            get
            {
                return GetStringInternal("StatusConnectedTip");
            }
        }
        internal static string StatusDisconnectedTip
        {
            get
            {
                return GetStringInternal("StatusDisconnectedTip");
            }
        }
        internal static string StatusEncryptedTip
        {
            get
            {
                return GetStringInternal("StatusEncryptedTip");
            }
        }
        internal static string StatusNotEncryptedTip
        {
            get
            {
                return GetStringInternal("StatusNotEncryptedTip");
            }
        }
        internal static string StatusLiveServerTip
        {
            get
            {
                return GetStringInternal("StatusLiveServerTip");
            }
        }
        internal static string StatusSimulationServerTip
        {
            get
            {
                return GetStringInternal("StatusSimulationServerTip");
            }
        }
        internal static string StatusNoServer
        {
            get
            {
                return GetStringInternal("StatusNoServer");
            }
        }
        internal static string StatusNoServerTip
        {
            get
            {
                return GetStringInternal("StatusNoServerTip");
            }
        }
        internal static string StatusKeyManagement
        {
            get
            {
                return GetStringInternal("StatusKeyManagement");
            }
        }
        internal static string StatusKeyManagementTip
        {
            get
            {
                return GetStringInternal("StatusKeyManagementTip");
            }
        }
        internal static string StatusLoginProgressTip
        {
            get
            {
                return GetStringInternal("StatusLoginProgressTip");
            }
        }
        internal static string StatusTradeConfirmationTip
        {
            get
            {
                return GetStringInternal("StatusTradeConfirmationTip");
            }
        }
        internal static string StatusConnectedToServer
        {
            get
            {
                return GetStringInternal("StatusConnectedToServer");
            }
        }
        internal static string StatusConnectedToServerTip
        {
            get
            {
                return GetStringInternal("StatusConnectedToServerTip");
            }
        }
        internal static string StatusConnecting
        {
            get
            {
                return GetStringInternal("StatusConnecting");
            }
        }
        internal static string StatusReconnecting
        {
            get
            {
                return GetStringInternal("StatusReconnecting");
            }
        }
        internal static string StatusLoginInProgress
        {
            get
            {
                return GetStringInternal("StatusLoginInProgress");
            }
        }
        internal static string StatusReconnected
        {
            get
            {
                return GetStringInternal("StatusReconnected");
            }
        }
        internal static string StatusBypassWorkspaceLoad
        {
            get
            {
                return GetStringInternal("StatusBypassWorkspaceLoad");
            }
        }
        internal static string StatusLoadingWorkspace
        {
            get
            {
                return GetStringInternal("StatusLoadingWorkspace");
            }
        }
        internal static string StatusClosingWorkspace
        {
            get
            {
                return GetStringInternal("StatusClosingWorkspace");
            }
        }
        internal static string StatusLoadingWebModulesToLaunchFirst
        {
            get
            {
                return GetStringInternal("StatusLoadingWebModulesToLaunchFirst");
            }
        }
        internal static string StatusApplicationUpdate
        {
            get
            {
                return GetStringInternal("StatusApplicationUpdate");
            }
        }
        internal static string StatusBuildingInstrumentCache
        {
            get
            {
                return GetStringInternal("StatusBuildingInstrumentCache");
            }
        }
        internal static string ErrorConnecting
        {
            get
            {
                return GetStringInternal("ErrorConnecting");
            }
        }
        internal static string ErrorNoMoreReconnect
        {
            get
            {
                return GetStringInternal("ErrorNoMoreReconnect");
            }
        }
        internal static string ChangeConnectionSettings
        {
            get
            {
                return GetStringInternal("ChangeConnectionSettings");
            }
        }
        internal static string AmountDataDeleteAll
        {
            get
            {
                return GetStringInternal("AmountDataDeleteAll");
            }
        }
        internal static string AmountDataDeleteAllSuccess
        {
            get
            {
                return GetStringInternal("AmountDataDeleteAllSuccess");
            }
        }
        internal static string ShellErrorHelpInavailable
        {
            get
            {
                return GetStringInternal("ShellErrorHelpInavailable");
            }
        }
        internal static string ForcingUpdateInfoText2
        {
            get
            {
                return GetStringInternal("ForcingUpdateInfoText2");
            }
        }
        internal static string GentleUpdateInfoText1
        {
            get
            {
                return GetStringInternal("GentleUpdateInfoText1");
            }
        }
        internal static string GentleUpdateInfoText2
        {
            get
            {
                return GetStringInternal("GentleUpdateInfoText2");
            }
        }
        internal static string ReleaseNoteHeading
        {
            get
            {
                return GetStringInternal("ReleaseNoteHeading");
            }
        }
        internal static string NewUpdateModuleDownloadError
        {
            get
            {
                return GetStringInternal("NewUpdateModuleDownloadError");
            }
        }
        internal static string NewUpdateModuleHeaderText
        {
            get
            {
                return GetStringInternal("NewUpdateModuleHeaderText");
            }
        }
        internal static string NewUpdateModuleNew
        {
            get
            {
                return GetStringInternal("NewUpdateModuleNew");
            }
        }
        internal static string NewUpdateModuleUpgrade
        {
            get
            {
                return GetStringInternal("NewUpdateModuleUpgrade");
            }
        }
        internal static string NewUpdateModuleRequireRestart
        {
            get
            {
                return GetStringInternal("NewUpdateModuleRequireRestart");
            }
        }
        internal static string NewUpdateModuleMissing
        {
            get
            {
                return GetStringInternal("NewUpdateModuleMissing");
            }
        }
        internal static string NewUpdateResourceMissing
        {
            get
            {
                return GetStringInternal("NewUpdateResourceMissing");
            }
        }
        internal static string NewUpdateResourceUpgrade
        {
            get
            {
                return GetStringInternal("NewUpdateResourceUpgrade");
            }
        }
        internal static string NewUpdateErrorDownloading
        {
            get
            {
                return GetStringInternal("NewUpdateErrorDownloading");
            }
        }
        internal static string NewUpdateStatusDownloading1
        {
            get
            {
                return GetStringInternal("NewUpdateStatusDownloading1");
            }
        }
        internal static string NewUpdateStatusInstalling
        {
            get
            {
                return GetStringInternal("NewUpdateStatusInstalling");
            }
        }
        internal static string NewUpdateStatusComplete
        {
            get
            {
                return GetStringInternal("NewUpdateStatusComplete");
            }
        }
        internal static string NewUpdateStatusCompleteAndRestart
        {
            get
            {
                return GetStringInternal("NewUpdateStatusCompleteAndRestart");
            }
        }
        internal static string NewUpdateStatusFailed
        {
            get
            {
                return GetStringInternal("NewUpdateStatusFailed");
            }
        }
        internal static string NewUpdateStatusCancelled
        {
            get
            {
                return GetStringInternal("NewUpdateStatusCancelled");
            }
        }
        internal static string NewUpdateErrorWrongVersion2
        {
            get
            {
                return GetStringInternal("NewUpdateErrorWrongVersion2");
            }
        }
        internal static string AddCustomEnvironment
        {
            get
            {
                return GetStringInternal("AddCustomEnvironment");
            }
        }
        internal static string HostNameHint1
        {
            get
            {
                return GetStringInternal("HostNameHint1");
            }
        }
        internal static string ChangePasswordFailed1
        {
            get
            {
                return GetStringInternal("ChangePasswordFailed1");
            }
        }
        internal static string PasswordLengthRecommendation1
        {
            get
            {
                return GetStringInternal("PasswordLengthRecommendation1");
            }
        }
        internal static string ErrorPasswordTooShort1
        {
            get
            {
                return GetStringInternal("ErrorPasswordTooShort1");
            }
        }
        internal static string ErrorPasswordTooLong1
        {
            get
            {
                return GetStringInternal("ErrorPasswordTooLong1");
            }
        }
        internal static string ErrorPasswordMustContainAlpha
        {
            get
            {
                return GetStringInternal("ErrorPasswordMustContainAlpha");
            }
        }
        internal static string ErrorPasswordMustContainNumeric
        {
            get
            {
                return GetStringInternal("ErrorPasswordMustContainNumeric");
            }
        }
        internal static string ErrorPasswordMustContainSpecial
        {
            get
            {
                return GetStringInternal("ErrorPasswordMustContainSpecial");
            }
        }
        internal static string ContextMenuAutoHide
        {
            get
            {
                return GetStringInternal("ContextMenuAutoHide");
            }
        }
        internal static string ContextMenuAlwaysFloat
        {
            get
            {
                return GetStringInternal("ContextMenuAlwaysFloat");
            }
        }
        internal static string ContextMenuModule
        {
            get
            {
                return GetStringInternal("ContextMenuModule");
            }
        }
        internal static string ContextMenuPanel
        {
            get
            {
                return GetStringInternal("ContextMenuPanel");
            }
        }
        internal static string ContextMenuCloseAll
        {
            get
            {
                return GetStringInternal("ContextMenuCloseAll");
            }
        }
        internal static string ContextMenuNoModule
        {
            get
            {
                return GetStringInternal("ContextMenuNoModule");
            }
        }
        internal static string ContextMenuChangeTitle
        {
            get
            {
                return GetStringInternal("ContextMenuChangeTitle");
            }
        }
        internal static string ContextMenuMinimizeWithApplication
        {
            get
            {
                return GetStringInternal("ContextMenuMinimizeWithApplication");
            }
        }
        internal static string DefaultFilename
        {
            get
            {
                return GetStringInternal("DefaultFilename");
            }
        }
        internal static string WorkSpaceErrorLoading
        {
            get
            {
                return GetStringInternal("WorkSpaceErrorLoading");
            }
        }
        internal static string WorkSpaceErrorSaving
        {
            get
            {
                return GetStringInternal("WorkSpaceErrorSaving");
            }
        }
        internal static string WorkspaceErrorNotFound1
        {
            get
            {
                return GetStringInternal("WorkspaceErrorNotFound1");
            }
        }
        internal static string WorkspaceErrorCopyingView
        {
            get
            {
                return GetStringInternal("WorkspaceErrorCopyingView");
            }
        }
        internal static string Workspace
        {
            get
            {
                return GetStringInternal("Workspace");
            }
        }
        internal static string StaticWorkspaceTemplate
        {
            get
            {
                return GetStringInternal("StaticWorkspaceTemplate");
            }
        }
        internal static string DynamicWorkspaceTemplate
        {
            get
            {
                return GetStringInternal("DynamicWorkspaceTemplate");
            }
        }
        internal static string WorkspaceFailedBackup1
        {
            get
            {
                return GetStringInternal("WorkspaceFailedBackup1");
            }
        }

        internal static string WorkspaceFailedSave1
        {
            get
            {
                return GetStringInternal("WorkspaceFailedSave1");
            }
        }

        internal static string WorkspaceFailedRestore1
        {
            get
            {
                return GetStringInternal("WorkspaceFailedSave1");
            }
        }
        internal static string ErrorLoggingIn
        {
            get
            {
                return GetStringInternal("ErrorLoggingIn");
            }
        }
        internal static string ErrorLoggingIn2
        {
            get
            {
                return GetStringInternal("ErrorLoggingIn2");
            }
        }
        internal static string ModuleLoadFailedAfterDownloadSkipped
        {
            get
            {
                return GetStringInternal("ModuleLoadFailedAfterDownloadSkipped");
            }
        }
        internal static string ErrorLoadingModuleList
        {
            get
            {
                return GetStringInternal("ErrorLoadingModuleList");
            }
        }
        internal static string ErrorWebServerLoginFailed
        {
            get
            {
                return GetStringInternal("ErrorWebServerLoginFailed");
            }
        }
        internal static string ErrorLoginByNonConfiguredPartnerClient
        {
            get
            {
                return GetStringInternal("ErrorLoginByNonConfiguredPartnerClient");
            }
        }
        internal static string ClientResponseModuleNotFound
        {
            get
            {
                return GetStringInternal("ClientResponseModuleNotFound");
            }
        }
        internal static string ErrorFindingClientResponseModuleContactSupport1
        {
            get
            {
                return GetStringInternal("ErrorFindingClientResponseModuleContactSupport1");
            }
        }
        internal static string ClientResponseWebPageFailedToLoad1
        {
            get
            {
                return GetStringInternal("ClientResponseWebPageFailedToLoad1");
            }
        }
        internal static string ErrorLoadingClientResponseWebPage1
        {
            get
            {
                return GetStringInternal("ErrorLoadingClientResponseWebPage1");
            }
        }
        internal static string ModalWebPageFailedToLoad1
        {
            get
            {
                return GetStringInternal("ModalWebPageFailedToLoad1");
            }
        }
        internal static string SilentDownloadAskRetry
        {
            get
            {
                return GetStringInternal("SilentDownloadAskRetry");
            }
        }
        internal static string SilentDownloadUserCancel
        {
            get
            {
                return GetStringInternal("SilentDownloadUserCancel");
            }
        }
        internal static string ShellErrorCopyingView
        {
            get
            {
                return GetStringInternal("ShellErrorCopyingView");
            }
        }
        internal static string ShellErrorProcessingWorkspaceModules
        {
            get
            {
                return GetStringInternal("ShellErrorProcessingWorkspaceModules");
            }
        }
        internal static string ShellUnhandledException
        {
            get
            {
                return GetStringInternal("ShellUnhandledException");
            }
        }
        internal static string ShellFailedToOpenLogFile
        {
            get
            {
                return GetStringInternal("ShellFailedToOpenLogFile");
            }
        }
        internal static string ShellWeakKey
        {
            get
            {
                return GetStringInternal("ShellWeakKey");
            }
        }
        internal static string ShellWarnUpgradeKey1
        {
            get
            {
                return GetStringInternal("ShellWarnUpgradeKey1");
            }
        }

        internal static string TradeRegionSelectionAny
        {
            get
            {
                return GetStringInternal("TradeRegionSelectionAny");
            }
        }

        internal static string TradeRegionSelectionUnknown
        {
            get
            {
                return GetStringInternal("TradeRegionSelectionUnknown");
            }
        }

        internal static string MessageDisconnectAdminRequest2
        {
            get
            {
                return GetStringInternal("MessageDisconnectAdminRequest2");
            }
        }

        internal static string MessageDisconnectLoggedInElsewhere1
        {
            get
            {
                return GetStringInternal("MessageDisconnectLoggedInElsewhere1");
            }
        }

        internal static string MessageDisconnectClientDeactivated1
        {
            get
            {
                return GetStringInternal("MessageDisconnectClientDeactivated1");
            }
        }

        internal static string MessageLoginForcedDisconnect
        {
            get
            {
                return GetStringInternal("MessageLoginForcedDisconnect");
            }
        }
        internal static string InstrumentCacheFailedToBuild
        {
            get
            {
                return GetStringInternal("InstrumentCacheFailedToBuild");
            }
        }
        internal static string InstrumentCacheFailedContactSupport1
        {
            get
            {
                return GetStringInternal("InstrumentCacheFailedContactSupport1");
            }
        }
        internal static string InstrumentCacheHadProblems
        {
            get
            {
                return GetStringInternal("InstrumentCacheHadProblems");
            }
        }
        internal static string ErrorInputViewIDNumber
        {
            get
            {
                return GetStringInternal("ErrorInputViewIDNumber");
            }
        }
        internal static string ErrorInputViewIDUnique
        {
            get
            {
                return GetStringInternal("ErrorInputViewIDUnique");
            }
        }
        internal static string ErrorInputVersionNumber
        {
            get
            {
                return GetStringInternal("ErrorInputVersionNumber");
            }
        }
        internal static string ErrorKeybindingAlreadyAssigned
        {
            get
            {
                return GetStringInternal("ErrorKeybindingAlreadyAssigned");
            }
        }
        internal static string ErrorKeybindingReservedForSystemAction
        {
            get
            {
                return GetStringInternal("ErrorKeybindingReservedForSystemAction");
            }
        }
        internal static string ErrorKeybindingReservedForChartAction
        {
            get
            {
                return GetStringInternal("ErrorKeybindingReservedForChartAction");
            }
        }
        internal static string ErrorKeybindingInvalid
        {
            get
            {
                return GetStringInternal("ErrorKeybindingInvalid");
            }
        }
        internal static string ErrorKeybindingIncompletePressAnotherKey
        {
            get
            {
                return GetStringInternal("ErrorKeybindingIncompletePressAnotherKey");
            }
        }
        internal static string ErrorKeybindingLoadFailed
        {
            get
            {
                return GetStringInternal("ErrorKeybindingLoadFailed");
            }
        }
        internal static string ErrorKeybindingTradingKeysLoadFailed
        {
            get
            {
                return GetStringInternal("ErrorKeybindingTradingKeysLoadFailed");
            }
        }
        internal static string ErrorKeybindingTradingActionOnNonTradingKey
        {
            get
            {
                return GetStringInternal("ErrorKeybindingTradingActionOnNonTradingKey");
            }
        }
        internal static string ErrorKeybindingDisclaimerLoadFailed
        {
            get
            {
                return GetStringInternal("ErrorKeybindingDisclaimerLoadFailed");
            }
        }
        internal static string ErrorKeyBindingAccountIsUnavailable1
        {
            get
            {
                return GetStringInternal("ErrorKeyBindingAccountIsUnavailable1");
            }
        }
        internal static string ErrorKeyBindingInstrumentIsUnavailable
        {
            get
            {
                return GetStringInternal("ErrorKeyBindingInstrumentIsUnavailable");
            }
        }
        internal static string KeybindingTypeSystem
        {
            get
            {
                return GetStringInternal("KeybindingTypeSystem");
            }
        }
        internal static string KeybindingTypeLaunchModule
        {
            get
            {
                return GetStringInternal("KeybindingTypeLaunchModule");
            }
        }
        internal static string KeybindingTypeTrading
        {
            get
            {
                return GetStringInternal("KeybindingTypeTrading");
            }
        }
        internal static string KeybindingUnavailableAction
        {
            get
            {
                return GetStringInternal("KeybindingUnavailableAction");
            }
        }
        internal static string KeybindingSomeUnsavedActions
        {
            get
            {
                return GetStringInternal("KeybindingSomeUnsavedActions");
            }
        }
        internal static string KeybindingEnableDisableTrading
        {
            get
            {
                return GetStringInternal("KeybindingEnableDisableTrading");
            }
        }
        internal static string KeybindingShowHideNonTradableInstruments
        {
            get
            {
                return GetStringInternal("KeybindingShowHideNonTradableInstruments");
            }
        }
        internal static string KeybindingExpandCollapseRibbon
        {
            get
            {
                return GetStringInternal("KeybindingExpandCollapseRibbon");
            }
        }
        internal static string KeybindingKeyAssignmentCollision1
        {
            get
            {
                return GetStringInternal("KeybindingKeyAssignmentCollision1");
            }
        }
        internal static string KeybindingFullName2
        {
            get
            {
                return GetStringInternal("KeybindingFullName2");
            }
        }
        internal static string ErrorFailedToLoadTradingKeyboard
        {
            get
            {
                return GetStringInternal("ErrorFailedToLoadTradingKeyboard");
            }
        }
        internal static string ErrorFailedToConnectToTradingKeyboard
        {
            get
            {
                return GetStringInternal("ErrorFailedToConnectToTradingKeyboard");
            }
        }
        internal static string ErrorTradingKeyboardDisconnected
        {
            get
            {
                return GetStringInternal("ErrorTradingKeyboardDisconnected");
            }
        }
        internal static string UrlNotificationHeading
        {
            get
            {
                return GetStringInternal("UrlNotificationHeading");
            }
        }

        internal static string TradingKeyOne
        {
            get
            {
                return GetStringInternal("TradingKeyOne");
            }
        }
        internal static string TradingKeyTwo
        {
            get
            {
                return GetStringInternal("TradingKeyTwo");
            }
        }
        internal static string TradingKeyThree
        {
            get
            {
                return GetStringInternal("TradingKeyThree");
            }
        }
        internal static string TradingKeyFour
        {
            get
            {
                return GetStringInternal("TradingKeyFour");
            }
        }
        internal static string TradingKeyFive
        {
            get
            {
                return GetStringInternal("TradingKeyFive");
            }
        }
        internal static string TradingKeySix
        {
            get
            {
                return GetStringInternal("TradingKeySix");
            }
        }
        internal static string TradingKeySeven
        {
            get
            {
                return GetStringInternal("TradingKeySeven");
            }
        }
        internal static string TradingKeyEight
        {
            get
            {
                return GetStringInternal("TradingKeyEight");
            }
        }
        internal static string TradingKeyNine
        {
            get
            {
                return GetStringInternal("TradingKeyNine");
            }
        }
        internal static string TradingKeyTen
        {
            get
            {
                return GetStringInternal("TradingKeyTen");
            }
        }
        internal static string TradingKeyEleven
        {
            get
            {
                return GetStringInternal("TradingKeyEleven");
            }
        }
        internal static string TradingKeyTwelve
        {
            get
            {
                return GetStringInternal("TradingKeyTwelve");
            }
        }
        internal static string TradingKeyThirteen
        {
            get
            {
                return GetStringInternal("TradingKeyThirteen");
            }
        }
        internal static string TradingKeyFourteen
        {
            get
            {
                return GetStringInternal("TradingKeyFourteen");
            }
        }
        internal static string TradingKeyFifteen
        {
            get
            {
                return GetStringInternal("TradingKeyFifteen");
            }
        }
        internal static string TradingKeySixteen
        {
            get
            {
                return GetStringInternal("TradingKeySixteen");
            }
        }
        internal static string TradingKeySeventeen
        {
            get
            {
                return GetStringInternal("TradingKeySeventeen");
            }
        }
        internal static string TradingKeyEighteen
        {
            get
            {
                return GetStringInternal("TradingKeyEighteen");
            }
        }
        internal static string TradingKeyNineteen
        {
            get
            {
                return GetStringInternal("TradingKeyNineteen");
            }
        }
        internal static string TradingKeyTwenty
        {
            get
            {
                return GetStringInternal("TradingKeyTwenty");
            }
        }
        internal static string TradingKeyTwentyone
        {
            get
            {
                return GetStringInternal("TradingKeyTwentyone");
            }
        }
        internal static string TradingKeyTwentytwo
        {
            get
            {
                return GetStringInternal("TradingKeyTwentytwo");
            }
        }
        internal static string TradingKeyTwentythree
        {
            get
            {
                return GetStringInternal("TradingKeyTwentythree");
            }
        }
        internal static string TradingKeyTwentyfour
        {
            get
            {
                return GetStringInternal("TradingKeyTwentyfour");
            }
        }
        internal static string EventMarginCall
        {
            get
            {
                return GetStringInternal("EventMarginCall");
            }
        }
        internal static string EventTradeConfirmation
        {
            get
            {
                return GetStringInternal("EventTradeConfirmation");
            }
        }
        internal static string EventPriceAlert
        {
            get
            {
                return GetStringInternal("EventPriceAlert");
            }
        }
        internal static string EventChatReceived
        {
            get
            {
                return GetStringInternal("EventChatReceived");
            }
        }
        internal static string EventBroadcastMessage
        {
            get
            {
                return GetStringInternal("EventBroadcastMessage");
            }
        }

        internal static string SoundNone
        {
            get
            {
                return GetStringInternal("SoundNone");
            }
        }
        internal static string SoundMarginCall
        {
            get
            {
                return GetStringInternal("SoundMarginCall");
            }
        }
        internal static string SoundTradeConfirmation
        {
            get
            {
                return GetStringInternal("SoundTradeConfirmation");
            }
        }
        internal static string SoundPriceAlert
        {
            get
            {
                return GetStringInternal("SoundPriceAlert");
            }
        }
        internal static string SoundChatReceived
        {
            get
            {
                return GetStringInternal("SoundChatReceived");
            }
        }
        internal static string SoundBroadcastMessage
        {
            get
            {
                return GetStringInternal("SoundBroadcastMessage");
            }
        }
        internal static string SoundAsterisk
        {
            get
            {
                return GetStringInternal("SoundAsterisk");
            }
        }
        internal static string SoundBeep
        {
            get
            {
                return GetStringInternal("SoundBeep");
            }
        }
        internal static string SoundExclamation
        {
            get
            {
                return GetStringInternal("SoundExclamation");
            }
        }
        internal static string SoundCriticalStop
        {
            get
            {
                return GetStringInternal("SoundCriticalStop");
            }
        }
        internal static string SoundQuestion
        {
            get
            {
                return GetStringInternal("SoundQuestion");
            }
        }
        internal static string FileTypeDescriptionWav
        {
            get
            {
                return GetStringInternal("FileTypeDescriptionWav");
            }
        }
        internal static string SoundOpenFileDialogTitle
        {
            get
            {
                return GetStringInternal("SoundOpenFileDialogTitle");
            }
        }
        internal static string MAPISendMailError
        {
            get
            {
                return GetStringInternal("MAPISendMailError");
            }
        }

        internal static string SaveProblemReport
        {
            get
            {
                return GetStringInternal("SaveProblemReport");
            }
        }

        internal static string ProblemReportZipError
        {
            get
            {
                return GetStringInternal("ProblemReportZipError");
            }
        }

        internal static string ZipFile
        {
            get
            {
                return GetStringInternal("ZipFile");
            }
        }

        internal static string ProblemReportSubject2
        {
            get
            {
                return GetStringInternal("ProblemReportSubject2");
            }
        }

        internal static string ProblemReportClientID
        {
            get
            {
                return GetStringInternal("ProblemReportClientID");
            }
        }

        internal static string ProblemReportReportGenerated1
        {
            get
            {
                return GetStringInternal("ProblemReportReportGenerated1");
            }
        }

        internal static string ProblemReportAdditionalInfo
        {
            get
            {
                return GetStringInternal("ProblemReportAdditionalInfo");
            }
        }

        internal static string RealTimeNettingEnabled
        {
            get
            {
                return GetStringInternal("RealTimeNettingEnabled");
            }
        }

        internal static string RealTimeNettingDisabled
        {
            get
            {
                return GetStringInternal("RealTimeNettingDisabled");
            }
        }

        internal static string WarningEnableDisableTrading5
        {
            get
            {
                return GetStringInternal("WarningEnableDisableTrading5");
            }
        }

        private Strings()
            : base(typeof(Strings))
        {
        }

        private static readonly Strings s_instance = new Strings();
        private static Strings Instance
        {
            get
            {
                return s_instance;
            }
        }

        private static string GetStringInternal(string name)
        {
            return Instance.GetStringBase(null, name);
        }
    }
}
