/*
 * Converts between a System.Drawing Size and a ModuleSize by copying Width and Height in each
 * direction.
 */
using Dalneza.Mits2.Communication.Clients;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class SizeMatters
    {
        public static ModuleSize FromSize(Size size)
        {
            return new ModuleSize(size.Width, size.Height);
        }

        public static Size ToSize(ModuleSize moduleSize)
        {
            return new Size(moduleSize.Width, moduleSize.Height);
        }
    }
}
