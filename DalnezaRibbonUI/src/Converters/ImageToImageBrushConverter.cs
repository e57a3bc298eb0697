using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Converters
{
    /// <summary>
    /// Converts a Windows Forms image of the branding model into a brush painting that image.
    /// </summary>
    public class ImageToImageBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = new ImageToBitmapSourceConverter().Convert(value, typeof(BitmapSource), parameter, culture) as BitmapSource;
            return source == null ? null : new ImageBrush(source) { Stretch = Stretch.None };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
