using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    /// <summary>
    /// Exposes common WinForms behaviour for legacy wpf controls.
    /// </summary>
    public abstract class LegacyControlModel : System.NotifyPropertyChangedBase, ILegacyControlModel
    {
        /// <summary>
        /// A new ToolTip is made when none is supplied, so ToolTipProvider is never null.
        /// </summary>
        protected LegacyControlModel(ToolTip tooltipProvider)
        {
            this.ToolTipProvider = tooltipProvider ?? new ToolTip();
        }

        /// <summary>
        /// Gets a WinForms ToolTip instance for querying.
        /// </summary>
        public ToolTip ToolTipProvider { get; private set; }
    }
}
