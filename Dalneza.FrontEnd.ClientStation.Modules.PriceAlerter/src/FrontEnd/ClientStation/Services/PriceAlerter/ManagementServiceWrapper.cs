/*
 * Wraps a shared web service client for price alert management. Each public request becomes an
 * async call, and its completion handler either resends the call or raises a matching event.
 * Before sending, every request copies the shell connection's session id into the user info. It
 * then sends a CustomUserState that carries the caller's payload and a remaining-attempt counter,
 * so a handler can rebuild the same call. Failed completions go through RetryOperation, which also
 * queues a pool-thread loop that pings synchronously and switches the connection status between
 * Online and Offline, raising ConnectionStatusChanged. InitializeConnection must run before any
 * request because the client is a static field, and disposing any instance clears that field for
 * all instances.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using static Dalneza.FrontEnd.ClientStation.Modules.Common.PriceAlerterUtils;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
	public class ManagementServiceWrapper : IPriceAlerterCommunication, IDisposable
	{
		/// <summary>
		/// Starting value of each request's attempt counter. With 5, a call is sent at most five
		/// times (the original plus four resends) before the failure is reported while Online.
		/// </summary>
		private const int MaxAttemptNumber = 5;
		/// <summary>
		/// Sleep between synchronous pings in MonitorConnectionStatus, so an outage is rechecked
		/// every two seconds until a ping succeeds or the wrapper is disposed.
		/// </summary>
		private const int PingPeriod = 2000; //in milliseconds
		private IShell _shell;
		/// <summary>
		/// Volatile because the monitoring loop on a pool thread reads it to stop. It is set only
		/// after Dispose(true) has finished.
		/// </summary>
		private volatile bool _disposed = false;

		/// <summary>
		/// Guards creation and wiring of the static client in InitializeConnection. Requests,
		/// handlers and Dispose read the field without taking this lock.
		/// </summary>
		private static readonly object s_syncRoot = new object();
		/// <summary>
		/// Static, so every instance sends through the client created by the latest
		/// InitializeConnection call. Completion events from that client reach the handlers of the
		/// instance that subscribed them. The field is null until InitializeConnection runs.
		/// </summary>
		private static ManagementService s_managementService = null;
		/// <summary>
		/// Lock object used only with Monitor.TryEnter, so at most one monitoring loop per instance
		/// runs at a time.
		/// </summary>
		private readonly object _monitorThread = new object();
		private UserInfo _userInfo;
		/// <summary>
		/// Volatile because the monitor thread and completion handlers write it while request
		/// callers read it. It starts Online so that the first failed ping can switch it to
		/// Offline.
		/// </summary>
		private volatile ConnectionStatus _connectionStatus = ConnectionStatus.Online;
		/// <summary>
		/// RetryOperation treats an error whose message contains this text, or the next constant,
		/// as final: nothing is resent and the failure is reported at once.
		/// </summary>
		private const string ServerErrorMessage = "Please contact technical support using the following identifier";
		private const string ServerUserInputError = "PriceAlertUserInputUserInputException";

		/// <summary>
		/// Async user state attached to each call. The same instance is passed back on every
		/// resend, so AttemptNumber counts down across the whole chain while UserState keeps the
		/// payload needed to rebuild the request.
		/// </summary>
		private class CustomUserState
		{
			public CustomUserState(object userState, int attemptNumber)
			{
				AttemptNumber = attemptNumber;
				UserState = userState;
			}

			public int AttemptNumber { get; set; }

			public object UserState { get; private set; }
		}

		public ManagementServiceWrapper(IShell shell)
		{
			_shell = shell;
		}

		public void Dispose()
		{
			// Dispose(true) runs only on the first call; later calls just set the flag again.
			if (!_disposed)
			{
				Dispose(true);
			}
			_disposed = true;
		}

		/// <summary>
		/// Detaches every completion handler before disposing the static client, so completions
		/// that arrive later raise no events. The shared field is nulled first, so the resend
		/// lambdas, which check it for null, stop sending. Nulling the shell and user info makes
		/// CheckAndUpdateSessionId skip its work.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				var service = s_managementService;
				s_managementService = null;
				if (service != null)
				{
					service.AddAlertDefinitionCompleted -= _managementService_AddAlertDefinitionCompleted;
					service.UpdateAlertDefinitionCompleted -= _managementService_UpdateAlertDefinitionCompleted;
					service.EnableAlertDefinitionCompleted -= _managementService_EnableAlertDefinitionCompleted;
					service.GetUserAlertDefinitionsCompleted -= _managementService_GetUserAlertDefinitionsCompleted;
					service.DeleteAlertDefinitionBulkCompleted -= _managementService_DeleteAlertDefinitionBulkCompleted;
					service.GetAlertDefinitionByIDCompleted -= _managementService_GetAlertDefinitionByIDCompleted;
					service.GetUserSettingsCompleted -= _managementService_GetUserSettingsCompleted;
					service.UpdateUserSettingsCompleted -= _managementService_UpdateUserSettingsCompleted;
					service.PingCompleted -= _managementService_PingCompleted;
					service.SetAlertDefinitionIsRecurringCompleted -= _managementService_SetAlertDefinitionIsRecurringCompleted;
					service.Proxy = null;
					service.Dispose();
				}
				_shell = null;
				_userInfo = null;
			}
		}

		/// <summary>
		/// The setter replaces the object that each request sends and whose SessionId
		/// CheckAndUpdateSessionId overwrites. It must stay non-null while a shell connection
		/// exists.
		/// </summary>
		public UserInfo UserInfo
		{
			get { return _userInfo; }
			set { _userInfo = value; }
		}

		public ConnectionStatus ConnectionStatus
		{
			get { return _connectionStatus; }
		}

		#region IPriceAlerterCommunication Implementation

		/// <summary>
		/// Must run before any request method, since those dereference the static client directly.
		/// Under s_syncRoot, it builds the client for the settings URL, subscribes this instance's
		/// handlers, applies the shell's proxy settings when a shell exists, and stores the user
		/// info.
		/// </summary>
		public void InitializeConnection(PriceAlerterCommunicationSettings settings, UserInfo userInfo)
		{
			lock (s_syncRoot)
			{
				s_managementService = new ManagementService(settings.ManagementServiceUrl);
				s_managementService.AddAlertDefinitionCompleted += _managementService_AddAlertDefinitionCompleted;
				s_managementService.UpdateAlertDefinitionCompleted += _managementService_UpdateAlertDefinitionCompleted;
				s_managementService.EnableAlertDefinitionCompleted += _managementService_EnableAlertDefinitionCompleted;
				s_managementService.GetUserAlertDefinitionsCompleted += _managementService_GetUserAlertDefinitionsCompleted;
				s_managementService.DeleteAlertDefinitionBulkCompleted += _managementService_DeleteAlertDefinitionBulkCompleted;
				s_managementService.GetAlertDefinitionByIDCompleted += _managementService_GetAlertDefinitionByIDCompleted;
				s_managementService.GetUserSettingsCompleted += _managementService_GetUserSettingsCompleted;
				s_managementService.UpdateUserSettingsCompleted += _managementService_UpdateUserSettingsCompleted;
				s_managementService.PingCompleted += _managementService_PingCompleted;
				s_managementService.SetAlertDefinitionIsRecurringCompleted += _managementService_SetAlertDefinitionIsRecurringCompleted;

				if (_shell != null)
				{
					s_managementService.Proxy = HttpHelper.CreateProxy(_shell.Settings);
				}

				_userInfo = userInfo;
			}
		}

		/// <summary>
		/// Sends one async ping. Its completion handler bypasses RetryOperation, so a failed ping
		/// is neither resent nor starts monitoring.
		/// </summary>
		public void Ping()
		{
			CheckAndUpdateSessionId();
			s_managementService.PingAsync(_userInfo, new CustomUserState(Guid.NewGuid(), MaxAttemptNumber));
		}

		/// <summary>
		/// Every request method follows one shape: refresh the session id, then start the async
		/// call with a new CustomUserState holding MaxAttemptNumber plus whatever the completion
		/// handler needs to resend.
		/// </summary>
		public void GetUserAlertDefinitions()
		{
			CheckAndUpdateSessionId();
			s_managementService.GetUserAlertDefinitionsAsync(_userInfo, new CustomUserState(Guid.NewGuid(), MaxAttemptNumber));
		}

		/// <summary>
		/// The definition object itself is the payload. On success, the handler writes the server's
		/// new ID into this same instance before raising AlertAdded.
		/// </summary>
		public void AddAlertDefinition(AlertDefinition alertDefinition)
		{
			CheckAndUpdateSessionId();
			s_managementService.AddAlertDefinitionAsync(_userInfo, alertDefinition, new CustomUserState(alertDefinition, MaxAttemptNumber));
		}

		public void UpdateAlertDefinition(AlertDefinition alertDefinition)
		{
			CheckAndUpdateSessionId();
			s_managementService.UpdateAlertDefinitionAsync(_userInfo, alertDefinition, new CustomUserState(alertDefinition, MaxAttemptNumber));
		}

		public void UpdateUserSettings(UserSettings userSettings)
		{
			CheckAndUpdateSessionId();
			s_managementService.UpdateUserSettingsAsync(_userInfo, userSettings, new CustomUserState(userSettings, MaxAttemptNumber));
		}

		public void GetUserSettings()
		{
			CheckAndUpdateSessionId();
			s_managementService.GetUserSettingsAsync(_userInfo, new CustomUserState(new Guid(), MaxAttemptNumber));
		}

		/// <summary>
		/// The ids are formatted into one string for the call, but the enumerable itself is kept in
		/// user state. A resend formats it again, and AlertDeletedBulk receives the same ids back.
		/// </summary>
		public void DeleteAlertDefinitionBulk(System.Collections.Generic.IEnumerable<int> alertDefinitionIds)
		{
			CheckAndUpdateSessionId();

			s_managementService.DeleteAlertDefinitionBulkAsync(_userInfo, PriceAlerterUtils.Formatting.FormatIntArrrayToString(alertDefinitionIds), new CustomUserState(alertDefinitionIds, MaxAttemptNumber));
		}

		public void EnableAlertDefinition(int alertDefinitionId, bool enabled)
		{
			CheckAndUpdateSessionId();
			// Carries the id and flag, so a resend can repeat them and AlertEnabled subscribers
			// learn which alert was changed.
			var enableArgsItem = new EnabledCompletedArgs(alertDefinitionId, enabled);
			s_managementService.EnableAlertDefinitionAsync(_userInfo, alertDefinitionId, enabled, new CustomUserState(enableArgsItem, MaxAttemptNumber));
		}

		public void SetAlertDefinitionIsRecurring(int alertDefinitionId, bool isReccuring)
		{
			CheckAndUpdateSessionId();
			// Same role as in EnableAlertDefinition: the id and flag survive in user state for a
			// resend and for AlertIsRecurringSet.
			var args = new IsRecurringSetCompletedArgs(alertDefinitionId, isReccuring);
			s_managementService.SetAlertDefinitionIsRecurringAsync(_userInfo, alertDefinitionId, isReccuring, new CustomUserState(args, MaxAttemptNumber));
		}

		public void GetAlertDefinitionByID(int alertDefinitionId)
		{
			CheckAndUpdateSessionId();
			// The bare id is the payload. The handler casts it back to int to resend or to build a
			// placeholder definition.
			s_managementService.GetAlertDefinitionByIDAsync(_userInfo, alertDefinitionId, new CustomUserState(alertDefinitionId, MaxAttemptNumber));
		}

		public event AlertUpdateCompletedCallback AlertAdded;
		public event AlertUpdateCompletedCallback AlertUpdated;
		public event AlertEnabledCompletedCallback AlertEnabled;
		public event AlertIsRecurringSetCompletedCallback AlertIsRecurringSet;
		public event AlertOperationBulkCompletedCallback AlertDeletedBulk;
		public event AlertsListUpdatedCallback AlertsListUpdated;
		public event PingCompletedCallback PingCompleted;
		public event AlertUpdateCompletedCallback AlertGetCompleted;
		public event UserSettingsUpdateCompletedCallback UserSettingsUpdated;
		public event UserSettingsGetCompletedCallback UserSettingsGetCompleted;
		public event ConnectionStatusChangedCallback ConnectionStatusChanged;

		/// <summary>
		/// Result is 1 when the definition's ID is positive, which after success is the ID the
		/// server returned. A definition whose ID is still 0 or negative yields 0.
		/// </summary>
		private void RaiseAlertAdded(AlertDefinition alertDefinition, bool cancelled, Exception error)
		{
			if (AlertAdded != null)
			{
				AlertAdded(
					alertDefinition.AlertDefinitionID > 0 ? 1 : 0,
					alertDefinition,
					cancelled,
					error);
			}
		}

		/// <summary>
		/// Always reports 1 as the result, so success or failure shows only through cancelled and
		/// error.
		/// </summary>
		private void RaiseUserSettingsUpdated(UserSettings userSettings, bool cancelled, Exception error)
		{
			if (UserSettingsUpdated != null)
			{
				UserSettingsUpdated(
					1,
					userSettings,
					cancelled,
					error);
			}
		}

		private void RaiseUserSettingsGet(UserSettings userSettings, bool cancelled, Exception error)
		{
			if (UserSettingsGetCompleted != null)
			{
				UserSettingsGetCompleted(
					1,
					userSettings,
					cancelled,
					error);
			}
		}

		private void RaiseAlertUpdated(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
		{
			if (AlertUpdated != null)
			{
				AlertUpdated(
					result,
					alertDefinition,
					cancelled,
					error);
			}
		}

		private void RaiseAlertEnabled(int result, EnabledCompletedArgs enabledArgs, bool cancelled, Exception error)
		{
			if (AlertEnabled != null)
			{
				AlertEnabled(
					result,
					enabledArgs,
					cancelled,
					error);
			}
		}

		private void RaiseAlertIsRecurringSet(int result, IsRecurringSetCompletedArgs isRecurringSetCompletedArgs, bool cancelled, Exception error)
		{
			if (AlertIsRecurringSet != null)
			{
				AlertIsRecurringSet.Invoke(result, isRecurringSetCompletedArgs, cancelled, error);
			}
		}

		private void RaiseAlertDeletedBulk(int result, System.Collections.Generic.IEnumerable<int> iDs, bool cancelled, Exception error)
		{
			if (AlertDeletedBulk != null)
			{
				AlertDeletedBulk(
					result,
					iDs,
					cancelled,
					error);
			}
		}

		private void RaiseAlertsListUpdated(AlertDefinition[] alertDefinition, bool cancelled, Exception error)
		{
			if (AlertsListUpdated != null)
			{
				AlertsListUpdated(
					alertDefinition,
					cancelled,
					error);
			}
		}

		private void RaisePingCompleted(bool result, bool cancelled, Exception error)
		{
			if (PingCompleted != null)
			{
				PingCompleted(
					result,
					cancelled,
					error);
			}
		}

		/// <summary>
		/// Result is 1 for any non-null definition. The by-ID handler substitutes a placeholder for
		/// null, so through that path the result is always 1.
		/// </summary>
		private void RaiseAlertGetCompleted(AlertDefinition alertDefinition, bool cancelled, Exception error)
		{
			if (AlertGetCompleted != null)
			{
				AlertGetCompleted(
					alertDefinition != null ? 1 : 0,
					alertDefinition,
					cancelled,
					error);
			}
		}

		private void RaiseConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
		{
			if (ConnectionStatusChanged != null)
			{
				ConnectionStatusChanged(connectionStatus, serviceMethodName);
			}
		}

		private void StartConnectionMonitoringThread(string serviceMethodName)
		{
			// Queued for every failed completion that reaches RetryOperation. Extra passes return
			// at once while one is already running.
			ThreadPool.QueueUserWorkItem(MonitorConnectionStatus, serviceMethodName);
		}

		/// <summary>
		/// Pings synchronously until a ping returns true or the wrapper is disposed. The first
		/// failed ping while Online sets Offline and raises ConnectionStatusChanged once; after a
		/// later success, the status returns to Online with a second event. For example, three
		/// failed pings then a success give one Offline event, three two-second sleeps, then one
		/// Online event. Both events are raised on this pool thread.
		/// </summary>
		private void MonitorConnectionStatus(Object userState)
		{
			if (!Monitor.TryEnter(_monitorThread))
			{
				return; //this means that monitor thread is already running, so exit.
			}

			var serviceMethodName = string.Empty;
			if (userState != null)
			{
				serviceMethodName = userState.ToString();
			}

			try
			{
				var isConnected = false;
				while (!_disposed && !isConnected)
				{
					try
					{
						// A thrown exception counts as a failed ping, so network errors keep the
						// loop going instead of ending it.
						isConnected = s_managementService.Ping(_userInfo);
					}
					catch (Exception)
					{
						isConnected = false;
					}

					if (!_disposed && !isConnected && _connectionStatus == ConnectionStatus.Online)
					{
						ClientStation.Log.Debug(Strings.OfflineModeMessage);
						_connectionStatus = ConnectionStatus.Offline;
						RaiseConnectionStatusChanged(ConnectionStatus.Offline, serviceMethodName);
					}

					if (!_disposed)
					{
						Thread.Sleep(PingPeriod);
					}
				}

				// Skipped when the status is still Online, so a pass whose first ping succeeds
				// raises nothing.
				if (!_disposed && _connectionStatus == ConnectionStatus.Offline)
				{
					ClientStation.Log.Debug(Strings.OnlineModeMessage);
					_connectionStatus = ConnectionStatus.Online;
					RaiseConnectionStatusChanged(ConnectionStatus.Online, serviceMethodName);
				}
			}

			finally
			{
				Monitor.Exit(_monitorThread);
			}
		}

		//this method causes to retry previous service invocation if needed, and returns correspondent boolean value
		private bool RetryOperation(MethodInvoker methodInvoker, AsyncCompletedEventArgs e, string methodName)
		{
			// Returns true when the caller must not raise its event: either the call was resent,
			// or the connection is Offline and the failure is withheld. Returns false when the
			// caller should report the failure: the error is not a web, IO or SOAP error, its
			// message holds one of the server markers, or attempts ran out while Online. For
			// example, the counter starts at 5. The first failure drops it to 4, logs attempt 1
			// and resends. The fifth failure drops it to 0, logs attempt 5 and does not resend;
			// while Online this returns false, so the error is reported.
			StartConnectionMonitoringThread(methodName);
			var userstate = (CustomUserState)e.UserState;
			// The counter lives in the shared user state, and each handler passes e.UserState back
			// unchanged, so the decrement carries over to the next resend.
			userstate.AttemptNumber--;
			var errorMessage = e.Error.Message;
			if ((e.Error is WebException || e.Error is System.IO.IOException || e.Error is System.Web.Services.Protocols.SoapException) &&
				!(errorMessage.Contains(ServerErrorMessage) || errorMessage.Contains(ServerUserInputError)))
			{
				ClientStation.Log.DebugFormat(Strings.PAServiceCallFailed, methodName, MaxAttemptNumber - userstate.AttemptNumber);
				if (userstate.AttemptNumber > 0 && _connectionStatus == ConnectionStatus.Online)
				{
					methodInvoker();
					return true;
				}
				return _connectionStatus != ConnectionStatus.Online;
			}
			return false;
		}

		private void CheckAndUpdateSessionId()
		{
			// Needs _userInfo set whenever the shell has a connection. When called off the main
			// window's thread, it reads the connection's session id through a synchronous Invoke,
			// so sessionId is filled before the comparison below. It then stores the id in the
			// user info that every call sends.
			if (_shell != null && _shell.Connection != null)
			{
				var sessionId = _userInfo.SessionId;
				if (_shell != null && _shell.MainWindow != null && _shell.MainWindow.InvokeRequired)
				{
					_shell.MainWindow.Invoke((MethodInvoker)(() =>
					{
						if (_shell != null && _shell.Connection != null)
						{
							sessionId = _shell.Connection.SessionId;
						}
					}));
				}
				else if (_shell != null && _shell.Connection != null)
				{
					sessionId = _shell.Connection.SessionId;
				}
				if (_userInfo.SessionId != sessionId)
				{
					_userInfo.SessionId = sessionId;
				}
			}
		}

		/// <summary>
		/// A true result sets Online but, unlike the monitoring loop, raises no
		/// ConnectionStatusChanged. Errors, cancellation and false results leave the status as it
		/// was.
		/// </summary>
		private void _managementService_PingCompleted(object sender, PingCompletedEventArgs e)
		{
			var result = false;

			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}

			if (result)
			{
				_connectionStatus = ConnectionStatus.Online;
			}

			RaisePingCompleted(result, e.Cancelled, e.Error);
		}

		private void _managementService_UpdateUserSettingsCompleted(object sender, UpdateUserSettingsCompletedEventArgs e)
		{
			var userstate = (CustomUserState)e.UserState;
			var userSettings = (UserSettings)userstate.UserState;

			// On failure, builds a resend with the same settings and user state. If RetryOperation
			// handled the failure, the event is skipped and the next completion decides what to
			// report.
			if (e.Error != null || e.Cancelled)
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.UpdateUserSettingsAsync(_userInfo, userSettings, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.UpdateUserSettingsOperation))
				{
					return;
				}
			}

			RaiseUserSettingsUpdated(userSettings, e.Cancelled, e.Error);
		}

		private void _managementService_GetUserSettingsCompleted(object sender, GetUserSettingsCompletedEventArgs e)
		{
			UserSettings userSettings = null;
			if (e.Error == null && !e.Cancelled)
			{
				userSettings = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.GetUserSettingsAsync(_userInfo, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.GetUserSettingsOperation))
				{
					return;
				}
			}
			// Raised with the received settings on success, or with null when a failure is
			// reported.
			RaiseUserSettingsGet(userSettings, e.Cancelled, e.Error);
		}

		private void _managementService_GetAlertDefinitionByIDCompleted(object sender, GetAlertDefinitionByIDCompletedEventArgs e)
		{
			AlertDefinition alertDefinition = null;
			var userstate = e.UserState as CustomUserState;
			var alertId = (int)userstate.UserState;
			if (e.Error == null && !e.Cancelled)
			{
				alertDefinition = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.GetAlertDefinitionByIDAsync(_userInfo, alertId, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.GetAlertDefinitionOperation))
				{
					return;
				}
			}

			// Replaces a missing result with a placeholder carrying the requested id and an empty
			// trigger condition. Subscribers therefore always get the id, whether the call failed
			// or the server replied with null.
			if (alertDefinition == null)
			{
				alertDefinition = new AlertDefinition {AlertDefinitionID = alertId, TriggerCondition = string.Empty};
			}

			RaiseAlertGetCompleted(alertDefinition, e.Cancelled, e.Error);
		}

		private void _managementService_AddAlertDefinitionCompleted(object sender, AddAlertDefinitionCompletedEventArgs e)
		{
			var userstate = (CustomUserState)e.UserState;
			var alertDefinition = (AlertDefinition)userstate.UserState;

			if (e.Error == null && !e.Cancelled)
			{
				alertDefinition.AlertDefinitionID = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.AddAlertDefinitionAsync(_userInfo, alertDefinition, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.AddAlertDefinitionOperation))
				{
					return;
				}
			}

			RaiseAlertAdded(alertDefinition, e.Cancelled, e.Error);
		}

		private void _managementService_UpdateAlertDefinitionCompleted(object sender, UpdateAlertDefinitionCompletedEventArgs e)
		{
			var userstate = (CustomUserState)e.UserState;
			var alertDefinition = (AlertDefinition)userstate.UserState;
			// Stays 0 unless the call succeeds, so a reported failure reaches AlertUpdated with
			// result 0.
			var result = 0;

			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.UpdateAlertDefinitionAsync(_userInfo, alertDefinition, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.UpdateAlertDefinitionOperation))
				{
					return;
				}
			}

			RaiseAlertUpdated(result, alertDefinition, e.Cancelled, e.Error);
		}

		private void _managementService_EnableAlertDefinitionCompleted(object sender, EnableAlertDefinitionCompletedEventArgs e)
		{
			var userstate = (CustomUserState)e.UserState;
			var enabledArgs = (EnabledCompletedArgs)userstate.UserState;
			var result = 0;

			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.EnableAlertDefinitionAsync(_userInfo, enabledArgs.AlertDefinitionId, enabledArgs.Enabled, e.UserState);
					}
				});
				// Also requires Online status and attempts left. When RetryOperation returns true
				// only because the connection is Offline, this check fails and AlertEnabled is
				// still raised with the error, whereas other handlers return silently while
				// Offline.
				if (RetryOperation(methodInvoker, e, enabledArgs.Enabled
					? Strings.EnableAlertDefinitionOperation : Strings.DisableAlertDefinitionOperation) && _connectionStatus == ConnectionStatus.Online &&
					((CustomUserState)e.UserState).AttemptNumber > 0)
				{
					return;
				}
			}

			RaiseAlertEnabled(result, enabledArgs, e.Cancelled, e.Error);
		}

		private void _managementService_SetAlertDefinitionIsRecurringCompleted(object sender, SetAlertDefinitionIsRecurringCompletedEventArgs e)
		{
			var userstate = (CustomUserState)e.UserState;
			var isRecurringSetCompletedArgs = (IsRecurringSetCompletedArgs)userstate.UserState;
			var result = 0;

			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.SetAlertDefinitionIsRecurringAsync(_userInfo, isRecurringSetCompletedArgs.AlertDefinitionId, isRecurringSetCompletedArgs.IsReccuring, e.UserState);
					}
				});
				// Uses the same extra check as the enable handler, so a failure while Offline is
				// still reported through AlertIsRecurringSet.
				if (RetryOperation(methodInvoker, e, isRecurringSetCompletedArgs.IsReccuring
					? Strings.SettingAlertIsRecurringOperation : Strings.ResettingAlertIsRecurringOperation) && _connectionStatus == ConnectionStatus.Online &&
					((CustomUserState)e.UserState).AttemptNumber > 0)
				{
					return;
				}
			}

			RaiseAlertIsRecurringSet(result, isRecurringSetCompletedArgs, e.Cancelled, e.Error);
		}

		private void _managementService_GetUserAlertDefinitionsCompleted(object sender, GetUserAlertDefinitionsCompletedEventArgs e)
		{
			AlertDefinition[] alertDefinition = null;
			if (e.Error == null && !e.Cancelled)
			{
				alertDefinition = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.GetUserAlertDefinitionsAsync(_userInfo, e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.GetUserAlertDefinitionsOperation))
				{
					return;
				}
			}
			// On a reported failure, subscribers receive a null array together with the error.
			RaiseAlertsListUpdated(alertDefinition, e.Cancelled, e.Error);
		}

		private void _managementService_DeleteAlertDefinitionBulkCompleted(object sender, DeleteAlertDefinitionBulkCompletedEventArgs e)
		{
			var userState = e.UserState as CustomUserState;
			var alertDefinitionIds = userState.UserState as System.Collections.Generic.IEnumerable<int>;
			// Stays 0 unless the call succeeds. The ids passed to subscribers come from user state
			// whether or not the deletion worked.
			var result = 0;
			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}
			else
			{
				MethodInvoker methodInvoker = new MethodInvoker(() =>
				{
					if (s_managementService != null)
					{
						s_managementService.DeleteAlertDefinitionBulkAsync(_userInfo, PriceAlerterUtils.Formatting.FormatIntArrrayToString(alertDefinitionIds), e.UserState);
					}
				});
				if (RetryOperation(methodInvoker, e, Strings.DeleteAlertDefinitionBulkOperation))
				{
					return;
				}
			}

			RaiseAlertDeletedBulk(result, alertDefinitionIds, e.Cancelled, e.Error);
		}

		#endregion
	}
}
