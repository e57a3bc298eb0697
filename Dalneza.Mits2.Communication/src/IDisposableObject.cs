/*
 * Adds an IsDisposed query to IDisposable so callers can check an object's state before using it.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	public interface IDisposableObject : IDisposable 
	{
		#region Public Properties

		/// <summary>
		/// Returns true if the object has been disposed.
		/// </summary>
		bool IsDisposed { get; }
		#endregion Public Properties
	}
}
