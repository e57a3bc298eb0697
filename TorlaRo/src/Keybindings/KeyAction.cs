/*
 * Key actions have an Id, a binding kind and a limit on how far users may edit them, and DoAction
 * runs one against the shell; Modifiable equals ModifyAll.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
  public enum BindingType
  {
    System,
    ModuleLaunch
    ,TradingCommand
  }

  public enum ModifiableType
  {
    ModifyAll,
    ModifyParameters,
    ReadOnly,
    Modifiable = ModifyAll
  }

  public interface IKeyAction : ICloneable, IEquatable<IKeyAction>
  {
    string Id { get; }
    BindingType BindingType { get; }
    ModifiableType ModifiableType { get; }

    bool DoAction(IShell shell, ModuleParameters context);
  }
}
