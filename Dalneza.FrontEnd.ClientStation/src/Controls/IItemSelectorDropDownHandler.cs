/*
 * Covers drop-down setup and text input for an item picker. ListViewDropDownClosed and
 * ListViewDropDownSelectedItemChanged match the DropDownClosed and SelectedItemChanged events of
 * IItemSelectorListViewDropDown, so they can be subscribed directly.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IItemSelectorDropDownHandler
	{
		void InitializeDropDownHandler( Control inputControl, Control positionControl );
		bool IsDropDownHandlerInitialized { get; }
		void ListViewDropDownClosed( object sender, DropDownClosedEventArgs e );
		void ListViewDropDownSelectedItemChanged( object sender, System.EventArgs e );
		void ActivateDropDownHandler();
		void TextInputChanged( string newText );
	}
}
