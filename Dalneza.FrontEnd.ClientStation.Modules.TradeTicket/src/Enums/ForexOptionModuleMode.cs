
/*
 * Trade is another name for Normal, both 0, so they compare equal and ToString may print either
 * one.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    public enum ForexOptionModuleMode
    {
        Normal = 0,
        OptionsBoard = 1,
        Trade = Normal
    }
}
