namespace Dalneza.FrontEnd.ClientStation.Helpers
{
	using System;

	
	/// <summary>
	/// The class provides functionality for sending notifications between modules.
	/// Class contains loop notify protection, notifications is blocked until old notification processing inprogress.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ModuleLinkingNotificationHelper<T> : IModuleLinkingNotificationHelper<T>, IDisposable
	{
		private bool _isActive;
		private T _previousNotification;
		private readonly Action<T> _notificationHandler;

		public ModuleLinkingNotificationHelper(Action<T> notificationHandler)
		{
			_notificationHandler = notificationHandler;
			IsEnabled = true;
		}

		public void Notify(T data, ClientStationEvent eventType, IModuleHost host, IModule sender)
		{
			if (CanNotify(data))
			{
				NotifyInternal(data, eventType, host, sender);
			}
		}

		/// <summary>
		/// Gets the flag denoting whether this instance is active.
		/// </summary>
		/// <remarks>
		/// Active means that instance is processing notification inside <see cref="HandleNotification"/> method.
		/// </remarks>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether notifications are enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if notifications are enabled; otherwise, <c>false</c>.
		/// </value>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Sends the notification internal.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="eventType">Type of the event.</param>
		/// <param name="host">The host.</param>
		/// <param name="sender">The sender.</param>
		protected virtual void NotifyInternal(T data, ClientStationEvent eventType, IModuleHost host, IModule sender)
		{
			if (!IsActive)
			{
				SendNotification(data, eventType, host, sender);
			}
		}

		/// <summary>
		/// Sends the notification.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="eventType">Type of the event.</param>
		/// <param name="host">The host.</param>
		/// <param name="sender">The sender.</param>
		protected void SendNotification(T data, ClientStationEvent eventType, IModuleHost host, IModule sender)
		{
			// we should store the received notification to the instance member to use it for comparison
			_previousNotification = data;
			// The data is stored before sending so an echo of the same value is refused by
			// CanNotify.
			host.ModuleLinkingNotify(sender, new NotifyEventArgs(eventType, data));
		}

		/// <summary>
		/// Processes received notification. Sets flag <see cref="IsActive"/>.
		/// </summary>
		/// <param name="data">The data.</param>
		public virtual void HandleNotification(T data)
		{
			try
			{
				_isActive = true;
				// The received value is stored so a handler that raises the same data again does
				// not send it back.
				_previousNotification = data;
				_notificationHandler(data);
			}
			finally
			{
				_isActive = false;
			}
		}

		/// <summary>
		/// Determines whether this instance can notify the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		private bool CanNotify(T data)
		{
			// Default values, repeats of the last data sent or received, and any data while
			// disabled are all dropped.
			return !Equals(data, default(T))
				   && !Equals(data, _previousNotification)
				   && IsEnabled;
		}

		public virtual void Dispose()
		{
		}
	}
}
