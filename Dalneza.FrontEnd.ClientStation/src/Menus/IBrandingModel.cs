/*
 * Holds three settable logo images, LogoOne to LogoThree, for branding.
 */
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public interface IBrandingModel
    {
        Image LogoOne { get; set; }

        Image LogoTwo { get; set; }

        Image LogoThree { get; set; }
    }
}
