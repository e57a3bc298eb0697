/*
 * Subclasses a window's message handling to reroute selected messages and keyboard input. Messages
 * listed in MessageHandleMap are sent to another window instead of being handled here. Alt+Down
 * raises Activate when ActivateOnKeyboard is set. Key-downs listed in PassOnKeys are offered to
 * the PassOnControl drop-down, which can consume them. The Control key state is tracked across
 * messages so that Ctrl combinations can be matched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    internal class InputListener : NativeWindow
    {
        /// <summary>
        /// Bit of a key message's lParam that is set while Alt is held.
        /// </summary>
        private const int AltKeyDown = 0x20000000;

        /// <summary>
        /// Set by a Control key-down and cleared by its key-up. It only changes while those
        /// messages reach this window.
        /// </summary>
        private bool _controlKeyDown = false;
        public event EventHandler<EventArgs> Activate;

        public DropDownBase PassOnControl { get; set; }

        public IList<Keys> PassOnKeys { get; set; }

        public bool ActivateOnKeyboard { get; set; }

        public MessageHandleMapping[] MessageHandleMap { get; set;}

        protected void OnActivate()
        {
            this.Activate.SafeInvoke(this, EventArgs.Empty);
        }

        protected override void WndProc(ref Message m)
        {
            if (this.MessageHandleMap != null)
            {
                // The first mapping with this message id wins. The message is sent to that handle
                // and not processed here, so none of the key handling below runs for it.
                foreach (var mapping in this.MessageHandleMap)
                {
                    if (mapping.MessageId == m.Msg)
                    {
                        NativeMethods.SendMessage(mapping.Handle, m.Msg, m.WParam, m.LParam);
                        return;
                    }
                }
            }


            if (m.Msg == NativeMethods.WM_SYSKEYDOWN)
            {
                if (this.ActivateOnKeyboard)
                {
                    int keyCode = (int)m.WParam.ToInt64();
                    int lp = (int)m.LParam.ToInt64();

                    bool isAltPressed = (AltKeyDown & lp) != 0;

                    // check keystroke + SysKey combination.
                    if (keyCode == (int)Keys.Down && isAltPressed)
                    {
                        this.OnActivate();
                    }
                }
            }

            else if (m.Msg == NativeMethods.WM_KEYDOWN)
            {
                Keys keyCode = (Keys) m.WParam.ToInt64();

                if (keyCode == Keys.ControlKey)
                {
                    _controlKeyDown = true;
                    
                }

                //Pass on keys to the DropDownControl
                else if (this.PassOnControl != null
                    && !this.PassOnControl.IsDisposed
                    && this.PassOnKeys != null)
                {
                    // loop through the list of keys to pass on
                    foreach (Keys key in this.PassOnKeys)
                    {
                        if (keyCode == key)
                        {
                            // If the drop-down declines a plain key, the loop moves to the next
                            // entry without trying the Ctrl match for this one.
                            if (!PassOnControl.KeysFromMaster(key))
                            {
                                continue;
                            }

                            // Consumed keys return without calling base.WndProc, so the window
                            // itself never sees them.
                            m.Result = IntPtr.Zero;
                            return;
                        }

                        //If ctrl is pressed and key is specified as ctrl+key, and the key condition is matched, pass it on.
                        if (_controlKeyDown && ((key & Keys.Control) == Keys.Control))
                        {
                            //take ctrl out:
                            var CtrlRemoved = key & ~Keys.Control; //this essentially removes control flag.

                            // Example: for the entry Keys.Control | Keys.A, with Ctrl held and A
                            // pressed, CtrlRemoved is A, so KeysFromMaster receives the full
                            // Ctrl+A entry.
                            if (keyCode == CtrlRemoved)
                            {
                                if (PassOnControl.KeysFromMaster(key))
                                {
                                    m.Result = IntPtr.Zero;
                                    return;
                                }
                            }
                           
                            
                        }

                    }
                }
            }

            else if (m.Msg == NativeMethods.WM_KEYUP)
            {
                Keys keyCode = (Keys)m.WParam.ToInt64();

                if (keyCode == Keys.ControlKey)
                {
                    _controlKeyDown = false;

                }
            }

            // Unconsumed messages, including an Alt+Down that raised Activate, continue to normal
            // handling.
            base.WndProc(ref m);
        }
    }
}
