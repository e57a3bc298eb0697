/*
 * Lists what an item picker control offers its helpers: width, text and button refresh, selection
 * and image index, plus a window handle through IWin32Window.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IItemSelector : IWin32Window
	{
		int Width { get; }
		void SetInputTextBoxText();
		void EnableDropDownButton( bool enableButton );
		void SetNewItemSelection();
		void SetCurrentItemImageIndex( int currentItemImageIndex );
	}
}
