/*
 * Result of matching text against an item; NoMatch is 0 and so the default value.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public enum MatchQuality
    {
        NoMatch,
        Perfect,
        Partial
    }
}
