/*
 * A style type for column headers, with no members beyond GridViewStyle and shown as expandable in
 * property grids.
 */
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GridViewColumnHeaderStyle : Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GridViewStyle
    {
    }
}
