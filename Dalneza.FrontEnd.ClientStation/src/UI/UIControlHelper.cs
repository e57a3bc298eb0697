/*
 * Puts Windows Forms tooltip and cue-banner calls behind IUIControlHelper: tooltips go to
 * UIHelper, and cue text is sent straight to the native edit control.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;

namespace Dalneza.FrontEnd.ClientStation.UI
{
    public class UIControlHelper: IUIControlHelper
    {
        #region IUIControlHelper Members

        public void SetToolTip(ToolTip tooltipControl, Control control, string text)
        {
            UIHelper.SetToolTip(tooltipControl, control, text);
        }

        public void SetCueText(TextBox textBox, string cueText)
        {
            // Reading textBox.Handle creates the native window if it does not exist yet. A zero
            // wParam asks for a cue that hides once the box has focus.
            NativeMethods.SendMessage(new HandleRef(textBox, textBox.Handle), NativeMethods.EM_SETCUEBANNER, IntPtr.Zero, cueText);
        }

        #endregion
    }

}
