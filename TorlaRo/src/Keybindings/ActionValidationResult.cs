
/*
 * The outcome of validating a key action: OK, or which previously assigned item is unavailable.
 */
namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
  public enum ActionValidationResult
  {
    OK,
    PreviouslyAssignedAccountIsUnavailable,
    PreviouslyAssignedInstrumentIsUnavailable,
  } 
}
