using System.Windows.Forms;

#if DebugAnyCPU
using System.Diagnostics.CodeAnalysis;
#endif

namespace Dalneza.FrontEnd.ClientStation.Partner
{
    /// <summary>
    /// This class displays a customized warning message.
    /// </summary>
    public class Warning : Dalneza.FrontEnd.ClientStation.Warning
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Outside scope is responsible for disposing object")]
#endif
        public Warning ( )
        { 
            InitializeComponent();
        }


        #region Designer Support Code

        /// <summary>
        /// Designer required cleanup code.
        /// </summary>
        protected override void Dispose ( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Designer Generated Code")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Designer Generated Code")]
#endif
        private void InitializeComponent ( )
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Warning));
            SuspendLayout();
            // 
            // buttonAccept
            // 
            resources.ApplyResources(buttonAccept, "buttonAccept");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            // 
            // richTextBoxWarning
            // 
            resources.ApplyResources(richTextBoxWarning, "richTextBoxWarning");
            // 
            // Warning
            // 
            resources.ApplyResources(this, "$this");
            Name = "Warning";
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

#endregion
    }
}
