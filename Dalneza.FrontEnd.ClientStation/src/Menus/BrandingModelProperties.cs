/*
 * Defines the names of three logo properties as shared read-only strings, so code raising or
 * matching property-change notifications uses one spelling.
 */
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    #region BrandingModelProperties

    public static class BrandingModelProperties
    {
        public static readonly string PropLogoOne = "LogoOne";
        public static readonly string PropLogoTwo = "LogoTwo";
        public static readonly string PropLogoThree = "LogoThree";
    }
    #endregion BrandingModelProperties

}
