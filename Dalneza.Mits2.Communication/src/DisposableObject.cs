using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Base class for disposable objects, tracking whether the instance has been disposed.
	/// </summary>
	public abstract class DisposableObject : IDisposableObject
	{
		#region Private fields

		// Lock object guarding disposal from Dispose() and the finalizer.
		private readonly object _syncRoot = true;
		private volatile Boolean _disposed;

		#endregion

		#region Must be implemented in derived class

		/// <summary>
		/// Disposes this object and all owned resources.
		/// </summary>
		protected abstract void Dispose(Boolean disposing);

		#endregion

		#region Destructor

		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		~DisposableObject()
		{
			lock(_syncRoot)
			{
				// The lock with the flag ensures Dispose(false) never runs after an explicit
				// Dispose has finished.
				if(!_disposed)
				{
					Dispose(false);
				}
			}
		}

		#endregion

		#region Public interface

		protected DisposableObject()
		{
		}

		public Boolean IsDisposed
		{
			get { return _disposed; }
		}

		/// <summary>
		/// Checks whether this instance has been disposed.
		/// </summary>
		protected void CheckNotDisposed()
		{
			if(IsDisposed)
				throw new ObjectDisposedException(GetType().Name);
		}

		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		public virtual void Dispose()
		{
			lock(_syncRoot)
			{
				if(!_disposed)
				{
					//Dispose this class instance.
					Dispose(true);
					// The flag is set only after Dispose(true) returns, so an exception there
					// leaves the object not marked as disposed.
					_disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}
		#endregion
	}
}
