/*
 * Horizontal alignment options. Left is 0, so it is the default value.
 */
namespace Dalneza.FrontEnd.ClientStation.Types
{
    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center
    }
}
