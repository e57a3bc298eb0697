/*
 * Models a tree branch that owns a lazily created child list and keeps each child's Parent
 * pointing back at itself. Children are attached only through Add and AddRange, which set Parent
 * before storing. Clone rebuilds the subtree through Add, so copied children point at the copy.
 * Search records a text match in fixed slots of a caller-supplied array, which
 * DynamicStoreInstrumentTreeElement.Search also fills.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.Collections.Generic;

	public class DynamicStoreBranchElement : DynamicStoreTreeElement
	{
		/// <summary>
		/// Branches start collapsed; Clone carries this value over, but ShallowCopy does not.
		/// </summary>
		public bool Collapsed { get; set; } = true;

		public DynamicStoreBranchElement(string text, ElementType type)
			: base(text, type)
		{
		}

		/// <summary>
		/// Stays null until the first Add or AddRange, so readers must check for null rather than
		/// for an empty list.
		/// </summary>
		public List<DynamicStoreTreeElement> Children { get; private set; }
		public override string Text { get; set; }

		public void Add(DynamicStoreTreeElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}

			element.Parent = this;
			var parent = element.Parent.ElementType;

			if (this.Children == null)
			{
				this.Children = new List<DynamicStoreTreeElement>();
			}

			this.Children.Add(element);
		}

		public void AddRange(List<DynamicStoreTreeElement> elements)
		{
			if (elements == null)
			{
				throw new ArgumentNullException(nameof(elements));
			}

			// A null entry throws here, after earlier entries already point at this branch but
			// before any are stored.
			foreach (DynamicStoreTreeElement element in elements)
			{
				element.Parent = this;
			}

			if (this.Children == null)
			{
				this.Children = new List<DynamicStoreTreeElement>();
			}

			this.Children.AddRange(elements);
		}

		public override void RemoveDynamicTreeNodeReference()
		{
			// Clears the node link depth-first: every descendant first, then this branch.
			if (this.Children != null)
			{
				foreach (DynamicStoreTreeElement child in this.Children)
				{
					child.RemoveDynamicTreeNodeReference();
				}
			}

			base.RemoveDynamicTreeNodeReference();
		}

		protected override DynamicStoreTreeElement ShallowCopyInternal()
		{
			return new DynamicStoreBranchElement(this.Text, this.ElementType);
		}

		public override DynamicStoreTreeElement Clone()
		{
			// Children are cloned recursively and attached through Add, so each copied child's
			// Parent is the copy; Node is not copied.
			var copy = new DynamicStoreBranchElement(this.Text, this.ElementType);

			if (this.Children != null)
			{
				foreach (DynamicStoreTreeElement child in this.Children)
				{
					copy.Add(child.Clone());
				}
			}

			copy.Collapsed = this.Collapsed;
			copy.ImageIndex = this.ImageIndex;

			return copy;
		}

		/// <summary>
		/// Requires at least nine slots. Slot 3 takes a first word equal to toFind, slot 7 a prefix
		/// and slot 8 a substring, and the method stops early when a stronger slot is already
		/// taken. For example, with Text "Energy Futures" and toFind "energy", the group is
		/// "Energy", which is equal ignoring case, so slot 3 is set.
		/// </summary>
		public bool Search(string toFind, ref DynamicStoreTreeElement[] foundNodes)
		{
			if (foundNodes.Length < 9)
			{
				return false;
			}

			if (foundNodes[2] != null)
			{
				return false;
			}

			if (foundNodes[3] != null)
			{
				return false;
			}

			var index = this.Text.IndexOf(" ", StringComparison.InvariantCultureIgnoreCase);
			// Text with no space, or with a space at index 0, is compared whole.
			var group = index > 0 ? this.Text.Substring(0, index) : this.Text;

			if (string.Compare(group, toFind, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				foundNodes[3] = this;
				return true;
			}

			if (foundNodes[6] != null || foundNodes[5] != null || foundNodes[4] != null || foundNodes[2] != null)
			{
				return false;
			}

			if (foundNodes[7] == null && this.Text.StartsWith(toFind, StringComparison.InvariantCultureIgnoreCase))
			{
				foundNodes[7] = this;
				return true;
			}

			if (foundNodes[7] != null)
			{
				return false;
			}

			if (foundNodes[8] == null && this.Text.IndexOf(toFind, StringComparison.InvariantCultureIgnoreCase) != -1)
			{
				foundNodes[8] = this;
				return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			var other = (DynamicStoreBranchElement)obj;
			var temp = base.Equals(other);

			if (temp)
			{
				temp = this.GetHashCode() == other.GetHashCode();
			}

			return temp;
		}

		public override int GetHashCode()
		{
			// Force equality on content and not on object instance/reference.
			return 0;
		}

		public static bool operator ==(DynamicStoreBranchElement element1, DynamicStoreBranchElement element2)
		{
			return Equals(element1, element2);
		}

		public static bool operator !=(DynamicStoreBranchElement element1, DynamicStoreBranchElement element2)
		{
			return !Equals(element1, element2);
		}
	}
}
