/*
 * Wraps an InstrumentGroupCollection as a tree branch element of type InstrumentGroupCollection,
 * labelled with the collection's Name. Its hash code follows the collection's, and Clone rebuilds
 * a branch for the same collection with deep-cloned children.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DynamicStoreInstrumentGroupCollectionBranchElement : DynamicStoreBranchElement
    {
        /// <summary>
        /// Starts at zero, so the XOR in the constructor makes it exactly the collection's hash
        /// code. It never changes afterwards, which matches the read-only collection property.
        /// </summary>
        private readonly int _hashCode;
        //----------------------------------------------------------------------------------------
        public DynamicStoreInstrumentGroupCollectionBranchElement(InstrumentGroupCollection collection)
            : base(collection.Name, ElementType.InstrumentGroupCollection)
        {
            if (collection == null)
                throw new System.ArgumentNullException("collection");

            this.InstrumentGroupCollection = collection;
            
            _hashCode ^= this.InstrumentGroupCollection.GetHashCode();
        }

        public InstrumentGroupCollection InstrumentGroupCollection { get; }

        //----------------------------------------------------------------------------------------
        public override DynamicStoreTreeElement Clone()
        {
            // The copy shares the same InstrumentGroupCollection object. Children are cloned
            // recursively and added in order, then Collapsed and ImageIndex are copied; the
            // element's tree node link is not copied.
            DynamicStoreBranchElement newElement = new DynamicStoreInstrumentGroupCollectionBranchElement(InstrumentGroupCollection);
             if (this.Children != null)
            {
                foreach (DynamicStoreTreeElement element in this.Children)
                {
                    newElement.Add(element.Clone());
                }
            }
            newElement.Collapsed = this.Collapsed;
            newElement.ImageIndex = this.ImageIndex;
            return newElement;
        }
		public override int GetHashCode()		{
			return _hashCode;		}
    }
}
