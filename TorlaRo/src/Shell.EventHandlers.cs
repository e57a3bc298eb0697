/*
 * Handles the main shell window's UI events and its periodic housekeeping. Menu items are resolved
 * to module items through _moduleHandler and launched with LaunchModule. Tab-control events keep
 * the close button, the Closing subscriptions and view visibility in step with the number of tab
 * pages. A periodic timer handler runs, in a fixed order, trade-confirmation display, inactivity
 * auto-logout, notifications, web-login and disclaimer timeouts and the last-login status text,
 * and it can return early once StateHandler has changed program state. A second timer advances a
 * flash counter and raises a date-rollover notification at each UTC midnight.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;
using Syncfusion.Windows.Forms.Tools;
using log4net;
using ShellStrings = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;

namespace Dalneza.FrontEnd.ClientStation
{
	internal partial class Shell : Form, IShellMethods, IShell
	{
		#region private methods

		/// <summary>
		/// Menu items with a ModuleItemId of zero or below are ignored silently, and a module item
		/// that cannot be found is only logged. The help content list entry is routed to context
		/// help instead of a module launch.
		/// </summary>
		private void OnModuleItem(IMenuItemModel menuItem)
		{
			if (menuItem.ModuleItemId > 0)
			{
				ModuleItem moduleItem = _moduleHandler.GetModuleItem(menuItem.ModuleItemId);
				if (moduleItem == null)
				{
					ClientStation.Log.WarnFormat("Shell - ModuleItem (ID: {0}) not found for menu item: '{1}'", menuItem.ModuleItemId, menuItem.Text);
					return;
				}
				if (moduleItem.ModuleName == "Help.ContentList.Display")
				{
					LaunchContextHelp("");
					return;
				}
				LaunchModule(moduleItem, null, false, LaunchState.Default, null, null, this.Statistics);
			}
		}
		/// <summary>
		/// The module item is found by offsetting the menu item id by 10000, so menu item 25 looks
		/// up module item 10025.
		/// </summary>
		private void OnModuleItemAsp(IMenuItemModel menuItem)
		{
			int moduleItemId = 10000 + menuItem.MenuItemId;
			ModuleItem moduleItem = _moduleHandler.GetModuleItem(moduleItemId);
			if (moduleItem == null)
			{
				ClientStation.Log.WarnFormat("Shell - ModuleItem (ID: {0}) not found for menu item: '{1}'", menuItem.ModuleItemId, menuItem.Text);
				return;
			}
			LaunchModule(moduleItem, null, false, LaunchState.Default, null, null, this.Statistics);
		}

		/// <summary>
		/// Called from timer_Elapsed on every tick and does nothing unless the user is logged in
		/// and auto-logout is not suspended. Auto-logout applies when the user enabled it or the
		/// server says it cannot be turned off, but in both cases only if the server has not
		/// disabled it. A timeout below 60000 ms never triggers logout; with 300000 ms, logout is
		/// considered once more than 300000 ms have passed since the last registered activity.
		/// </summary>
		private void UpdateClientInactivity()
		{
			if (_serverConnection == null || !_serverConnection.IsLoggedIn || _state.AutoLogoutSuspended)
			    return;
			
			uint lastActivity = 0;
			bool autoLogout = false;
			if ((_settings.AutoLogoutEnabled && !_autoLogoutDisabledOnServer) || (!_serverConnection.UserAccessInformation.AutoLogoutCanBeOff && !_autoLogoutDisabledOnServer))
			{
				lastActivity = TimerHelper.GetElapsedTicks(_lastRegisteredUserActivity);
				if (_autoLogoutTimeMSecs >= 60000)
				{
					autoLogout = lastActivity > _autoLogoutTimeMSecs;
				}
			}
			// The flag keeps a second warning from opening, because the timer can fire again while
			// the modal dialog pumps messages.
			if (autoLogout && !_state.ShowingInactivityWarningForm)
			{
				using (InactivityLogOutWarningForm f = new InactivityLogOutWarningForm())
				{
					_state.ShowingInactivityWarningForm = true;
					DialogResult r = f.ShowDialog(this);
					// On Abort the flag stays set, so no further warning is shown before the
					// station closes.
					if (r == DialogResult.Abort)
					{
						// client station is going to be closed, no cleanup needed
						return;
					}
					_state.ShowingInactivityWarningForm = false;

					// Cancel means the user is still there; restarting the activity timestamp
					// gives a full new timeout period.
					if (r == DialogResult.Cancel)
					{
						// reset
						SetLastRegisteredUserActivity();
						return;
					}
					else
					{
						// Any other result logs out with a forced save, clears the stored password
						// and shows the logout time in the status bar.
						s_infoLog.Warn("User was inactive for " + _autoLogoutTimeMSecs + " msecs and automatically logged out.");

						this._settings.InactiveUserLoggedOut = true;
						this.Logout(WorkspaceCloseOption.ForceSave);
						this._settings.Password = "";

						SetStatusText(String.Format(ShellStrings.AutomaticallyLogout1, Formatting.FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now)));
						labelWait.Cursor = Cursors.Default;
					}
				}
			}
		}

        /// <summary>
        /// While suspended, UpdateClientInactivity returns at once. Resuming resets the activity
        /// timestamp before the flag is cleared.
        /// </summary>
        public void SuspendAutoLogout(bool suspend)
        {
            if (!suspend)
            {
                //When auto logout is reactivated, restart counting
                // - important to prevent cases where (tic - toc) gets negative after a reinitialization of the client
                SetLastRegisteredUserActivity();
            }

            //Save the state
            _state.AutoLogoutSuspended = suspend;
        }

        /// <summary>
        /// Full screen is toggled only for an active module whose display component is resizable.
        /// </summary>
        private void OnModuleFullScreen()
		{
			IModule module = this.GetActiveModule();
			if (module != null && module.DisplayComponent.ModuleResizable)
			{
				module.Host.SetFullScreen(module, !module.Host.IsFullScreen(module));
			}
		}

		/// <summary>
		/// The step order matters: when the web login times out, the handler returns after
		/// StateHandler, so client responses, last-login text and the disclaimer timeout are
		/// skipped on that tick.
		/// </summary>
		private void timer_Elapsed(object sender, EventArgs e)
		{
			// only update UI state (enable/disable controls, etc.) in intervals, not on every business change
			this.UpdateUIState();

			if (_tradeConfirmations.Count > 0)
			{
				NotificationMessage firstMessage = _tradeConfirmations[0];
				TimeSpan waitDuration = DateTime.Now - firstMessage.ReceivedTime;

				TimeSpan sinceLastConfirmationReceived = DateTime.Now - _lastTradeConfirmationReceivedTime;
				// Confirmations are shown if the oldest has waited over an hour, even while
				// suspended. When not suspended, they are also shown if display is enabled and
				// none arrived in the last 5 seconds, or if more than MaxPendingTradeConfirmations
				// are queued. For example, with display enabled and the last one received 6 s ago,
				// the queue is shown.
				if (waitDuration.TotalSeconds > 3600 ||
					(!_state.SuspendTradeConfirmations && (_settings.ShowTradeConfirmations && sinceLastConfirmationReceived.TotalMilliseconds > 5000 ||
					 (!_state.SuspendTradeConfirmations && (_tradeConfirmations.Count > MaxPendingTradeConfirmations)))))
				{
					// we have to show it, the user did not do anything for some time
					if (!_settings.ShowTradeConfirmations)
					{
						// When automatic display is off, the window also flashes to draw
						// attention.
						StartFlashWindow();
					}
					DisplayTradeConfirmations();
				}
			}

			// check and handle user inactivity
			UpdateClientInactivity();

			if (_notificationMessages.Count > 0)
			{
				DisplayNotificationMessages();
			}

			if (_tradeConfirmationsNotifyPending.Count > 0)
			{
				// unprocessed messages...
				NotificationMessageList oldMessages = _tradeConfirmationsNotifyPending;
				// The pending list is swapped for a new one before notifying, so listeners get a
				// read-only snapshot and later arrivals go to the fresh list.
				_tradeConfirmationsNotifyPending = new NotificationMessageList();
				oldMessages.MakeReadOnly();
				Notify(this, new NotifyEventArgs(ClientStationEvent.TradeConfirmationsAdded, oldMessages));
			}

			if (_state.SuspendTradeConfirmations)
			{
				// Under unchecked int arithmetic, the TickCount difference stays correct across a
				// counter wrap for spans shorter than about 24.8 days.
				if (Environment.TickCount - _suspendTradeConfirmationTickCount > SuspendTradeConfirmationsTimeOut)
				{
					//resume when the time is over and nothing was really resumed...
					SuspendTradeConfirmations(false);
				}
			}
			if (_state.WebServerLoginPending)
			{
				//check for timeout
				if (Environment.TickCount - _webLoginTickCount > WebLoginTimeOut)
				{
					_state.WebServerLoginResult = WebLoginResult.Timeout;
					this.StateHandler();
					return;// program state changed from Pending
				}
			}

			// Client response messages wait until the module list exists and the login-flow
			// response has been processed.
			if (_state.ModuleListCreated && _state.ClientResponseForLoginFlowProcessed && _clientResponseMessages.Count > 0)
			{
				HandleClientResponseMessages();
			}

			//Show the last login time if it has been received from the server
			if (_state.InitializingLastLoginTime)
			{
				// InitializingLastLoginTime is a one-shot flag. It opens a window of
				// LastLoginShowTimeMSecs during which the status text is rewritten on every tick.
				_state.InitializingLastLoginTime = false;
				_state.ShowingLastLoginTime = true;
				_lastLoginTickCount = Environment.TickCount;
			}
			if (_state.ShowingLastLoginTime)
			{
				// A last login date equal to DateTime.MinValue is not shown, but the display
				// window still runs out.
				if (_serverConnection.UserAccessInformation.LastLoginDate != DateTime.MinValue)
				{
					string lastLoginDate = UIHelper.FormatDateTimeToolTip(_serverConnection.UserAccessInformation.LastLoginDate,
																		  DateTimeFormatType.AllFieldsWithoutThousandths,
																		  Formatting.DisplayDateTimeInLocalZone ? DateTimeToolTipType.WithTimeZoneDescr : DateTimeToolTipType.Regular);
					string text;
					if (_serverConnection.UserAccessInformation.LastLoginAttemptSuccessful)
					{
						text = string.Format(ShellStrings.LastLoginTime1, lastLoginDate);
					}
					else
					{
						text = string.Format(ShellStrings.LastLoginTime2, lastLoginDate, ShellStrings.LoginLastLoginAttemptUnsuccessfully);
					}
					SetStatusText(text);
				}
				if (Environment.TickCount - _lastLoginTickCount > LastLoginShowTimeMSecs)
				{
					_state.ShowingLastLoginTime = false;
				}
			}

			//The server disclaimers timeout handling
			if (_state.DisclaimersRequested && !_state.DisclaimersTimeout && !_state.DisclaimersReceived)
			{
				// The timeout fires once, because setting DisclaimersTimeout ends these checks.
				uint elapsedMSecs = TimerHelper.GetElapsedTicks(_disclaimersRequested);
				if (elapsedMSecs > DISCLAIMERS_TIMEOUT)
				{
					_state.DisclaimersTimeout = true;
					ClientStation.Log.Warn("Disclaimer request timed out.");
					this.StateHandler();
				}
			}


		}

		private void tabPage_Closing(object sender, TabPageAdvClosingEventArgs args)
		{
			Syncfusion.Windows.Forms.Tools.TabPageAdv page = sender as Syncfusion.Windows.Forms.Tools.TabPageAdv;
			// Closing is always cancelled here. The view is removed later through OnViewDelete via
			// BeginInvoke, and only when more than one tab exists, so the last tab cannot be
			// closed. The handler is detached first so it does not run again for this page.
			args.Cancel = true;

			if (page != null && tabViews.TabPages.Count > 1)
			{
				page.Closing -= new TabPageAdvClosingEventHandler(tabPage_Closing);
				this.BeginInvoke(new MethodInvoker(OnViewDelete));
			}
		}


		private void tabViews_ControlAdded(object sender, ControlEventArgs e)
		{
			int count = tabViews.TabPages.Count;

			if (count > 0)
			{
				// The added page is taken to be the last tab page; it gets the Closing handler
				// that routes closing through OnViewDelete.
				Syncfusion.Windows.Forms.Tools.TabPageAdv tabPage = tabViews.TabPages[count - 1];
				if (tabPage != null)
				{
					tabPage.Closing += new TabPageAdvClosingEventHandler(tabPage_Closing);
				}
				SetTabCloseButton();
			}
		}

		private void tabViews_ControlRemoved(object sender, ControlEventArgs e)
		{
			SetTabCloseButton();
		}

		/// <summary>
		/// Double-clicking without Shift shows debug panel info for the selected view and checks
		/// machine resources.
		/// </summary>
		private void tabViews_DoubleClick(object sender, EventArgs e)
		{
			if (Control.ModifierKeys != Keys.Shift)
			{
				View view = GetSelectedView();
				if (view != null)
				{
					view.Debug_ShowPanelInfo();
				}

				CheckMachineResources(true);
			}
		}

		/// <summary>
		/// Copy is allowed only when persist objects are in the data; otherwise the effect is left
		/// as the event supplied it.
		/// </summary>
		private void tabViews_DragEnter(object sender, DragEventArgs e)
		{
			DragAssist dragAssist = new DragAssist();

			//drop action is permitted, if container object is detected in the data object - 
			//we suppose, that Workspace document tabs dispose it
			if (dragAssist.ArePersistObjectsPresent(e.Data))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Hovering over a tab selects it so the drop lands on that view, and anywhere off the tabs
		/// the drop is refused.
		/// </summary>
		private void tabViews_DragOver(object sender, DragEventArgs e)
		{
			Point pt = tabViews.PointToClient(new Point(e.X, e.Y));

			TabPageAdv pageHit = tabViews.GetTabPageAdvByPoint(pt);

			if (pageHit != null)
			{
				//automatically switch selected tab for easier docking onto target view
				tabViews.SelectedTab = pageHit;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void tabViews_MouseClick(object sender, MouseEventArgs e)
		{
			// A middle click closes the tab under the cursor when more than one tab exists,
			// selecting it first and then taking the same deferred OnViewDelete path as the close
			// button.
			if (e.Button == MouseButtons.Middle && tabViews.TabPages.Count > 1)
			{
				Point pt = new Point(e.X, e.Y);
				TabPageAdv pageHit = tabViews.GetTabPageAdvByPoint(pt);
				if (pageHit != null)
				{
					tabViews.SelectedTab = pageHit;
					pageHit.Closing -= new TabPageAdvClosingEventHandler(tabPage_Closing);
					this.BeginInvoke(new MethodInvoker(OnViewDelete));
				}
			}
		}

		/// <summary>
		/// When a workspace is open, the view on the selected tab is made visible and focused, and
		/// focus moves into its first control.
		/// </summary>
		private void tabViews_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (CurrentWorkspace != null)
			{
				Syncfusion.Windows.Forms.Tools.TabPageAdv selectedTab = tabViews.SelectedTab;
				if (selectedTab != null)
				{
					View view = GetViewOnTab(selectedTab);
					if (view != null)
					{
						if (!view.Visible)
							view.Visible = true;
						selectedTab.Focus();

						//Allow navigation betwen panel views controls by arrow keys,
						//keep tab order unaffected.
						selectedTab.SelectNextControl(selectedTab, true, true, true, true);
					}
				}
			}
			SetTabCloseButton();
		}


		private void Shell_DragDrop(object sender, DragEventArgs e)
		{
			// A drop is acted on only when logged in with a standard login, with no busy sequence
			// running and after initialization, and only for exactly one path. The window is
			// activated before the load prompt.
			bool canConnect = (_serverConnection != null && _serverConnection.IsLoggedInStandard);
			bool canWork = (canConnect && !_state.BusySequenceInProgress && _state.ModuleAndWorkspaceInitialized);

			if (canWork && e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);

				if (paths.Length == 1)
				{
					this.Activate();

					string path = paths[0];

					PromptAndLoadWorkspace(path);
				}
			}
		}

		private void Shell_DragEnter(object sender, DragEventArgs e)
		{
			// The effect starts as None, so any failed check rejects the drop. Unlike the drop
			// handler, this one also requires a workspace file.
			e.Effect = DragDropEffects.None;

			bool canConnect = (_serverConnection != null && _serverConnection.IsLoggedInStandard);
			bool canWork = (canConnect && !_state.BusySequenceInProgress && _state.ModuleAndWorkspaceInitialized);

			if (canWork && e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);

				if (paths.Length == 1 && WorkSpace.IsWorkspaceFile(paths[0]))
				{
					e.Effect = DragDropEffects.All;
				}
			}
		}

		private void Shell_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = PerformKeyAction(e.KeyData);
		}

		private void timerShell_Tick(object sender, EventArgs e)
		{
			HandleTimerFlash();
			HandlePotentialDateRollover();
		}

		/// <summary>
		/// Subscribers receive the counter value before it is incremented, and it cycles from 0 to
		/// MaxFlashOccurenceCount minus 1; with a maximum of 10, it goes 0 through 9 and back to 0.
		/// </summary>
		private void HandleTimerFlash()
		{
			TimerFlash.SafeInvoke(this, new TimerFlashEventArgs(_deciSec));
			_deciSec++;
			if (_deciSec == MaxFlashOccurenceCount)
			{
				_deciSec = 0;
			}
		}

		private void HandlePotentialDateRollover()
		{
			// After notifying, the target moves to the next UTC midnight, so the notification
			// fires once per crossing. For example, a check at 00:00:05 UTC past the target
			// notifies once and sets the target to the following midnight.
			if (DateTime.UtcNow > _nextDateRollover)
			{
				Notify(null, new NotifyEventArgs(ClientStationEvent.DateRollover, null));
				SetDateRolloverTime();
			}
		}

		private void SetDateRolloverTime()
		{
			_nextDateRollover = DateTime.UtcNow.Date.AddDays(1);
		}

		private void statusPanelChat_DoubleClick(object sender, EventArgs e)
		{
			_state.StatusChatNotify = false;
			UpdateStatusBar(false);
			LaunchModule("Other.Modules.Chat", null, LaunchState.Normal, null, null);
		}

		private void statusPanelLanguage_Click(object sender, EventArgs e)
		{
			ShowSettingsDialog(OptionsForm.OptionTab.Language, null, System.Drawing.Point.Empty, "");
		}

		private void statusPanelServer_Click(object sender, EventArgs e)
		{
			if (_serverConnection.IsLoggedIn)
			{
				ShowSettingsDialog(OptionsForm.OptionTab.Connection, null, System.Drawing.Point.Empty, "");
			}
			else
			{
				Login();
			}
		}

		private void statusPanelTradeConfirmation_DoubleClick(object sender, EventArgs e)
		{
			DisplayTradeConfirmations();
		}

		private void statusPanelDataDisclaimer_Click(object sender, EventArgs e)
		{
			ShowDataDisclaimerBox();
		}

		/// <summary>
		/// The bodies are empty, and because of the Conditional attribute, calls to these methods
		/// are dropped from builds without DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		static void DebugPrint(string name, object variable)
		{
		}
		[Conditional("DEBUG")]
		static void DebugPrint(string text)
		{
		}
		/// <summary>
		/// Returns the first child control of the tab that is a View, or null for a null tab or one
		/// without a view.
		/// </summary>
		private View GetViewOnTab(TabPageAdv tabPage)
		{
			if (tabPage != null)
			{
				foreach (Control child in tabPage.Controls)
				{
					View view = child as View;
					if (view != null)
					{
						return view;
					}
				}
			}
			return null;
		}
		private void SetTabCloseButton()
		{
			// The close button is shown only with at least two tabs, matching the single-tab rule
			// in tabPage_Closing.
			tabViews.ShowTabCloseButton = tabViews.TabPages.Count > 1;
		}

		private void statusStrip_DoubleClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// This method exists only in DEBUG builds. It can break into the debugger and then
		/// requests rule-engine message disclaimers, skipping the request when _disclaimerSystem is
		/// null.
		/// </summary>
		[Conditional("DEBUG")]
		private void RequestMoreDisclaimers()
		{
			if (DialogResult.Yes == UserMessage.AskQuestion("Break into code before sending Disclaimer Request?", false, false, null))
			{
				System.Diagnostics.Debugger.Break();
			}

			int disclaimerID;

			_disclaimerSystem?.RequestDisclaimers(out disclaimerID, DisclaimerTypes.RuleEngineMessages, false, null, null);
		}
		#endregion	//private methods
    }
}
