namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Selects how a panel header is drawn: shaded, as a divider, or blank.
    /// </summary>
    public enum PanelHeaderStyle
    {
        Shaded,
        Divider,
        Blank,
        // Shaded like Shaded:
        Flat,
        Header,
        HeaderFooter,
        Popup,
        WindowsXp,
        // Underlined like Divider:
        Collapsible,
        LabelAndArrow,
        Secondary,
        // Caption only, like Blank:
        Bold,
        Light,
        Link,
        NoLines,
        Normal,
        Simple,
        Small,
        Text
    }
}
