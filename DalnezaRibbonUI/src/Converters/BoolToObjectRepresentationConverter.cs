using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Converters
{
    /// <summary>
    /// Represents a boolean by one of two objects: the first for true, the second for false.
    /// </summary>
    public class BoolToObjectRepresentationConverter : IValueConverter
    {
        private readonly object _trueValue;
        private readonly object _falseValue;

        public BoolToObjectRepresentationConverter(object trueValue, object falseValue)
        {
            _trueValue = trueValue;
            _falseValue = falseValue;
        }

        /// <summary>
        /// A binding to the boolean property at the path, on the data context.
        /// </summary>
        public static Binding CreateBinding(string path, object trueValue, object falseValue)
        {
            return new Binding(path) { Converter = new BoolToObjectRepresentationConverter(trueValue, falseValue) };
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? _trueValue : _falseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, _trueValue);
        }
    }
}
