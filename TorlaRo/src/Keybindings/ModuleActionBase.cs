/*
 * Shared base for key actions that carry a string id and default module parameters, used both for
 * module launches and for trading commands. Subclasses supply the binding type, cloning and, where
 * needed, the key behaviour.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public abstract class ModuleActionBase : IKeyAction
    {
        #region IKeyAction members
        public abstract BindingType BindingType { get; }
        public abstract object Clone();
        #endregion

        /// <summary>
        /// For modules, this is the module name, eg between Dalneza.FrontEnd.Modules.* tags. For trading commands, this is the trading command as a string.
        /// </summary>
        internal string ActionId { get; set; }
        internal ModuleParameters DefaultParams { get; set; }
        private ModifiableType _modifiableType;

        public ModuleActionBase(string actionId, ModuleParameters defaultModuleParams, ModifiableType modifiableType)
        {
            ActionId = actionId;
            DefaultParams = defaultModuleParams;
            _modifiableType = modifiableType;
        }

        public ModifiableType ModifiableType
        {
            get { return _modifiableType; }
        }

        #region IKeyAction members
        public string Id { get { return ActionId; } }
        public ModuleParameters DefaultParameters { get { return DefaultParams; } set { DefaultParams = value; } }
        /// <summary>
        /// Returns false, meaning the key is not handled, unless a subclass overrides it.
        /// </summary>
        public virtual bool DoAction(IShell shell, ModuleParameters context)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Two actions are equal when id, binding type and serializable parameters all match;
        /// ModifiableType is not compared, and any object that is not a ModuleActionBase gives
        /// false.
        /// </summary>
        public bool Equals(IKeyAction other)
        {
            var moduleKeyAction = other as ModuleActionBase;
            if (moduleKeyAction == null) return false;

            return this.Id == other.Id &&
                this.BindingType == other.BindingType &&
                ModuleParameterHelper.AreSerializableEqual(DefaultParams, moduleKeyAction.DefaultParams);
        }
    }
}
