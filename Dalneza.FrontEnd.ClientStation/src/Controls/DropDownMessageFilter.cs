/*
 * Application-wide message filter that watches input while a drop-down is open. Key code 27 closes
 * the drop-down as Cancelled and is swallowed. System key-downs go to OnSysKey. Mouse clicks aimed
 * at any other window, whether seen directly or through WM_SETCURSOR, go to OnExternalMouseClick.
 * The filter removes itself once the drop-down is disposed or has no handle.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    internal class DropDownMessageFilter : IMessageFilter
    {
        private readonly DropDownBase _dropDown;

        public DropDownMessageFilter(DropDownBase dropDown)
        {
            _dropDown = dropDown;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // A disposed or handle-less drop-down cannot take callbacks, so the filter unregisters
            // itself and lets the message through.
            if (_dropDown == null || _dropDown.IsDisposed || !_dropDown.IsHandleCreated)
            {
                Application.RemoveMessageFilter(this);
                return false;
            }

            if (m.Msg == NativeMethods.WM_SYSKEYDOWN)
            {
                // handling system key-combinations like Alt-F4 and Alt-Up/Down
                _dropDown.OnSysKey(m);
            }

            else if (m.Msg == NativeMethods.WM_KEYDOWN)
            {
                int keyCode = (int) m.WParam.ToInt64();

                // Only key code 27 is swallowed; other key-downs pass on to their target.
                if (keyCode == 27)
                {
                    _dropDown.CloseDropDown(DropDownCloseReason.Cancelled);
                    return true; // do not forward keystroke
                }
            }
            
            else if(m.Msg == NativeMethods.WM_SETCURSOR)
            {
                // For WM_SETCURSOR, the high word of lParam is the mouse message that triggered
                // it, so clicks are also caught through cursor updates sent to the window under
                // the mouse.
                int pNotifyEvent = ((int)m.LParam.ToInt64() >> 16);
                if (m.HWnd != _dropDown.Handle && IsMouseClick(pNotifyEvent))
                {
                    _dropDown.OnExternalMouseClick(m.HWnd);
                }
            }
            
            else if (m.HWnd != _dropDown.Handle && IsMouseClick(m.Msg))
            {
                _dropDown.OnExternalMouseClick(m.HWnd);
            }

            // Every other message, including the clicks that were reported, still reaches its
            // target.
            return false;
        }

        /// <summary>
        /// Returns true for down, up and double-click messages of the left, right and middle
        /// buttons in client and non-client areas, and of the X buttons in the client area only.
        /// </summary>
        private bool IsMouseClick(int messageID)
        {
            switch (messageID)
            {
                case NativeMethods.WM_NCLBUTTONUP:
                case NativeMethods.WM_NCLBUTTONDBLCLK:
                case NativeMethods.WM_NCLBUTTONDOWN:
                case NativeMethods.WM_NCRBUTTONUP:
                case NativeMethods.WM_NCRBUTTONDBLCLK:
                case NativeMethods.WM_NCRBUTTONDOWN:
                case NativeMethods.WM_NCMBUTTONUP:
                case NativeMethods.WM_NCMBUTTONDBLCLK:
                case NativeMethods.WM_NCMBUTTONDOWN:
                case NativeMethods.WM_LBUTTONDOWN:
                case NativeMethods.WM_LBUTTONUP:
                case NativeMethods.WM_LBUTTONDBLCLK:
                case NativeMethods.WM_RBUTTONDOWN:
                case NativeMethods.WM_RBUTTONUP:
                case NativeMethods.WM_RBUTTONDBLCLK:
                case NativeMethods.WM_MBUTTONDOWN:
                case NativeMethods.WM_MBUTTONUP:
                case NativeMethods.WM_MBUTTONDBLCLK:
                case NativeMethods.WM_XBUTTONDOWN:
                case NativeMethods.WM_XBUTTONUP:
                case NativeMethods.WM_XBUTTONDBLCLK:
                    return true;
                    
                default:
                    return false;
            }
        }
    }
}
