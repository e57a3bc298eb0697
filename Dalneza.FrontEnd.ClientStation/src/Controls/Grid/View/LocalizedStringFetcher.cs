/*
 * A parameterless callback that returns a string each time it is invoked.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public delegate string LocalizedStringFetcher();
}
