using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Converters
{
    /// <summary>
    /// Converts a Windows Forms image of the menu model into a WPF bitmap source for the ribbon.
    /// </summary>
    public class ImageToBitmapSourceConverter : IValueConverter
    {
        /// <summary>
        /// A binding to the image property at the path, on the data context.
        /// </summary>
        public static Binding CreateBinding(string path)
        {
            return new Binding(path) { Converter = new ImageToBitmapSourceConverter() };
        }

        /// <summary>
        /// A binding to the image property at the path of the given source.
        /// </summary>
        public static Binding CreateBinding(string path, object source)
        {
            return new Binding(path) { Converter = new ImageToBitmapSourceConverter(), Source = source };
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as System.Drawing.Image;
            if (image == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
