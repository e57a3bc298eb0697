/*
 * Wraps an InstrumentGroup as a tree branch element of type InstrumentGroupFolder. Its hash code
 * follows the group's, and Clone rebuilds a branch for the same group with deep-cloned children.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DynamicStoreInstrumentGroupBranchElement : DynamicStoreBranchElement
    {
        /// <summary>
        /// Starts at zero, so the XOR in the constructor leaves it equal to the group's hash code.
        /// It is fixed at construction because the group property has no setter.
        /// </summary>
        private readonly int _hashCode;
        //----------------------------------------------------------------------------------------
        public DynamicStoreInstrumentGroupBranchElement(InstrumentGroup group)
            : base(StringHelper.GetShortInstrumentGroupName(group), ElementType.InstrumentGroupFolder)
        {
            if (group == null)
                throw new System.ArgumentNullException("group");

            this.InstrumentGroup = group;
            
            _hashCode ^= this.InstrumentGroup.GetHashCode();
        }

        public InstrumentGroup InstrumentGroup { get; }

        //----------------------------------------------------------------------------------------
        public override DynamicStoreTreeElement Clone()
        {
            // The copy refers to the same InstrumentGroup object. Each child is cloned recursively
            // and then collapse state and image index are copied; no tree node link is carried
            // over.
            DynamicStoreBranchElement newElement = new DynamicStoreInstrumentGroupBranchElement(InstrumentGroup);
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
