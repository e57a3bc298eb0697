/*
 * Visits grid items one by one, with a resettable optional state object.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridItemVisitor
    {
        void Visit(IGridItem item);
        object Reset(object state = null);
    }
}
