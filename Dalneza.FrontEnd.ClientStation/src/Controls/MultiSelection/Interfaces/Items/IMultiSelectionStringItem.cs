/*
 * A multi-selection item with a string Id and a Text.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items
{
    public interface IMultiSelectionStringItem : IMultiSelectionItem
    {
        string Id { get; }
        string Text { get; }
    }
}
