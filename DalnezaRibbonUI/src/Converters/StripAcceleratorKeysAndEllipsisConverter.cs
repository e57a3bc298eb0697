using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Converters
{
    /// <summary>
    /// Removes the accelerator marks and a trailing ellipsis from a menu text, for the ribbon's
    /// buttons, groups and tabs.
    /// </summary>
    public class StripAcceleratorKeysAndEllipsisConverter : StripAcceleratorKeysConverter
    {
        /// <summary>
        /// A binding to the text property at the path, on the data context.
        /// </summary>
        public new static Binding CreateBinding(string path)
        {
            return new Binding(path) { Converter = new StripAcceleratorKeysAndEllipsisConverter() };
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = base.Convert(value, targetType, parameter, culture) as string;
            if (text == null)
            {
                return value;
            }
            return text.EndsWith("...") ? text.Substring(0, text.Length - 3).TrimEnd() : text.TrimEnd('\u2026', ' ');
        }
    }
}
