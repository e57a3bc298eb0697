
namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
  /// <summary>
  /// Basic interface of statehandler extension.
  /// Has method to check if current state is valid and method to handle that state
  /// </summary>
  internal interface IStateHandlerExtension
  {
    /// <summary>
    /// Check if current state is allowed for this extension
    /// </summary>
    bool IsValidState(StateHandlerExtensionState extensionState);

    /// <summary>
    /// Call only for a state accepted by IsValidState.
    /// </summary>
    void HandleState(StateHandlerExtensionState extensionState);
  } 
}
