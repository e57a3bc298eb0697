/*
 * Exposes the current key bindings, which can be replaced, a separate read-only trading set, and a
 * change event.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
  /// <summary>
  ///  Saving/Loading actions for shortcut
  /// </summary>
  interface IKeybindingSettingsProvider
  {
    event EventHandler BindingsChanged;
    ISerializableKeyActionDictionary Bindings { get; set; }
    ISerializableKeyActionDictionary TradingBindings { get; }
  }
}
