/*
 * Adapts typed linkage lookups to the untyped IItemLinkageProvider. Subclasses implement the typed
 * Internal methods, and the public methods cast the incoming object to TModelType and hand results
 * back as object.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    public abstract class BaseItemLinkageProvider<TModelType> : IItemLinkageProvider
    {
        public abstract bool HasLinkedItems { get; }
        public List<object> GetLinkedItems(object item)
        {
            // The cast throws if item is not a TModelType. A null result from the subclass is
            // passed on as null, not as an empty list.
            List<TModelType> linkedItems = GetLinkedItemsInternal((TModelType)item);
            if (linkedItems != null)
            {
                List<object> result = new List<object>();
                foreach (TModelType tItem in linkedItems)
                {
                    result.Add((object)tItem);
                }
                return result;
            }
            return null;
        }
        public abstract List<TModelType> GetLinkedItemsInternal(TModelType item);

        public object GetParentItem(object item)
        {
            TModelType parentItem = GetParentItemInternal((TModelType)item);
            return (object)parentItem;
        }
        public abstract TModelType GetParentItemInternal(TModelType item);
    }
}
