/*
 * Holds ModuleInfo entries on ListBase and adds a frozen-copy view and lookup by Id.
 */
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class ModuleInfoList : ListBase<ModuleInfo>
    {
        public ModuleInfoList() { }
        public ModuleInfoList(int capacity) : base(capacity) { }
        public ModuleInfoList(System.Collections.Generic.IEnumerable<ModuleInfo> source) : base(source) { }

        /// <summary>
        /// If the list is already read-only it is reused. Otherwise a new list is built from the
        /// current items and made read-only, and this instance can still be changed.
        /// </summary>
        public ModuleInfoList AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            ModuleInfoList newModuleInfoList = new ModuleInfoList(this);
            newModuleInfoList.MakeReadOnly();
            return newModuleInfoList;
        }

        public ModuleInfo Find(int moduleItemId)
        {
            // The first module whose Id equals moduleItemId is returned.
            return this.InnerList.Find(mi => mi.Id == moduleItemId);
        }
    }
}
