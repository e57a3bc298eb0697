/*
 * Lists the three legacy gridline styles, numbered from zero.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    internal enum Legacy_Grids
    {
        Grid_Solid,
        Grid_Dotted,
        Grid_NoLine1
    }
}
