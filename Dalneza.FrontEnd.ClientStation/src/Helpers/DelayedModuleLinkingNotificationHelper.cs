/*
 * Variant of the module-linking helper that queues outgoing notifications on a
 * DelayedMethodCallDispatcher, built from the sync handle and interval, instead of sending them at
 * once. It drops any notification raised while an incoming one is being handled.
 */
namespace Dalneza.FrontEnd.ClientStation.Helpers
{
	using System;

	using Dalneza.FrontEnd.ClientStation;

	using Timer = System.Threading.Timer;

	/// <summary>
	/// the class provides functionality for delayed sending notifications between modules.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class DelayedModuleLinkingNotificationHelper<T> : ModuleLinkingNotificationHelper<T>
	{
		#region Fields 

		private readonly DelayedMethodCallDispatcher _callDispatcher;

		/// <summary>
		/// False only while HandleNotification runs.
		/// </summary>
		private bool _canNotifyAsync = true;

		#endregion // Fields

		#region Constructors

		public DelayedModuleLinkingNotificationHelper(Action<T> notificationHandler, System.ComponentModel.ISynchronizeInvoke handle, int interval)
			: base(notificationHandler)
		{
			_callDispatcher = new DelayedMethodCallDispatcher(handle, interval);
		}

		#endregion // Constructors

		#region Overrides of ModuleLinkingNotificationHelper<T>

		/// <summary>
		/// Replaces the base IsActive check with _canNotifyAsync; accepted notifications go to the
		/// dispatcher as SendNotification plus its four arguments in order.
		/// </summary>
		protected override void NotifyInternal(T data, ClientStationEvent eventType, IModuleHost host, IModule sender)
		{
			if (_canNotifyAsync)
			{
				_callDispatcher.RegisterEvent(
					new Action<T, ClientStationEvent, IModuleHost, IModule>(SendNotification), 
					new object[] { data, eventType, host, sender });
			}
		}

		public override void HandleNotification(T data)
		{
			try
			{
				// Do not dispatch notifications from handler
				// for avoid loop events.
				_canNotifyAsync = false;
				base.HandleNotification(data);
			}
			finally
			{
				// Reset in finally, so an exception in the handler does not block later
				// notifications.
				_canNotifyAsync = true;
			}
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer path passes false, so the dispatcher is disposed only through Dispose.
		/// </summary>
		~DelayedModuleLinkingNotificationHelper()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				_callDispatcher.Dispose();
			}
		}

		#endregion
	}
}
