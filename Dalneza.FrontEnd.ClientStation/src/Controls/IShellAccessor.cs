/*
 * Gives an item's text and image index; GetItemImageIndex has the same signature as in
 * IItemSelectorBehavior.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IShellAccessor
	{
		string GetItemText( object item );
		int GetItemImageIndex( object item );
	}
}
