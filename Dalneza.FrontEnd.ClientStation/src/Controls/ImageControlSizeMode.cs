/*
 * Image sizing modes; StretchImage aliases Proportional, which is 0 and the default.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public enum ImageControlSizeMode
    {
        Proportional,
        ProportionalIntegerFactored,
        StretchImage = Proportional
    }
}
