/*
 * Four ways of counting rows, numbered 0 to 3; every later member is an alias of one of these
 * four.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public enum RowCountMethod
    {
        All = 0,
        NotLinkedParents = 1,
        NotLinkedChildren = 2,
        NotLinkedParentsIfTheySaySo = 3,
        // Names the module grids use.
        SHOW_ALL = All,
        IncludeDescendentSiblingGroups = All,
        GridStyle = NotLinkedParentsIfTheySaySo,
        ComplexRowCount = NotLinkedParents,
    }
}
