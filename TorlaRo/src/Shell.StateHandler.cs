/*
 * Runs the login-to-ready sequence of the main window as a flag-driven state machine over the
 * shared _state object. StateHandler loops through guarded steps, each firing only when its
 * prerequisite flags are set and its own done flag is not: client list, module list, updates,
 * instrument cache, services, web login modules, MiFID pages and risk warning, login client
 * responses, pre-trade disclaimers, and finally modules and workspace. Asynchronous steps only
 * start a request and set a Requested or Initiated flag; a later pass picks up the result. The
 * private helpers below request disclaimers, adjust partner settings, and decide whether the MiFID
 * statement or appropriateness test applies.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using ClientStation = Dalneza.FrontEnd.ClientStation.ClientStation;

using Syncfusion.Windows.Forms.Tools;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Internal;


using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.FrontEnd.ClientStation.ShellExtensions;
using Dalneza.FrontEnd.ClientStation.ShellStateHandlers;

#endregion



namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Central class that handles the client stations user interface framework,
	/// login sequence and main menu.
	/// </summary>
	internal partial class Shell : System.Windows.Forms.Form, IShellMethods, IShell
	{

#region Implementation of the root shell method StateHandler() and state handling extensions

		/// <summary>
		/// Can be called any number of times, because every step checks its own flags and only
		/// steps whose preconditions now hold do any work. A step that waits on a reply starts the
		/// request and marks it as requested. Completion is then picked up on a later call, once
		/// the matching Received or Ready flag has been set.
		/// </summary>
		protected internal void StateHandler() {
			// Repeats only while a connection exists and reports a standard login; otherwise
			// control goes straight to the status-bar and UI refresh at the end.
			while (_serverConnection != null && _serverConnection.IsLoggedInStandard) {
				/// Is Process State?
				// Tracking configuration sequence and preparation to load menu.
				if (_state.LoginCompleted && !_state.ClientListRequested && !_state.ClientListUpdateReceived) {
					// The client-information service is fetched once and kept in the field for
					// later logins.
					if (_clientInformation == null)
						_clientInformation = _services.GetService<IClientInformation>();
					// The client list is requested asynchronously, and
					// clientInformation_RefreshClients is passed as the completion callback.
					_clientInformation.RefreshClients(clientInformation_RefreshClients, false);
					// Setting the flag straight after the request stops later passes from sending
					// it again while the reply is still outstanding.
					_state.ClientListRequested = true;
				}
				// Is Load Menu State?
				if (_state.MenuStructureUpdatedReceived && _state.ModuleListUpdatedReceived && _state.ClientListUpdateReceived && !_state.ModuleListCreated) {
					// Trade confirmations stay suspended from here until the startup-tasks step
					// passes false, after modules and workspace are initialized.
					SuspendTradeConfirmations(true);
					// While login is still being processed, the status text is left unchanged.
					if (!_state.LoginBeingProcessed)
						SetStatusText(Resources.Shell.Strings.StatusApplicationUpdate);
					Cursor = Cursors.WaitCursor;
					// Needs the menu structure, module list and client list updates all received,
					// so the module and menu item lists from the connection are complete when
					// combined.
					_moduleHandler.CreateModuleList(_serverConnection.ModuleList, _serverConnection.MenuItemList, _noUpgrade);
					_state.ModuleListCreated = true;
				}
				// Is wrong partner login?
				if (_state.NonConfiguredPartnerClient) {
					// A login by a partner client that is not configured is logged out on the
					// server and locally, logged, and shown as an error. Returning ends the
					// handler without the status-bar refresh at the end.
					SetStatusText("");
					ClientStation.Log.Error(Resources.Shell.Strings.ErrorLoginByNonConfiguredPartnerClient);
					if (_serverConnection != null)
						_serverConnection.LogOut();
					Logout();
					Cursor = Cursors.Default;
					UserMessage.Error(Resources.Shell.Strings.ErrorLoginByNonConfiguredPartnerClient);
					return;
				}
                // Is Load Cloud Settings State?
                if (_state.LoginCompleted && !_state.AllCloudSettingsRequested && !_state.AllCloudSettingsReceived) {
                    // Nothing is requested here: once login completes, cloud settings count as
                    // received. This unblocks the service-launch and activation steps that test
                    // AllCloudSettingsReceived.
                    _state.AllCloudSettingsReceived = true;
                }
                // After a reconnect with changed cloud settings, the language change is raised
                // again with the current code; clearing the flag first keeps it from repeating on
                // later passes.
                if (_state.LoginCompleted && _state.AllCloudSettingsReceived && _state.LastLoginWasAReconnect && _state.CloudSettingsChanged) {
                    _state.CloudSettingsChanged = false;
                    OnLanguageChanged(new LanguageChangedEventArgs(_settings.LanguageCode));
                }
                // Is Wait For Release Notes/Application Customisation State?
                if (_state.LoginCompleted && _state.ModuleListCreated && _state.ReleaseNotesUpdatedReceived && _state.ApplicationCustomisationChangedReceived &&
					!_state.EnvironmentSwitchResetDueToNoUpdates) {
					// When no release notes need showing and no module file needs an update, the
					// environment-changed flag in the shell settings is reset.
					if (!NewUpdates.ShouldReleaseNotesBeDisplayed(_serverConnection.ReleaseNoteList, ShellSettings) && !_moduleHandler.IsFilesInNeedOfAnUpdate) {
						NewUpdates.ResetMitsEnvironmentChangedFlag(ClientStation.Shell.Settings);
					}
					// Set whether or not the reset happened, so this check runs only once per
					// login.
					_state.EnvironmentSwitchResetDueToNoUpdates = true;
				}
				// Is Process Application Updates State?
				if (_state.LoginCompleted && _state.ApplicationCustomisationChangedReceived && _state.ModuleListCreated && _state.ReleaseNotesUpdatedReceived &&
						!_state.ApplicationUpdatesCompleted && !_state.ProcessingApplicationUpdates && !_state.ShowingDisconnectInfo) {
					// ProcessingApplicationUpdates is raised before any dialog opens so the step
					// cannot start twice, for example if the handler runs again while a modal
					// dialog pumps messages. It is cleared at the end or before a restart.
					SetStatusText(Resources.Shell.Strings.StatusApplicationUpdate);
					_state.ProcessingApplicationUpdates = true;

					// New page approach (Interactive)
					if (NewUpdates.ShouldReleaseNotesBeDisplayed(_serverConnection.ReleaseNoteList, ShellSettings) || _moduleHandler.IsFilesInNeedOfAnUpdate) {
						// Interactive path: the update dialog opens when release notes should be
						// displayed or any module file needs an update.
						using (NewUpdates newUpdates = new NewUpdates(_serverConnection.ReleaseNoteList, this)) {
							SetStatusText("");
							DialogResult result = newUpdates.ShowDialog(this);
							// A skip is recorded no matter which result closed the dialog.
							if (newUpdates.UpdatesSkipped) {
								_state.ModuleUpdateSkipped = true;
							}
							// Abort returns without marking updates completed, so the sequence
							// halts. Yes refreshes and continues. Any other result restarts only
							// when the dialog asks for it; otherwise it falls to the Yes case.
							switch (result) {
								case DialogResult.Abort:
									// User clicked Abort/Close
									return;
								case DialogResult.Yes:
									// Only refresh atm.
									Refresh();
									break;
								default:
									// Only use restart when needed e.g. when Releasenote is incompatible
									if (newUpdates.RestartApplication) {
										//"Restart"
										_state.ProcessingApplicationUpdates = false;
										// The restart path logs out, forces quit and closes the
										// application; updates are never marked completed on this
										// path.
										Logout();
										_state.ForceQuit = true;
										// On Win32Windows platforms automatic restart is turned
										// off for the reason below. Elsewhere it is turned on only
										// for an OK result, so other results close without
										// restarting.
										var v = System.Environment.OSVersion;
										if (v.Platform == PlatformID.Win32Windows) {
											// If the file that needs to be replaced has been deleted
											// then RestartAutomatically will cause problems. Client truns itself off, then
											// when it is turned back on, the missing file will not be replaced, so the
											// client will not startup.
											_state.RestartAutomatically = false;
										}
										else if (result == DialogResult.OK) {
											_state.RestartAutomatically = true;
										}
										CloseApplication();
										return;
									} else {
										goto case DialogResult.Yes;
									}
							}
						}
					} else {
						// A zero id means none is stored yet, so only then is the newest release
						// note id fetched and saved; both branches log the skip.
						if (_settings.LastReleaseNoteId == 0) {
							_settings.LastReleaseNoteId = NewUpdates.GetLastReleaseNoteId(_serverConnection);
							ClientStation.Log.Info("Shell.StateHandler - Download skipped.");
						} else {
							// Not necessary to store it again, since it has been stored before
							ClientStation.Log.Info("Shell.StateHandler - Download skipped.");
						}
					}

					// Clears the status text even when the dialog branch already cleared it, since
					// the non-interactive branch does not.
					SetStatusText("");

					// Silent downloads (automatic download and install steps without user interaction).
					if (_moduleHandler.IsFilesInNeedOfASilentUpdate) {
						// Allow retry on user request.
						bool retryRequested;
						// Silent update loop. Abort in the download dialog or the retry prompt
						// returns without completing updates. Cancel marks the update skipped and
						// queues a warning. Only Retry in the follow-up prompt shows the download
						// dialog again.
						do {
							retryRequested = false;
							using (SilentDownloads silentDownloads = new SilentDownloads(this)) {
								DialogResult userAction = silentDownloads.ShowDialog(this);
								switch (userAction) {
									case DialogResult.Abort:
										return;
									case DialogResult.Cancel:
										// Download canceled. Do not keep on nagging.
										_state.ModuleUpdateSkipped = true;
										// BeginInvoke posts the warning to the message queue, so
										// it appears later and does not block this handler.
										this.BeginInvoke(new MethodInvoker(() => {
											UserMessage.Warning(Resources.Shell.Strings.SilentDownloadUserCancel);
										}));
										break;
									case DialogResult.Retry: {
											DialogResult answerRetry = UserMessageBox.Show(Resources.Shell.Strings.SilentDownloadAskRetry, MessageBoxButtons.RetryCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
											if (answerRetry == DialogResult.Abort)
												return;

											// Cancel in the prompt leaves retryRequested false, so
											// the loop ends and updates are marked completed
											// below.
											retryRequested = answerRetry == DialogResult.Retry; 
										}
										break;
								}
								Refresh();									
							}
						} while (retryRequested);
					} else {
						ClientStation.Log.Info("Shell.StateHandler - Silent download skipped.");
					}

					// Reached only on paths that did not return, so skipped or cancelled updates
					// still count as completed. This unlocks the cache, service and activation
					// steps.
					_state.ProcessingApplicationUpdates = false;
					_state.ApplicationUpdatesCompleted = true;
				}
				// Is Create Instrumentcache State?
				if (_state.ApplicationUpdatesCompleted && _state.InstrumentBitmapReceived && !_state.InstrumentCacheBuilt && !_state.InstrumentCacheBuildInitiated) {
					// Starts once updates are done and the instrument bitmap has arrived. The
					// strategies cache is kept only when the service says it is to be used;
					// otherwise the field is nulled, so the register step treats it as absent.
					SetStatusText(Resources.Shell.Strings.StatusBuildingInstrumentCache);
					_instrumentCache = _services.GetService<IInstrumentCache>();
					_instrumentCache.InstrumentCacheUpdated += InstrumentCache_InstrumentCacheUpdated;
					_algorithmicOrderStrategiesCache = _services.GetService<IAlgorithmicOrderStrategiesCache>();
					if (_algorithmicOrderStrategiesCache.IsCacheToBeUsed) {
						_algorithmicOrderStrategiesCache.AlgorithmicOrderStrategiesCacheUpdated += AlgorithmicOrderStrategiesCache_AlgorithmicOrderStrategiesCacheUpdated;
					} else {
						_algorithmicOrderStrategiesCache = null;
					}
					// The update handlers are attached before the files-ready flags are set, so an
					// update raised in response can reach this shell. The Initiated flag keeps
					// this block from running again.
					_state.InstrumentCacheBuildInitiated = true;
					_instrumentCache.InstrumentFilesReady = true;

					if (_algorithmicOrderStrategiesCache != null) {
						_algorithmicOrderStrategiesCache.FilesReady = true;
					}
				}
				/// Is Load Local Service State?
				if (_state.ApplicationUpdatesCompleted && _state.AllCloudSettingsReceived && !_state.ServicesInitialized) {
					// The wait cursor covers the synchronous service launch, which needs completed
					// updates and received cloud settings.
					Cursor = Cursors.WaitCursor;
					LaunchClientStationServices();
					Cursor = Cursors.Default;
				}
				// Is Register InstrumentCache State?
				if (_state.InstrumentCacheBuildInitiated && !_state.InstrumentCacheBuilt && _instrumentCache != null) {
					// Waits until the instrument cache has data or has failed, and the strategies
					// cache, if used, is likewise ready or failed.
					if (_instrumentCache.IsInstrumentDataReady || _instrumentCache.HasInstrumentCacheBuildingFailed) {
						if (_algorithmicOrderStrategiesCache == null || (_algorithmicOrderStrategiesCache.DataReady || _algorithmicOrderStrategiesCache.CacheBuildingFailed)) {
							// True only when instrument data is ready. After a failure with no
							// data it stays false, which keeps the GUI build step from running.
							_state.InstrumentCacheBuilt = _instrumentCache.IsInstrumentDataReady;
							bool showUserMessage = _instrumentCache.HasInstrumentCacheBuildingFailed;
							// Detaching the handler and nulling the field ends the register step,
							// because its guard needs a non-null cache.
							_instrumentCache.InstrumentCacheUpdated -= InstrumentCache_InstrumentCacheUpdated;
							_instrumentCache = null;
							// With data still ready, the failure gives a non-modal error shown on
							// close. With no data, a modal error is shown, the workspace is closed
							// and login restarts, ending this pass.
							if (showUserMessage) {
								ContactPointInfo contactInfo = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.InstrumentCacheFailed);
								if (_state.InstrumentCacheBuilt) {
									UserMessage.Error(Resources.Shell.Strings.InstrumentCacheHadProblems + "\n\n" + ContactPointHelper.ContactText(Resources.Shell.Strings.InstrumentCacheFailedContactSupport1, contactInfo), UserMessageFlags.DisplayOnClosed, ContactPointHelper.LinkText(contactInfo), ContactPointHelper.LinkUrl(contactInfo));
								} else {
									UserMessage.Error(Resources.Shell.Strings.InstrumentCacheFailedToBuild + "\n\n" + ContactPointHelper.ContactText(Resources.Shell.Strings.InstrumentCacheFailedContactSupport1, contactInfo), UserMessageFlags.DisplayOnClosed | UserMessageFlags.Modal, ContactPointHelper.LinkText(contactInfo), ContactPointHelper.LinkUrl(contactInfo));
									CloseCurrentWorkspace(false);
									Login();
									return;
								}
							}
							// A failed strategies cache is only logged, and the cache is released
							// the same way as the instrument cache.
							if (_algorithmicOrderStrategiesCache != null) {
								showUserMessage = _algorithmicOrderStrategiesCache.CacheBuildingFailed;
								_algorithmicOrderStrategiesCache.AlgorithmicOrderStrategiesCacheUpdated -= AlgorithmicOrderStrategiesCache_AlgorithmicOrderStrategiesCacheUpdated;
								_algorithmicOrderStrategiesCache = null;
								if (showUserMessage) {
									// No visual artifact possible if building cache failed.
									ClientStation.Log.Error("Shell - Error building  Algorithmic Order Strategies Cache");
								}
							}
							IInstrumentHandler instrumentHandler = Instruments;
						}
					}
				}
			
				// Is Completed State?
				if (_state.ApplicationUpdatesCompleted && _state.AllCloudSettingsReceived && !_state.ReadyToActivateShell && !_state.ShowingDisconnectInfo) {
					// Activation needs completed updates and cloud settings, and waits while
					// disconnect info is showing.
					_state.ReadyToActivateShell = true;
				}
				// Until the menu is initialized, each pass applies the UI culture and partner
				// resources, adjusts partner settings, sets the icon, title and status bar, and
				// builds the menu. A pending language change then closes the trade confirmation
				// form, recreates the notification form and raises the change.
				if (_state.ReadyToActivateShell && !_state.MenuInitialized) {
					System.Threading.Thread.CurrentThread.CurrentUICulture = _settings.CurrentUICulture;
					ClientStation.Resources.LoadResources(_settings.PartnerResource);
					AdjustPartnerSettings();
					this.Icon = ClientStation.Resources.GetApplicationIcon();
					SetTitle("");
					UpdateStatusBar(true);
					InitMenu();
					if (_state.LanguageDispatchPending) {
                        CloseTradeConfirmationForm();
                        ReCreateNotificationMessageForm();
                        OnLanguageChanged(new LanguageChangedEventArgs(_settings.LanguageCode));
					}
				}

				#region Web login pages

				// Hantera ny state med WebServerLogin (ej login eller logout)
				if (_state.MenuInitialized && !_state.WebServerLoginPending && !_state.WebServerLoginCompleted) {
					// Launch modules having that is specified as intialized when logging in (only applicable to web based services)
					if (_webModulesToLaunchFirst == null || _webModulesToLaunchFirst.Count <= 0) {
						// The list of web modules to launch at login is built only when it is
						// missing or empty.
						CreateWebModuleList();
					}

					// With modules to launch, web login becomes pending, its result is reset and
					// the start tick is stored in _webLoginTickCount. With none, web login counts
					// as completed at once.
					if (_webModulesToLaunchFirst.Count > 0) {

						// Exists modules to load, we has a serverconnection and we are not already in the process of loading modules
						_state.WebServerLoginPending = true;
						_state.WebServerLoginCompleted = false;
						_state.WebServerLoginResult = WebLoginResult.None;
						_webLoginTickCount = Environment.TickCount;
						ClientStation.Log.Info("Shell.StateHandler() - Launching initial (login) web modules");

						SetStatusText(Resources.Shell.Strings.StatusLoadingWebModulesToLaunchFirst);
						Cursor = Cursors.WaitCursor;

						LaunchWebModuleList();
					} else {
						_state.WebServerLoginCompleted = true;
					}
				}

				// A fresh web server login extension and state snapshot are made on every pass.
				// The extension acts only when its IsValidState accepts the flags, and the wait
				// cursor is reset after it runs.
				IStateHandlerExtension stateWebServerLogin = new WebServerLoginStateHandler(this, ClientStation.Log);
				StateHandlerExtensionState stateWebServerLoginState = new StateHandlerExtensionState(_state, _settings, _serverConnection, _moduleHandler);
				if (stateWebServerLogin.IsValidState(stateWebServerLoginState)) {
					stateWebServerLogin.HandleState(stateWebServerLoginState);
					Cursor = Cursors.Default;
				}

				#endregion Web login pages

				#region MiFID (Client Profile and Appropriateness Test) and Risk Warning

				// While a profile page is open, the next page is picked by module visibility in
				// fixed order, or null when none is visible.
				if (HasAppropriatenessTest && _state.DotNetBuggerDone && !string.IsNullOrEmpty(_state.ShowingClientProfilePage) && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
					string oldPage = _state.ShowingClientProfilePage;
					if (IsModuleVisible("Client.ClientProfile.Status")) {
						_state.ShowingClientProfilePage = "Client.ClientProfile.Status";
					} else if (IsModuleVisible("Client.ClientProfile.Status")) {
						_state.ShowingClientProfilePage = "Client.ClientProfile.Status";
					} else if (IsModuleVisible("Client.AppropriatenessTest.Display")) {
						_state.ShowingClientProfilePage = "Client.AppropriatenessTest.Display";
					} else if (IsModuleVisible("Client.ClassificationTest.Display")) {
						_state.ShowingClientProfilePage = "Client.ClassificationTest.Display";
					} else {
						_state.ShowingClientProfilePage = null;
					}

					// Flags advance from the previous page. The status window counts as done when
					// the status page closes with nothing visible, e.g. oldPage status and now
					// null. The test counts as shown once its module is hidden. After a test page
					// closes, the status page relaunches hidden in the csv2 flow.
					if (!_state.MifidStatusWindowDone) {
						if (oldPage == "Client.ClientProfile.Status" && string.IsNullOrEmpty(_state.ShowingClientProfilePage)) {
							_state.MifidStatusWindowDone = true;
						}
					} else if (!_state.AppropriatenessTestShown) {
						_state.AppropriatenessTestShown = !IsModuleVisible("Client.AppropriatenessTest.Display");
					} else if (oldPage == "Client.ClassificationTest.Display" || oldPage == "Client.AppropriatenessTest.Display") {
						if (string.IsNullOrEmpty(_state.ShowingClientProfilePage)) {
							_state.ShowingClientProfilePage = "Client.ClientProfile.Status";
							var par = new ModuleParameters();
							par.ExtendedParameters.Add("flow", "csv2");
							LaunchModule("Client.ClientProfile.Status", par, LaunchState.Hidden, Statistics);
						}
					}
				}
				// if there's no appropriateness test
				if (_state.ClientProductAreaDataUpdatedReceived && _state.DotNetBuggerDone && _state.WebServerLoginCompleted && !_state.MifidStatusWindowDone && string.IsNullOrEmpty(_state.ShowingClientProfilePage) && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
					if (HasAppropriatenessTest && RetailAndNotTaken(_serverConnection)) {
						_state.ShowingClientProfilePage = "Client.ClientProfile.Status";
						var par = new ModuleParameters();
						par.ExtendedParameters.Add("flow", "csv2");
						LaunchModule("Client.ClientProfile.Status", par, LaunchState.Hidden, null);
					} else {
						_state.MifidStatusWindowDone = true;
						_state.AppropriatenessTestShown = true;
					}
				}

				// Second step, after the status window: the appropriateness test opens in the
				// finalize flow if it still applies; otherwise it is marked shown.
				if (_state.ClientProductAreaDataUpdatedReceived && _state.WebServerLoginCompleted && _state.MifidStatusWindowDone &&
					!_state.AppropriatenessTestShown && string.IsNullOrEmpty(_state.ShowingClientProfilePage) && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
					if (HasAppropriatenessTest && RetailAndNotTaken(_serverConnection)) {
						_state.ShowingClientProfilePage = "Client.AppropriatenessTest.Display";
						var par = new ModuleParameters();
						par.ExtendedParameters.Add("flow", "finalize");
						LaunchModule("Client.AppropriatenessTest.Display", par, LaunchState.Hidden, null);
					} else {
						_state.AppropriatenessTestShown = true;
					}
				}

				if (_state.ClientProductAreaDataUpdatedReceived && _state.MifidStatusWindowDone && _state.AppropriatenessTestShown &&
							string.IsNullOrEmpty(_state.ShowingClientProfilePage) && !_state.MiFidRiskWarningShown &&
							!_state.ShowingMifidRiskWarning && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
					// The showing flag brackets the modal dialog, so a pass that runs meanwhile
					// does not open a second one.
					_state.ShowingMifidRiskWarning = true;
					DialogResult dr = ShowMifidStatement();
					// Cancel, which includes errors inside ShowMifidStatement, closes the
					// application. Abort reopens the visible status page and leaves
					// MiFidRiskWarningShown false, so the warning returns after the page closes.
					// Any other result marks it shown, including None when no statement applied.
					if (dr == DialogResult.Cancel) {
						CloseApplication();
						return;
					} else if (dr == DialogResult.Abort) {	// Abort is used to display the Client profiling module
						if (IsModuleVisible("Client.ClientProfile.Status")) {
							_state.ShowingClientProfilePage = "Client.ClientProfile.Status";
						}
						_state.ShowingMifidRiskWarning = false;
						return;
					}
					_state.ShowingMifidRiskWarning = false;
					_state.MiFidRiskWarningShown = true;
				}

				#endregion MiFID (Client Profile and Appropriateness Test) and Risk Warning

				#region ClientResponses for login

				// Possibly handle the disclaimers. This may close the login window (if the disclaimers are to be shown, but no other disclaimers is present, this will not happen)
				if (_state.MenuInitialized && _state.DotNetBuggerDone && _state.WebServerLoginCompleted && _state.MiFidRiskWarningShown && _state.ModuleListCreated &&
					_state.ClientResponseForLoginFlowPending && _clientResponseMessages.Count > 0 && !_state.ClientResponseForLoginFlowProcessed && !_state.ShowingMifidRiskWarning && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
					// Pending is cleared before the messages are handled, so they are processed
					// only once.
					_state.ClientResponseForLoginFlowPending = false;
					HandleClientResponseMessages();
				}

				#endregion ClientResponses for login

				#region PreTrade Disclaimers

				// Request Pre trade disclaimers (or time out regarding the request if the DisclaimerSystem service is not present)
				if (_state.ClientResponseForLoginFlowProcessed && !_state.DisclaimersRequested) {
					// The disclaimer service is looked up once. When it is missing, the timeout
					// flag is set at once, so the ready check does not wait for a reply that
					// cannot come.
					if (_disclaimerSystem == null) {
						_disclaimerSystem = _services.GetService<IDisclaimerSystem>();
						if (_disclaimerSystem == null) {
							_state.DisclaimersTimeout = true;
							ClientStation.Log.Error("DisclaimerSystem service was not found.");
						} else {
							_disclaimerSystem.DisclaimersUpdated += disclaimerSystem_DisclaimersUpdated;
						}
					}
					_state.DisclaimersRequested = true;
					// The request time is stored in _disclaimersRequested before the request is
					// sent.
					_disclaimersRequested = TimerHelper.TickCount;
					RequestPreTradeDisclaimers();
				}

				// Is ready?
				if (_state.MenuInitialized && _state.DotNetBuggerDone && _state.WebServerLoginCompleted && _state.ClientResponseForLoginFlowProcessed && _state.MiFidRiskWarningShown) {
					// The shell becomes ready once disclaimers have arrived or timed out, and only
					// while no risk warning or disconnect info is showing.
					if (_state.DisclaimersReceived || _state.DisclaimersTimeout) {
						if (!_state.ShowingMifidRiskWarning && !_state.ShellReady && !_state.ShowingDisconnectInfo) {
							_state.ShellReady = true;
						}
					}
				}

				#endregion PreTrade Disclaimers

                #region Build GUIs

				// Is key Is Ready/GUI in Build State?
				if (_state.ShellReady && _state.InstrumentCacheBuilt) {
					// DisposeLoginForm is called on every pass that reaches this state.
					DisposeLoginForm();
					// Modules and workspace are built once. The in-progress flag is held during
					// the call, and queued server event messages are released only after
					// initialization.
					if (_state.WebServerLoginCompleted && _state.ServicesInitialized && !_state.ModuleAndWorkspaceInitialized && !_state.ModuleAndWorkspaceInitializationInProgress) {
						_state.ModuleAndWorkspaceInitializationInProgress = true;
						Cursor = Cursors.WaitCursor;
						InitializeModulesAndWorkSpace();
						_serverConnection.ReleaseServerEventMessages();
						_state.ModuleAndWorkspaceInitializationInProgress = false;
						Cursor = Cursors.Default;
					}

					// Is Startup Tasks State?
					if (_state.ModuleAndWorkspaceInitialized) {
						// Startup tasks run on every pass once initialization is done, while the
						// trading-disabled handling runs only once per login through
						// TradingDisabledHandled.
						CollectStatisticsOnStartup();
						_state.BusySequenceInProgress = false;
						if (!IsTradingEnabled && !_state.TradingDisabledHandled) {
							_state.TradingDisabledHandled = true;
							if (_settings.AutoEnableTrading) {
								EnableTrading(true);
							} else {
								// If the warning is enabled and the user aborts the enable-trading
								// prompt, the pass ends and trade confirmations stay suspended.
								if (_settings.ShowTradingDisabledWarning && EnsureTradingEnabled(true, TradingEnabledSetting.Manual, true) == DialogResult.Abort) {
									return;
								}
							}
						}
						// Resumes trade confirmations, ending the suspension that began before the
						// module list was created.
						SuspendTradeConfirmations(false);
					}
				}

				#endregion Build GUIs

				// Check!
				StateHandlerExtensionState state = new StateHandlerExtensionState(_state, _settings, _serverConnection, _moduleHandler);
                bool anyHandlersExecutedThisIteration = false;
				foreach (IStateHandlerExtension handler in StateHandlerExtensions) {
					if (handler.IsValidState(state)) {
						handler.HandleState(state);
                        anyHandlersExecutedThisIteration = true;
						// After the DotNetBugger extension runs, a forced quit or an automatic
						// restart request logs out and closes the application at once.
						if (handler is DotNetBuggerStateLogic) {
							if (state.ShellState.ForceQuit || state.ShellState.RestartAutomatically) {
								Logout();
								CloseApplication();
								return;
							}
						}
					}
				}

                // Break loop if process iteration didnt change anything
                if (!anyHandlersExecutedThisIteration) {
                    break;
                }
			}

			// Reached when the loop breaks or its condition fails, but skipped by every early
			// return above.
			UpdateStatusBar();
			UpdateUIState();
        }

		/// <summary>
		/// Asks the disclaimer service for pre-trade submission disclaimers, and does nothing when
		/// no service was found.
		/// </summary>
		private void RequestPreTradeDisclaimers() {
			if (_disclaimerSystem != null) {
				ClientStation.Log.Debug("Requesting PreTrade disclaimers.");
				int relCount;
				_disclaimerSystem.RequestDisclaimers(out relCount, DisclaimerTypes.PreTradeSubmission, true, null);
			}
		}

		/// <summary>
		/// Records one statistics event when the trading keyboard is enabled.
		/// </summary>
		private void CollectStatisticsOnStartup() {
			if (KeyHandler.Actions.TradingKeyboardEnabled) {
				Statistics.Track("TradingKeyboardEnabled");
			}
		}

		/// <summary>
		/// For the theme checked here, only the LargeOrderAccessOnly bit is cleared. For example,
		/// flags holding that bit plus one other keep only the other bit.
		/// </summary>
		private void AdjustPartnerSettings() {
			if (ClientStation.Resources.ThemeStyle == ThemeStyle.Obriro) {
				TradingSafetyFlags flags = _settings.TradingSafetySettings;
				// For the Obriro theme the LargeOrderAccessOnly safety flag is always cleared,
				// and the other flags are kept.
				flags &= ~TradingSafetyFlags.LargeOrderAccessOnly;
                _settings.TradingSafetySettings = flags;
			}

			// Keybindings reload once per set flag, and the keyboard load-failure marker is reset
			// first so an earlier failure does not carry over.
			if (!_state.PartnerKeyboardSettingsLoaded) {
				_state.PartnerKeyboardSettingsLoaded = true;
				KeyHandler.TradingKeyboardSupportLoadFailed = false;
				ReloadKeybindings();
			}
		}

		/// <summary>
		/// Returns None when no statement applies and the dialog result when one is shown. After a
		/// non-critical exception, which is logged and shown, it returns Cancel; critical
		/// exceptions are rethrown.
		/// </summary>
		private DialogResult ShowMifidStatement() {
			DialogResult result = DialogResult.None;
			try {
				var productAreas = new List<string>();
				var localizedProductAreas = new List<string>();
				var clientProductAreaInfos = new Dictionary<string, ClientProductAreaInfo>();
				if (ShouldMifidStatementBeShown(_serverConnection, productAreas, localizedProductAreas, clientProductAreaInfos)) {
					using (var form = new MifidForm(_serverConnection, productAreas, localizedProductAreas, clientProductAreaInfos, this, HasAppropriatenessTest)) {
						result = form.ShowDialog(this);
					}
				}
			} catch (Exception ex) {
				if (Util.IsCriticalException(ex))
					throw;
				ClientStation.Log.Error("Shell - Error showing MiFID warning form", ex);
				UserMessage.Error(ClientStation.Strings.ErrorMifidHandling, ex);
				result = DialogResult.Cancel;
			}
			return result;
		}

		/// <summary>
		/// True when any product area still has instrument types after the Scalar bit is removed,
		/// is Retail, and has a NotTaken test. Missing partner info or a missing list returns false
		/// with a warning. Example: an area with only the Scalar bit becomes None and is skipped.
		/// </summary>
		private bool RetailAndNotTaken(IConnectionControl connection) {
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}

			ClientProductAreaList productAreaList = connection.ClientProductAreaList;
			if (connection.PartnerInfo == null || productAreaList == null) {
				ClientStation.Log.Warn("Shell - cannot determine if Classification Status page should be shown");
				return false;
			}
			if (!HasAppropriatenessTest) {
				return false;
			}

			foreach (ClientProductAreaInfo productArea in productAreaList) {
				ProductClassification classification = productArea.Classification;
				InstrumentTypes instrumentsInArea = productArea.InstrumentMask;

				// Exclude scalars from this test
				instrumentsInArea &= ~InstrumentTypes.Scalar;

				if (instrumentsInArea != InstrumentTypes.None && classification == ProductClassification.Retail &&
					productArea.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.NotTaken) {
					return true;
				}

			}
			return false;
		}

		/// <summary>
		/// The three collections are cleared and then filled for MifidForm; the return value says
		/// whether the statement should be shown.
		/// </summary>
		private bool ShouldMifidStatementBeShown(IConnectionControl connection, ICollection<string> productAreas, ICollection<string> localizedProductAreas, Dictionary<string, ClientProductAreaInfo> clientProductAreaInfos) {
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}

			ClientProductAreaList productAreaList = connection.ClientProductAreaList;
			if (connection.PartnerInfo == null || productAreaList == null) {
				ClientStation.Log.Warn("Shell - cannot determine if MiFID risk warning should be shown");
				return false;
			}
			MifidConfigurationFlags mifidConfig = connection.PartnerInfo.MifidConfiguration;
			// Partners without RequireMifidRiskWarning never get the statement, and the
			// collections are then left untouched.
			if ((mifidConfig & MifidConfigurationFlags.RequireMifidRiskWarning) == MifidConfigurationFlags.None) {
				return false;
			}

			productAreas.Clear();
			localizedProductAreas.Clear();
			clientProductAreaInfos.Clear();

			bool result = false;

			if (!HasAppropriatenessTest) {
				// No appropriateness test, always present any customer with any nonprofessional product areas
				foreach (InstrumentCategory category in Enum.GetValues(typeof(InstrumentCategory)).Cast<InstrumentCategory>().Distinct()) {
					foreach (ClientProductAreaInfo productArea in productAreaList) {
						InstrumentTypes instrumentsInArea = productArea.InstrumentMask;
						// Exclude scalars from this test
						instrumentsInArea &= ~InstrumentTypes.Scalar;

						if (instrumentsInArea != InstrumentTypes.None) {
							// Each area's category comes from the preferred instrument type among
							// its remaining mask bits.
							InstrumentCategory productAreaCategory = InstrumentData.GetInstrumentCategory(InstrumentData.GetPreferredInstrumentType(instrumentsInArea));
							if (productAreaCategory == category) {
								ProductComplexity complexity = productArea.Complexity;
								ProductClassification classification = productArea.Classification;
								if (complexity == ProductComplexity.NonComplex && classification == ProductClassification.Retail) {
									AddProductArea(productAreas, localizedProductAreas, clientProductAreaInfos, productArea, instrumentsInArea);
								}
							}
						}
					}
				}
				result = productAreas.Count != 0;
			} else {
				// For modules with an APT, only present customers for product areas in which they have failed the test previously, in any other case don't present
				foreach (InstrumentCategory category in Enum.GetValues(typeof(InstrumentCategory)).Cast<InstrumentCategory>().Distinct()) {
					foreach (ClientProductAreaInfo productArea in productAreaList) {
						InstrumentTypes instrumentsInArea = productArea.InstrumentMask;
						// Exclude scalars from this test
						instrumentsInArea &= ~InstrumentTypes.Scalar;

						if (instrumentsInArea != InstrumentTypes.None) {
							InstrumentCategory productAreaCategory = InstrumentData.GetInstrumentCategory(InstrumentData.GetPreferredInstrumentType(instrumentsInArea));
							if (productAreaCategory == category) {
								ProductClassification classification = productArea.Classification;
								if (classification == ProductClassification.Retail) {
									if (productArea.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.Failed || productArea.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.NotTaken) {
										result = true;
									}
								}
								// Added for display whatever its classification or test state, so
								// the form lists every area that has instrument types.
								AddProductArea(productAreas, localizedProductAreas, clientProductAreaInfos, productArea, instrumentsInArea);
							}
						}
					}
				}
			}

			return result;
		}


#endregion Implementation of the root shell method StateHandler() and state handling extensions

    }
}
