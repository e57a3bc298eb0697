/*
 * Redirects WinForms mouse-wheel messages to a WPF element's window while the pointer is over that
 * element. PreFilterMessage compares the pointer position with the element's rendered size. It
 * then forwards the message to the hosting HwndSource and consumes it, or else lets it through
 * unchanged.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using MessageFilter = System.Windows.Forms.IMessageFilter; using Message = System.Windows.Forms.Message;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
public class CSMouseWheelMessageFilter : MessageFilter
{
  [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
  static extern System.IntPtr SendMessage(System.IntPtr hWnd, int Msg, System.IntPtr wParam, System.IntPtr lParam);

  const int WM_MOUSEWHEEL = 0x20A;
  private readonly System.Windows.FrameworkElement _element;

  public CSMouseWheelMessageFilter(System.Windows.FrameworkElement element)
  {
    _element = element;
  }
  public bool PreFilterMessage(ref System.Windows.Forms.Message m)
  {
    if(m.Msg == WM_MOUSEWHEEL)
    {
      var bounds = new Rect(0, 0, _element.ActualWidth, _element.ActualHeight);
      // The position is relative to the element, which is why the bounds rectangle starts at 0,0.
      var p = Mouse.GetPosition(_element);
      if(bounds.Contains(p))
      {
        if(_element != null)
        {
          var hwndSource = (HwndSource)PresentationSource.FromVisual(_element);
          if(hwndSource != null)
          {
            SendMessage(hwndSource.Handle, m.Msg, m.WParam, m.LParam);
            // Returning true stops normal dispatch, so the wheel event is not handled a second
            // time.
            return true;
          }
        }
      }
    }
    return false;
  }
}
}
