namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public enum HighlightMode
    {
        /// <summary>
        /// Ways search text is matched for highlighting; the modes are exclusive, not flags.
        /// </summary>
        EntireString,
        PartWord,
        WholeWord,
        WholeWordWithTerminatingWildcard,
        CaseInsensitive
    }
}
