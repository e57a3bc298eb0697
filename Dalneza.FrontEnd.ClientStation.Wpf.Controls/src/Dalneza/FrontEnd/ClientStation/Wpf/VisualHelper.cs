using System;
using System.Windows;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation.Wpf
{
    /// <summary>
    /// Searches of the WPF visual tree.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// The first element of the given type below the element (depth first), or null.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (type.IsInstanceOfType(element))
            {
                return element;
            }

            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual found = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
