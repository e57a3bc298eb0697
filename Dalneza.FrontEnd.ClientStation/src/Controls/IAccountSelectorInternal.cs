/*
 * Widens the account picker for internal use by joining IAccountSelector with IItemSelector. It
 * adds drag-and-drop hooks served by an IAccountSelectorOwner, which builds the drag object,
 * decides whether a drop is accepted and applies it.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;
using IAccountSelector = Dalneza.FrontEnd.ClientStation.Controls.IAccountSelector;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IAccountSelectorInternal : IAccountSelector, IItemSelector
	{
		string DefaultBaseCurrency { get; }
		bool ContainsAccount( string accountId );
		void DoDragDrop( object dragObject );

		IAccountSelectorOwner Owner { get; set; }

		IEnumerable<Account> Accounts { get; }

		bool IsGroupSelectable( Account group );
	}

	public interface IAccountSelectorOwner
	{
		object GetDragObject();
		bool AcceptsDragObject( System.Windows.Forms.DragEventArgs dragData );
		void ApplyDragObject( System.Windows.Forms.DragEventArgs dragData );
	}
}
