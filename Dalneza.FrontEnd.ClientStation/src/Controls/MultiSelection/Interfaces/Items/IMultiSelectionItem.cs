/*
 * The base selectable item; it exposes only an Enabled flag.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items
{
    public interface IMultiSelectionItem
    {
        bool Enabled { get; }
    }
}
