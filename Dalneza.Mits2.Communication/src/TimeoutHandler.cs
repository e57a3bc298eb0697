using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Manages timers that can be set as System.Threading.Timer.
	/// </summary>
    public sealed class TimeoutHandler<T> : DisposableObject
	{
		#region TimerInfo class

		private class TimerInfo
		{
			public readonly Timer Timer;
			public readonly Action<T> Callback;

			public TimerInfo(Timer timer, Action<T>callback)
			{
				Timer = timer;
				Callback = callback;
			}
		}

		#endregion

		#region Dictionary of timers

		private readonly Dictionary<T, TimerInfo> _timers = new Dictionary<T, TimerInfo>();

		#endregion

		/// <summary>
		/// Disposes the specified disposing.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				Clear();
		}

		/// <summary>
		/// Sets the timeout.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="timeout">The timeout.</param>
		/// <param name="callback"></param>
		public void SetTimeout(T key, TimeSpan timeout, Action<T> callback)
		{
			CheckNotDisposed();

			if(callback == null)
				throw new ArgumentNullException("callback");

			TimerInfo info;
			lock(_timers)
			{
				if(! _timers.TryGetValue(key, out info))
				{
					// The timer is created stopped and started below outside the lock; an existing
					// key keeps its first callback and is only rescheduled.
					info = new TimerInfo(new Timer(OnTimer, key, Timeout.Infinite, Timeout.Infinite), callback);
					_timers.Add(key, info);
				}
			}

			// A single shot: the period is infinite, so each SetTimeout fires at most once.
			info.Timer.Change((long)timeout.TotalMilliseconds, Timeout.Infinite);
		}

		/// <summary>
		/// Removes the timeout.
		/// </summary>
		/// <param name="key"></param>
		public void RemoveTimeout(T key)
		{
			RemoveTimeout(key, false);
		}

		/// <summary>
		/// Removes all timers.
		/// </summary>
		public void Clear()
		{
			lock(_timers)
			{
				foreach(var timer in _timers.Values)
				{
					timer.Timer.Dispose();
				}
				_timers.Clear();
			}
		}

		/// <summary>
		/// Clears all timers which does not match specified predicate.
		/// </summary>
		/// <param name="match">The false will remove timer specified by key.</param>
		public void ClearIfNot(Predicate<T> match)
		{
			lock(_timers)
			{
				var removeList = new List<T>();

				// Keys are collected first because the dictionary cannot be changed while it is
				// being enumerated.
				foreach(T key in _timers.Keys)
				{
				    if(! match(key))
				    {
				    	_timers[key].Timer.Dispose();
				    	removeList.Add(key);
				    }
				}

				removeList.ForEach(key => _timers.Remove(key));
			}
		}

		private void RemoveTimeout(T key, bool fireCallback)
		{
			TimerInfo info = null;
			lock(_timers)
			{
				if(_timers.TryGetValue(key, out info))
				{
					info.Timer.Dispose();
					_timers.Remove(key);
				}
			}

			// The callback runs outside the lock so it may call SetTimeout or RemoveTimeout again
			// without deadlock.
			if(info != null && fireCallback)
			{
				info.Callback(key);
			}
		}

		/// <summary>
		/// The entry is removed before the callback runs, so a timer that fires after removal finds
		/// nothing and stays silent.
		/// </summary>
		private void OnTimer(object state)
		{
			if(IsDisposed)
				return;

			var key = (T) state;
			RemoveTimeout(key, true);
		}
	}
}
