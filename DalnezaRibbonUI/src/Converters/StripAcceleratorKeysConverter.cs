using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Converters
{
    /// <summary>
    /// Removes the Windows Forms accelerator marks from a menu text: a single '&amp;' goes, a doubled
    /// one stands for the character itself.
    /// </summary>
    public class StripAcceleratorKeysConverter : IValueConverter
    {
        /// <summary>
        /// A binding to the text property at the path, on the data context.
        /// </summary>
        public static Binding CreateBinding(string path)
        {
            return new Binding(path) { Converter = new StripAcceleratorKeysConverter() };
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return text == null ? value : UIHelper.StripAcceleratorKeys(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
