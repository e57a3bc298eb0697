/*
 * Decides whether a row matches, as used for grid filters and highlights.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridRowMatcher
    {
        bool Matches(IGridRowItem rowItem);

        bool IsMatchingBasedOnProperty(string propertyName);
    }
}
