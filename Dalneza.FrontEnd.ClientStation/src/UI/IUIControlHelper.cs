/*
 * Sets WinForms tooltip text on a control and cue text on a TextBox.
 */
namespace Dalneza.FrontEnd.ClientStation.UI
{
    using System.Windows.Forms;

    public interface IUIControlHelper
    {
        void SetToolTip(ToolTip tooltipControl, Control control, string text);

        void SetCueText(TextBox textBox, string cueText);
    }
}
