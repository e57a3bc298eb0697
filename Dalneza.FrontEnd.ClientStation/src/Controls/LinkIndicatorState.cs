/*
 * Two-state link indicator; Linked is 0 and so the default.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public enum LinkIndicatorState
    {
        Linked,
        LinkBroken
    }
}
