using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// The ribbon's own images. The expander icons are blank placeholders (the image files are not
    /// part of the source), made once per icon and shared.
    /// </summary>
    internal static class RibbonResourceHandler
    {
        /// <summary>
        /// The icons of the button that expands (Max1) or collapses (Min1) the ribbon.
        /// </summary>
        internal enum ExpanderIcon
        {
            Max1,
            Min1
        }

        private const int ExpanderIconSize = 16;
        private static readonly Dictionary<ExpanderIcon, BitmapSource> s_expanderImages = new Dictionary<ExpanderIcon, BitmapSource>();

        internal static BitmapSource GetExpanderImageSourceResource(ExpanderIcon icon)
        {
            lock (s_expanderImages)
            {
                BitmapSource image;
                if (!s_expanderImages.TryGetValue(icon, out image))
                {
                    int stride = ExpanderIconSize * 4;
                    image = BitmapSource.Create(ExpanderIconSize, ExpanderIconSize, 96, 96, PixelFormats.Bgra32, null,
                        new byte[stride * ExpanderIconSize], stride);
                    image.Freeze();
                    s_expanderImages[icon] = image;
                }
                return image;
            }
        }
    }
}
