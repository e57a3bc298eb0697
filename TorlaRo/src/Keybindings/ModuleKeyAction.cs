/*
 * Binds a key to a trading command whose id is the TradingAction name; firing it forwards that id
 * and the default parameters to the shell's active module.
 */
namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Inherits from ModuleActionBase, but this can manage sending trading actions to modules via IModule.ModuleOnKeyAction.
    /// </summary>
    public class ModuleKeyAction : ModuleActionBase
    {

        public ModuleKeyAction(TradingAction keyActionId, ModuleParameters defaultModuleParams) : this(keyActionId, defaultModuleParams, ModifiableType.ModifyAll)
        {
        }

        /// <summary>
        /// The base id is the enum name, so ActionId and Id read as that name while Action keeps
        /// the typed value.
        /// </summary>
        public ModuleKeyAction(TradingAction keyActionId, ModuleParameters defaultModuleParams, ModifiableType modifiableType) : base(keyActionId.ToString(), defaultModuleParams, modifiableType)
        {
            Action = keyActionId;
        }

        public TradingAction Action { get; }

        public override BindingType BindingType
        {
            get { return BindingType.TradingCommand; }
        }

        public override object Clone()
        {
            return new ModuleKeyAction(Action, DefaultParameters, ModifiableType);
        }

        public override bool DoAction(IShell shell, ModuleParameters context)
        {
            // Only a concrete Shell exposes the active module; for any other IShell nothing is
            // sent.
            var module = shell as Shell;
            if (module != null)
            {
                var activeModule = module.GetActiveModule();
                if (activeModule != null)
                {
                    activeModule.ModuleOnKeyAction(ActionId, DefaultParams);
                }
            }

            // True even when nothing was sent, so the key still counts as handled.
            return true;
        }
    }
}
