/*
 * A TreeNode that also carries a string Id, a Location, an Enabled flag and a list of child items,
 * so it can act as a string tree item in the selection panes. Equality and hashing look only at
 * the runtime type and Id. Two nodes of the same type with the same Id therefore count as equal
 * even when their text differs. Clone copies the extra properties onto the node that the base
 * TreeNode clone produces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	#region Class MultiSelectionStringTreeNode

	public class MultiSelectionStringTreeNode : TreeNode, IMultiSelectionStringTreeItem
	{
		#region Private members

		private int _hashCode;
		private readonly List<IMultiSelectionStringTreeItem> _children = new List<IMultiSelectionStringTreeItem>();

		#endregion Private members

		#region Constructors

		/// <summary>
		/// Constructor to be used in TreeViewEx
		/// </summary>
		public MultiSelectionStringTreeNode()
		{
			// With a null Id, GetHashCode returns 0 and Equals matches any other node of the same
			// type whose Id is also null.
			Id = null;
			Location = 0;
			Enabled = true;
		}

		/// <summary>
		/// Constructor to be used in TreeView
		/// </summary>
		public MultiSelectionStringTreeNode(string id, string text)
			: base(text)
		{
			// The Id is required here because it is the only thing equality depends on.
			if (String.IsNullOrEmpty(id)) throw new ArgumentException("Id should have a value", "id");
			Id = id;
			Enabled = true;
		}

		public MultiSelectionStringTreeNode(string id, string text, bool enabled)
			: base(text)
		{
			if (String.IsNullOrEmpty(id)) throw new ArgumentException("Id should have a value", "id");
			Id = id;
			Enabled = enabled;
			// A disabled node is drawn in a dimmed color; Enabled has a private setter, so this
			// state is fixed once the node is built.
			if (!Enabled)
			{
				ForeColor = ColorHelper.GetDimmedColor(ForeColor);
			}
		}

		#endregion Constructors

		#region IMultiSelectionStringTreeItem Members

		public string Id { get; private set; }

		public int Location { get; set; }

		public bool Enabled { get; private set; }

		public List<IMultiSelectionStringTreeItem> Children
		{
			get { return _children; }
		}

		#endregion

		#region IMultiSelectionStringItem Members

		string IMultiSelectionStringItem.Text
		{
			get { return Text; }
		}

		#endregion IMultiSelectionStringItem Members

		#region Overriden Methods (System.Object)

		public override string ToString()
		{
			// For Id "7" and text "North" this gives "Id:7, Text:TreeNode: North", since the base
			// TreeNode ToString adds its own prefix to the text.
			return string.Format(CultureInfo.InvariantCulture, "Id:{0}, Text:{1}", Id ?? string.Empty, base.ToString());
		}

		// Oversimplification of equality is dangerous!
		public override bool Equals(object obj)
		{
			if (obj == null) return false;

			// Only the type and Id are compared; Text, Location and Enabled play no
			// part.
			if (GetType() != obj.GetType())
				return false;

			var item = (MultiSelectionStringTreeNode)obj;

			if (!string.Equals(Id, item.Id, StringComparison.Ordinal))
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			// The hash is stored after it is first computed; Id is only set inside this class, so
			// the stored value stays valid. Zero means not yet computed, so an Id whose hash is 0
			// is hashed again on every call.
			if (_hashCode == 0 && Id != null)
			{
				_hashCode = Id.GetHashCode();
			}
			return _hashCode;
		}

		public static bool operator ==(MultiSelectionStringTreeNode treeNode1, MultiSelectionStringTreeNode treeNode2)
		{
			// The static object.Equals returns true for two nulls and false when only one is null,
			// and otherwise calls the Equals override.
			return Equals(treeNode1, treeNode2);
		}

		public static bool operator !=(MultiSelectionStringTreeNode treeNode1, MultiSelectionStringTreeNode treeNode2)
		{
			return !Equals(treeNode1, treeNode2);
		}

		#endregion Overriden Methods (System.Object)

		#region Overriden Methods (System.ICloneable)

		public override object Clone()
		{
			var multiSelectionStringTreeNode = (MultiSelectionStringTreeNode)base.Clone();
			// The base clone knows nothing of Id, Location or Enabled, so they are copied here;
			// the private setters can be reached because this code is inside the class.
			multiSelectionStringTreeNode.Id = Id;
			multiSelectionStringTreeNode.Location = Location;
			multiSelectionStringTreeNode.Enabled = Enabled;
			return multiSelectionStringTreeNode;
		}

		#endregion Overriden Methods (System.ICloneable)
	}

	#endregion Class MultiSelectionStringTreeNode
}
