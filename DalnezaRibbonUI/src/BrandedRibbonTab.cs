using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// A ribbon tab carrying the branding logos shown left and right of its groups. The theme's
    /// template shows them on repeat buttons named <see cref="LeftImageButtonName"/> and
    /// <see cref="RightImageButtonName"/>, whose clicks the tab adapter passes to the menu model.
    /// </summary>
    public class BrandedRibbonTab : RibbonTab
    {
        public const string LeftImageButtonName = "PART_LeftImageButton";
        public const string RightImageButtonName = "PART_RightImageButton";

        public static readonly DependencyProperty LeftImageSourceProperty =
            DependencyProperty.Register("LeftImageSource", typeof(ImageSource), typeof(BrandedRibbonTab));

        public static readonly DependencyProperty RightImageSourceProperty =
            DependencyProperty.Register("RightImageSource", typeof(ImageSource), typeof(BrandedRibbonTab));

        public ImageSource LeftImageSource
        {
            get { return (ImageSource)GetValue(LeftImageSourceProperty); }
            set { SetValue(LeftImageSourceProperty, value); }
        }

        public ImageSource RightImageSource
        {
            get { return (ImageSource)GetValue(RightImageSourceProperty); }
            set { SetValue(RightImageSourceProperty, value); }
        }
    }
}
