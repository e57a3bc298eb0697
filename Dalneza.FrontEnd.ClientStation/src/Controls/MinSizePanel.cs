using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Panel that reports the smallest size its content can take, so the module holding it can
    /// work out its own minimum size.
    /// </summary>
    public class MinSizePanel : Panel, IMinSizePanel
    {
        [DefaultValue(0)]
        public int MinimumWidth { get; set; }

        /// <summary>
        /// The height the content can shrink to; 0 when it cannot shrink at all.
        /// </summary>
        [DefaultValue(0)]
        public int MinimumPanelHeight { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MinimumHeight
        {
            get { return MinimumPanelHeight; }
            set { MinimumPanelHeight = value; }
        }
    }
}
