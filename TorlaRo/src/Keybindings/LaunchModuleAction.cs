/*
 * Binds a key to opening a module: the action's id is the module name, and firing it asks the
 * shell to launch that module with the stored default parameters, always reporting the key as
 * handled.
 */
namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public class LaunchModuleAction : ModuleActionBase
    {
        public LaunchModuleAction(string moduleName, ModuleParameters defaultModuleParams) : this(moduleName, defaultModuleParams, ModifiableType.ModifyAll)
        {
        }

        public LaunchModuleAction(string moduleName, ModuleParameters defaultModuleParams, ModifiableType modifiableType) : base(moduleName, defaultModuleParams, modifiableType)
        {
        }

        public override BindingType BindingType
        {
            get { return BindingType.ModuleLaunch; }
        }

        public override object Clone()
        {
            return new LaunchModuleAction(Id, DefaultParameters, ModifiableType);
        }

        public override bool DoAction(IShell shell, ModuleParameters context)
        {
            // The context passed in is not used; only the stored defaults go to the launched
            // module.
            var moduleParams = DefaultParams;
            shell.LaunchModule(ActionId, moduleParams);
            return true;
        }
    }
}
