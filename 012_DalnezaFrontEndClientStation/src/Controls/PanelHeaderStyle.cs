namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Selects how a panel header is drawn: shaded, as a divider, or blank.
    /// </summary>
    public enum PanelHeaderStyle
    {
        Shaded,
        Divider,
        Blank
    }
}
