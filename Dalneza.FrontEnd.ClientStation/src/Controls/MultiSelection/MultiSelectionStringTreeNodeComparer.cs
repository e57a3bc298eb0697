using System.Collections;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	/// <summary>
	/// Implements the IComparer interface.
	/// </summary>
	public class MultiSelectionStringTreeNodeComparer: IComparer
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public MultiSelectionStringTreeNodeComparer()
		{
		}

		/// <summary>
		/// Compares two Tree Nodes based on the Node's location.
		/// </summary>
		public int Compare(object x, object y)
		{
		    // Orders by Location, ascending. Null or objects of any other type compare equal to
		    // everything.
		    MultiSelectionStringTreeNode node1 = x as MultiSelectionStringTreeNode;
		    MultiSelectionStringTreeNode node2 = y as MultiSelectionStringTreeNode;
		    if (node1 != null && node2 != null)
		    {
		        if (node1.Location < node2.Location)
		        {
		            return -1;
		        }
		        if (node1.Location > node2.Location)
		        {
		            return 1;
		        }
		    }

		    return 0;
		}
    }
}
