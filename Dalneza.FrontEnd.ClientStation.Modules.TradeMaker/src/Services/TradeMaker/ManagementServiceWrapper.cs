#region Using directives

using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.IO;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules.ManagementService;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Services.TradeMaker
{
	/// <summary>
	/// Wrapper class for ManagementService service.
	/// </summary>
	public class ManagementServiceWrapper : ITMCommunication, IDisposable
	{
		#region Consts, fields and properties

		/// <summary>
		/// Each call starts with 5 attempts. RetryOperation decrements before testing "&gt; 0", so
		/// one call plus at most 4 reissues reach the service.
		/// </summary>
		private const int MaxAttemptNumber = 5;

        /// <summary>
        /// Delay in milliseconds between synchronous pings while the monitoring loop waits for the
        /// service to answer again.
        /// </summary>
        private const int PingPeriod = 2000;

        /// <summary>
        /// Errors whose message contains this text come from the server itself and are never
        /// retried.
        /// </summary>
        private const string ServerErrorMessage = "Please contact technical support using the following identifier";

		/// <summary>
		/// Guards the replacement of the static service object in InitializeConnection.
		/// </summary>
		private static readonly object s_syncRoot = new object();

		private IShell _shell;

		private volatile bool _disposed;

		/// <summary>
		/// Static, so it is shared by every wrapper instance: disposing any instance detaches,
		/// disposes and clears it for all of them.
		/// </summary>
		private static ManagementService s_managementService;

		private UserInfo _userInfo;

		private volatile ConnectionStatus _connectionStatus;

		/// <summary>
		/// Lock object only. Holding it marks that a monitoring loop is running, so at most one
		/// loop pings at a time.
		/// </summary>
		private readonly object _monitorThread = new object();

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Initializes a new instance of the ManagementServiceWrapper class.
		/// </summary>
		public ManagementServiceWrapper(IShell shell)
		{
            _shell = shell;
		}

		/// <summary>
		/// Disposes the ManagementServiceWrapper instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing unsused resources such as service object.
		/// </summary>
		/// <param name="disposing">Indicates whether managed objects should be disposed</param>
		private void Dispose(bool disposing)
		{
			if (_disposed == false)
			{
				if (s_managementService != null)
				{
					// Handlers are detached before disposal so completions that arrive afterwards
					// no longer reach this instance.
					s_managementService.GetUserSettingsTMCompleted -= _managementService_GetUserSettingsTMCompleted;
					s_managementService.UpdateUserSettingsTMCompleted -= _managementService_UpdateUserSettingsCompleted;
					s_managementService.PingCompleted -= _managementService_PingCompleted;
                    s_managementService.Proxy = null; 
					s_managementService.Dispose();
					s_managementService = null;
				}

				_userInfo = null;
				if (disposing && _shell != null) _shell = null;
			}
	
			// Set outside the block so a second Dispose call does nothing.
			_disposed = true;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or sets userInfo.
		/// Used for security check
		/// </summary>
		public UserInfo UserInfo
		{
			get { return _userInfo; }
			set { _userInfo = value; }
		}

		/// <summary>
		/// Current connection status.
		/// </summary>
		public ConnectionStatus ConnectionStatus
		{
			get { return _connectionStatus; }
		}

		/// <summary>
		/// Initializes ManagementService object.
		/// </summary>
		/// <param name="settings">Settings to use for service.</param>
		/// <param name="userInfo">User that makes requests.</param>
        public void InitializeConnection(TMCommunicationSettings settings, UserInfo userInfo)
		{
			lock (s_syncRoot)
			{
				// Each call replaces the shared service, and the handlers below are attached to
				// the new object only.
				s_managementService = new ManagementService(settings.ManagementServiceUrl);

				s_managementService.GetUserSettingsTMCompleted	+= _managementService_GetUserSettingsTMCompleted;
				s_managementService.UpdateUserSettingsTMCompleted	+= _managementService_UpdateUserSettingsCompleted;
                s_managementService.PingCompleted += _managementService_PingCompleted;

                // Without a shell the service keeps its default proxy.
                if (_shell != null)
                {
                    s_managementService.Proxy = HttpHelper.CreateProxy(_shell.Settings);
                }
			
				_userInfo = userInfo;
			}
		}

		/// <summary>
		/// Verifies if the remote web server is online.
		/// </summary>
		public void Ping()
		{
			s_managementService.PingAsync(_userInfo, new CustomUserState(Guid.NewGuid(), MaxAttemptNumber));
		}

		/// <summary>
		/// Updates user specific settings for TradeMaker application.
		/// </summary>
		/// <param name="userSettings">User settings for TradeMaker application.</param>
		public void UpdateUserSettingsTM(UserSettingsTM userSettings)
		{
			// The settings travel in the user state so the completion handler can reissue the same
			// update and report it.
			s_managementService.UpdateUserSettingsTMAsync(_userInfo, userSettings, new CustomUserState(userSettings, MaxAttemptNumber));
		}

		/// <summary>
		/// Reads user specific settings for TradeMaker application.
		/// </summary>
		public void GetUserSettingsTM()
		{
			s_managementService.GetUserSettingsTMAsync(_userInfo, new CustomUserState(new Guid(), MaxAttemptNumber));
		}

		#endregion

		#region Events

		/// <summary>
		/// Event is raised when verification web server is online completes.
		/// </summary>
		public event PingCompletedCallback PingCompleted;

		/// <summary>
		/// Event is raised when update of TradeMaker user settings completes.
		/// </summary>
		public event TMUserSettingsUpdateCompletedCallback UserSettingsUpdated;

		/// <summary>
		/// Event is raised when get user settings for TradeMaker completes.
		/// </summary>
		public event TMUserSettingsGetCompletedCallback UserSettingsGetCompleted;

		/// <summary>
		/// Event is raised when connection status is changed.
		/// </summary>
		public event ConnectionStatusChangedCallback ConnectionStatusChanged;

		private void RaiseUserSettingsUpdated(UserSettingsTM userSettings, bool cancelled, Exception error)
		{
			if (UserSettingsUpdated != null) UserSettingsUpdated(UserStateType.UpdateUserSettings, userSettings, cancelled, error);
		}

		private void RaiseUserSettingsGet(UserSettingsTM userSettings, bool cancelled, Exception error)
		{
            if (UserSettingsGetCompleted != null) UserSettingsGetCompleted(UserStateType.UpdateUserSettings, userSettings, cancelled, error);
		}

		private void RaisePingCompleted(bool result, bool cancelled, Exception error)
		{
			if (PingCompleted != null) PingCompleted(result, cancelled, error);
		}

		private void RaiseConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
		{
			if (ConnectionStatusChanged != null) ConnectionStatusChanged(connectionStatus, serviceMethodName);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Starts thread that monitors connection status.
		/// </summary>
		private void StartConnectionMonitoringThread(string serviceMethodName)
		{
			// Queued on every failed call. A second queued item returns at once while a loop
			// already holds the monitor lock.
			ThreadPool.QueueUserWorkItem(MonitorConnectionStatus, serviceMethodName);
		}

		/// <summary>
		/// Monitors connection status.
		/// </summary>
		/// <param name="userState">Current user state.</param>
		private void MonitorConnectionStatus(object userState)
		{
			// If thread is locked, then it is not needed to start another monitoring thread.			
			if (Monitor.TryEnter(_monitorThread) == false) return;

			string serviceMethodName = string.Empty;
			if (userState != null) serviceMethodName = userState.ToString();

			try
			{
				bool connected = false;

				// Pings synchronously every PingPeriod until the service answers true or the
				// wrapper is disposed. A thrown exception counts as not connected.
				while (_disposed == false && connected == false)
				{
					try
					{
						connected = s_managementService.Ping(_userInfo);
					}
					catch (Exception)
					{
						connected = false;
					}

					// Offline is raised only on the Online-to-Offline transition, so one outage
					// raises it once.
					if (_disposed == false && connected == false && _connectionStatus == ConnectionStatus.Online)
					{
						_connectionStatus = ConnectionStatus.Offline;						
						RaiseConnectionStatusChanged(ConnectionStatus.Offline, serviceMethodName);
					}
					
					// Start another sleeping richt after ping to avoid raising of connection status change event if disposed.					
					if (_disposed == false) Thread.Sleep(PingPeriod);
				}				

				// Online is raised only if the status was Offline. Both status events fire on a
				// thread-pool thread, not the UI thread.
				if (_disposed == false && _connectionStatus == ConnectionStatus.Offline)
				{
					_connectionStatus = ConnectionStatus.Online;
					RaiseConnectionStatusChanged(ConnectionStatus.Online, serviceMethodName);
				}
			}
			finally
			{
				Monitor.Exit(_monitorThread);
			}
		}

		/// <summary>
		/// Decides if it is needed to perform a retry for operation that ended mit error.
		/// </summary>
		/// <param name="methodInvoker">Delegate to perform asynchronous call to service.</param>
		/// <param name="e">Event argunts to detect error.</param>
		/// <param name="methodName">Name of the method that invoked this retry function</param>
		/// <returns>Boolean value that indicates if retry logic is needed.</returns>
		private bool RetryOperation(MethodInvoker methodInvoker, AsyncCompletedEventArgs e, string methodName)
		{
			StartConnectionMonitoringThread(methodName);

			// The user state must be a CustomUserState. The decrement changes the object that
			// retries pass along again, so the count carries over between attempts.
			CustomUserState customUserState = (CustomUserState)e.UserState;
			customUserState.AttemptNumber--;

			string error = e.Error.Message;
			// Only transport failures (WebException, IOException, SoapException) are retried.
			// Returning false makes the caller raise completion with the error.
			if ((e.Error is WebException || e.Error is IOException || e.Error is SoapException) == false || error.Contains(ServerErrorMessage))
			{
				return false;
			}

			// A reissue happens only while attempts remain and the status is still Online.
			if (customUserState.AttemptNumber > 0 && _connectionStatus == ConnectionStatus.Online)
			{
				methodInvoker();				
				return true;
			}
			else
			{
				// While Offline, or when attempts run out while Online, it returns false, and the
				// error is reported.
				return false;
			}
		}

		private void _managementService_PingCompleted(object sender, PingCompletedEventArgs e)
		{
			bool result = false;

			if (e.Error == null && !e.Cancelled)
			{
				result = e.Result;
			}

			// A successful ping sets Online here, but a failed ping does not set Offline; only the
			// monitoring loop does that.
			if (result) _connectionStatus = ConnectionStatus.Online;
			RaisePingCompleted(result, e.Cancelled, e.Error);
		}

		private void _managementService_UpdateUserSettingsCompleted(object sender, UpdateUserSettingsTMCompletedEventArgs e)
		{
			UserSettingsTM userSettings = (UserSettingsTM)(((CustomUserState)e.UserState).UserState);

			if (e.Error != null || e.Cancelled)
			{
                // Reuses e.UserState so the decremented attempt count and the same settings go
                // into the retry.
                MethodInvoker methodInvoker = delegate { s_managementService.UpdateUserSettingsTMAsync(_userInfo, userSettings, e.UserState); };

				if (RetryOperation(methodInvoker, e, string.Empty)) return;
			}

			RaiseUserSettingsUpdated(userSettings, e.Cancelled, e.Error);
		}

		private void _managementService_GetUserSettingsTMCompleted(object sender, GetUserSettingsTMCompletedEventArgs e)
		{
			UserSettingsTM userSettings = null;

			if (e.Error == null && !e.Cancelled)
			{
				userSettings = e.Result;
			}
			else
			{
                // Reuses e.UserState so the remaining attempt count carries into the retry.
                MethodInvoker methodInvoker = delegate { s_managementService.GetUserSettingsTMAsync(_userInfo, e.UserState); };

				if (RetryOperation(methodInvoker, e, string.Empty)) return;
			}

			RaiseUserSettingsGet(userSettings, e.Cancelled, e.Error);
		}

		#endregion

		#region CustomUserState class

		/// <summary>
		/// Carries the remaining attempt budget and the caller's payload through each asynchronous
		/// call and its retries.
		/// </summary>
		private class CustomUserState
		{
			#region Constructors

			public CustomUserState(object userState, int attemptNumber)
			{
				AttemptNumber = attemptNumber;
				UserState = userState;
			}

			#endregion

			#region Public Members
	
			public int AttemptNumber
			{
				get; set;
			}

			public object UserState
			{
				get;
				private set;
			}

			#endregion
		}

		#endregion
	}
}
