/*
 * Abstract base of every store tree element. It fixes the element type at construction, tracks the
 * parent and the attached DynamicTreeNode, and supplies copying, similarity and hash-based
 * equality for subclasses to refine. ShallowCopy calls the subclass's ShallowCopyInternal and then
 * copies ImageIndex onto the result.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.Drawing;

	public abstract class DynamicStoreTreeElement
	{
		private const int NoIndex = -1;

		private int _hashCode;

		protected DynamicStoreTreeElement(string text, ElementType type)
		{
			// ElementType.None is rejected. Text goes through the abstract setter, which runs the
			// subclass's setter before that subclass's constructor body.
			if (type == ElementType.None)
			{
				throw new ArgumentException("Type cannot be ElementType.None");
			}

			this.Text = text;
			this.ElementType = type;
		}

		public abstract string Text { get; set; }
		public ElementType ElementType { get; private set; }
		/// <summary>
		/// Holds NoIndex (-1) until an image is assigned.
		/// </summary>
		public int ImageIndex { get; set; } = NoIndex;
		public DynamicTreeNode Node { get; set; }
		public DynamicStoreTreeElement Parent { get; protected internal set; }
		public virtual string ToolTipText => null;
		public virtual Color ForeColor => Color.Empty;

		public abstract DynamicStoreTreeElement Clone();

		public virtual void RemoveDynamicTreeNodeReference()
		{
			this.Node = null;
		}

		public DynamicStoreTreeElement ShallowCopy()
		{
			var copy = this.ShallowCopyInternal();
			if (copy != null)
			{
				copy.ImageIndex = this.ImageIndex;
			}

			return copy;
		}

		protected abstract DynamicStoreTreeElement ShallowCopyInternal();

		public virtual bool IsSimilar(DynamicStoreTreeElement other)
		{
			// Unlike Equals, this also compares ImageIndex and the current Text.
			return other != null
				&& this.GetType() == other.GetType()
				&& this.ElementType == other.ElementType
				&& this.Text == other.Text
				&& this.ImageIndex == other.ImageIndex;
		}

		public override string ToString()
		{
			// For example, Text "IBM" with ElementType.Instrument gives "IBM (Instrument)".
			return $"{this.Text} ({this.ElementType})";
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

			var other = (DynamicStoreTreeElement)obj;
			return this.GetHashCode() == other.GetHashCode();
		}

		public override int GetHashCode()
		{
			// The hash is computed once as the Text hash XOR the ElementType hash and then cached,
			// so a later Text change leaves it unchanged. A null Text contributes nothing, and a
			// result of 0 is recomputed on the next call.
			if (this._hashCode == 0)
			{
				if (this.Text != null)
				{
					this._hashCode = this.Text.GetHashCode();
				}

				this._hashCode ^= this.ElementType.GetHashCode();
			}

			return this._hashCode;
		}

		public static bool operator ==(DynamicStoreTreeElement element1, DynamicStoreTreeElement element2)
		{
			return Equals(element1, element2);
		}

		public static bool operator !=(DynamicStoreTreeElement element1, DynamicStoreTreeElement element2)
		{
			return !Equals(element1, element2);
		}
	}
}
