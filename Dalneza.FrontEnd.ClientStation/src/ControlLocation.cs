using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Screen position and size of the control a module is launched from, so that a popup module
    /// can be placed beside it (see UIHelper.GetModuleLocation).
    /// </summary>
    public class ControlLocation
    {
        public ControlLocation(Point screenLocation, Size size)
        {
            ScreenLocation = screenLocation;
            Size = size;
        }

        public Point ScreenLocation { get; private set; }

        public Size Size { get; private set; }
    }
}
