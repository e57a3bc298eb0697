using System;
#if DebugAnyCPU
using System.Diagnostics.CodeAnalysis;
#endif
using System.Windows.Forms;

using Dalneza.FrontEnd.Utils;

using SuppressMessage = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;

namespace Dalneza.FrontEnd.ClientStation.Partner
{
    /// <summary>
    /// Summary description for DataDisclaimer.
    /// </summary>
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Designer generated code")]
#endif
    public class DataDisclaimer : Dalneza.FrontEnd.ClientStation.DataDisclaimer
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the DataDisclaimer class.
        /// </summary>
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Outside scope is responsible for disposing object")]
#endif
        public DataDisclaimer()
        {
            components = null;
            InitializeComponent();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Override OnLoad to load the legal notice and the logo image.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (DesignMode)
            {
                return;
            }

            var legalDisclaimer = ClientStation.Resources.GetString("Legal_Notice");
            if (!string.IsNullOrEmpty(legalDisclaimer))
            {
                textBoxLegal.Text = legalDisclaimer;
            }
            textBoxLegal.Text = textBoxLegal.Text.FixBrokenLineBreaks();

            var image = ClientStation.Resources.GetImage(ImageType.Logo);
            if (image != null)
            {
                pictureBoxLogo.Image = image;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer Support Code
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Designer Generated Code")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Designer Generated Code")]
#endif
        void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataDisclaimer));
            SuspendLayout();
            // 
            // pictureBoxLogo
            // 
            pictureBoxLogo.Image = null;
            resources.ApplyResources(pictureBoxLogo, "pictureBoxLogo");
            // 
            // textBoxLegal
            // 
            resources.ApplyResources(textBoxLegal, "textBoxLegal");
            // 
            // buttonClose
            // 
            resources.ApplyResources(buttonClose, "buttonClose");
            // 
            // dataDisclaimerLabel
            // 
            resources.ApplyResources(dataDisclaimerLabel, "dataDisclaimerLabel");
            // 
            // DataDisclaimer
            // 
            resources.ApplyResources(this, "$this");
            Name = "DataDisclaimer";
            ResumeLayout(false);
            PerformLayout();
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
