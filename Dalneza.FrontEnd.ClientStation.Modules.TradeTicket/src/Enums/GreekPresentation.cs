/*
 * Whether option Greeks are shown as a factor or as an amount; Factor is 0, the default.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    public enum GreekPresentation
    {
        Factor,
        Amount
    }
}
