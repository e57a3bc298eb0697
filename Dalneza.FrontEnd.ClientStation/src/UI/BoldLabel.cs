using System.Windows.Forms;
using System.Drawing;
#if (CODE_ANALYSIS)
using System.Diagnostics.CodeAnalysis;
#endif

namespace Dalneza.FrontEnd.ClientStation.UI
{
    /// <summary>
    /// Label whose text is always rendered in bold. Surprisingly, labels still
    /// don't support that kind of trivial tweak, even though TextBoxes do.
    /// </summary>
    public class BoldLabel : Label
    {
        public BoldLabel()
        {
            new FontModifier(this, FontStyle.Bold);
        }
    }
}
