/*
 * Marks a class as belonging to a module type; it may be applied several times to one class, and
 * each use stores one Type that ModuleType returns.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = true)]
    public class OwnerModuleAttribute : Attribute
    {
        private readonly Type _moduleType;

        public Type ModuleType
        {
            get { return _moduleType; }
        }

        public OwnerModuleAttribute(Type moduleType)
        {
            _moduleType = moduleType;
        }
    }
}
