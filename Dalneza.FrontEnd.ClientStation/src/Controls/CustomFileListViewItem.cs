/*
 * Builds a list view item from a CustomFileListViewItemData, copying the image key only when it is
 * not null.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public class CustomFileListViewItem : ListViewItem
	{
		public CustomFileListViewItem(CustomFileListViewItemData itemData) : base()
		{
			this.Text = itemData.Text;
			this.Name = itemData.Name;
			this.ToolTipText = itemData.ToolTipText;
			if (itemData.ImageKey != null)
			{
				this.ImageKey = itemData.ImageKey;
			}

			this.Tag = itemData.Tag;
		}
	}
}
