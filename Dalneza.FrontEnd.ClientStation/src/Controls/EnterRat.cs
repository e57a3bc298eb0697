/*
 * Message filter that raises EnterCaptured when Enabled is set and an Enter key-down is sent to
 * exactly the window in Handle. The keystroke is swallowed only if a handler ran and none of them
 * cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    internal class EnterRat : IMessageFilter
    {
        public event CancelEventHandler EnterCaptured;

        public IntPtr Handle { get; set; }

        public bool Enabled { get; set; }

        protected bool OnEnterCaptured()
        {
            var result = false;

            var handler = this.EnterCaptured;

            if (handler != null)
            {
                var args = new CancelEventArgs();
                handler(this, args);
                // Without subscribers the result stays false, so Enter is passed through.
                result = !args.Cancel;
            }

            return result;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // Child windows of Handle do not match, because the comparison is with the exact
            // target window.
            if (this.Enabled && this.Handle != IntPtr.Zero
                && m.Msg == NativeMethods.WM_KEYDOWN
                && this.Handle == m.HWnd)
            {
                int keyCode = (int)m.WParam.ToInt64();

                if (keyCode == NativeMethods.ENTER)
                {
                    return OnEnterCaptured();
                }
            }

            return false;
        }
    }
}
