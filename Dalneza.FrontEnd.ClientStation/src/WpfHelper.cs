/*
 * Bridges WPF elements to Win32 and device pixels: one method finds the window handle hosting an
 * element, the other converts an element's desired size from device-independent units to physical
 * pixels.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class WpfHelper
    {
        /// <summary>
        /// Gets the parent handle from the specified display component, assuming that it is a WPF
        /// FrameworkElement and has its Parent property set.
        /// </summary>
        /// <param name="displayComponent">The display component</param>
        /// <returns>the handle</returns>
        public static IntPtr GetParentHandle( object displayComponent )
        {
            FrameworkElement element = displayComponent as FrameworkElement;
            // Elements without a logical parent, and objects that are not FrameworkElements, yield
            // IntPtr.Zero instead of a handle.
            if( element == null || element.Parent == null )
            {
                return IntPtr.Zero;
            }

            HwndSource parentHwnd = (HwndSource)PresentationSource.FromDependencyObject( element );
            // A null source means the element is not yet hosted in a window.
            if( null == parentHwnd )
            {
                return IntPtr.Zero;
            }

            return parentHwnd.Handle;
        }

        public static Size GetElementPixelSize( UIElement element )
        {
            Matrix matrix;
            PresentationSource presentationSource = PresentationSource.FromVisual( element );

            if( presentationSource != null )
            {
                // TransformToDevice holds the DPI scale; at 144 DPI it scales by 1.5.
                matrix = presentationSource.CompositionTarget.TransformToDevice;
            }
            else
            {
                // An unhosted element has no source, so a temporary HwndSource is created only to
                // read the current DPI transform, then disposed.
                using( HwndSource source = new HwndSource( new HwndSourceParameters() ) )
                {
                    matrix = source.CompositionTarget.TransformToDevice;
                }
            }

            // A zero desired size usually means no measure pass yet; measuring with infinite space
            // gives the unconstrained natural size.
            if( element.DesiredSize == new Size() )
            {
                element.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
            }
            // Transforming as a Vector ignores any translation, so a 100 x 40 element at 1.5 scale
            // yields 150 x 60 pixels.
            return (Size)matrix.Transform( (Vector)element.DesiredSize );
        }
    }
}
