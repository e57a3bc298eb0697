using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Text helpers of the ribbon.
    /// </summary>
    internal static class UIHelper
    {
        /// <summary>
        /// Removes the Windows Forms accelerator marks from a menu text: a single '&amp;' goes, a
        /// doubled one stands for the character itself.
        /// </summary>
        internal static string StripAcceleratorKeys(string text)
        {
            if (text == null)
            {
                return null;
            }

            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '&')
                {
                    if (i + 1 < text.Length && text[i + 1] == '&')
                    {
                        result.Append('&');
                        i++;
                    }
                    continue;
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The control's scale against 96 dpi, as the client station measures it.
        /// </summary>
        internal static SizeF Get96DpiScaleFactor(Control control)
        {
            return Dalneza.FrontEnd.ClientStation.UIHelper.Get96DpiScaleFactor(control);
        }
    }
}
