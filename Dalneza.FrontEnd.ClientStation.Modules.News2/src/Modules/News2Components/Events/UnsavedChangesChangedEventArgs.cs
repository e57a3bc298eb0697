using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events
{
	/// <summary>
	/// Raised when the advanced search comes to have, or no longer has, unsaved changes.
	/// </summary>
	public class UnsavedChangesChangedEventArgs : EventArgs
	{
		public bool HasUnsavedChanges { get; private set; }

		public UnsavedChangesChangedEventArgs(bool hasUnsavedChanges)
		{
			HasUnsavedChanges = hasUnsavedChanges;
		}
	}
}
