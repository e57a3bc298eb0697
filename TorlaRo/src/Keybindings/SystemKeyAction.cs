/*
 * Binds a key to a system menu command: firing it passes the menu item's number to the shell's
 * system menu handler, and the action's id is the menu item's name.
 */
using Dalneza.FrontEnd.ClientStation.Menus;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public class SystemKeyAction : IKeyAction
    {
        private readonly SystemMenuItem _action;

        public SystemKeyAction(SystemMenuItem action) : this(action, ModifiableType.ModifyAll)
        {
        }

        public SystemKeyAction(SystemMenuItem action, ModifiableType modifiableType)
        {
            this._action = action;
            this.ModifiableType = modifiableType;
        }

        public ModifiableType ModifiableType { get; }

        public BindingType BindingType
        {
            get { return BindingType.System; }
        }

        public object Clone()
        {
            return new SystemKeyAction(_action, ModifiableType);
        }

        public string Id
        {
            get { return _action.ToString(); }
        }

        public SystemMenuItem MenuItem
        {
            get { return this._action; }
        }

        /// <summary>
        /// Casts to the concrete Shell, so passing another IShell implementation throws
        /// InvalidCastException; the context is not used.
        /// </summary>
        public bool DoAction(IShell shell, ModuleParameters context)
        {
            ((Shell)shell).DoSystemMenuAction((int)_action);
            return true;
        }

        #region Equality members

        /// <summary>
        /// Equal only to another SystemKeyAction with the same menu item; ModifiableType is
        /// ignored.
        /// </summary>
        public bool Equals(IKeyAction other)
        {
            var systemKeyAction = other as SystemKeyAction;
            if (systemKeyAction == null) return false;

            return systemKeyAction.MenuItem == this.MenuItem;
        }
        #endregion
    }
}
