using System;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.Utils;

using SuppressMessage = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;
#if DebugAnyCPU
using System.Diagnostics.CodeAnalysis;
#endif

namespace Dalneza.FrontEnd.ClientStation.Partner
{
    /// <summary>
    /// Summary description for AboutBox.
    /// </summary>
#if DebugAnyCPU
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Designer generated code")]
#endif
    public class AboutBox : Dalneza.FrontEnd.ClientStation.AboutBox
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the AboutBox class.
        /// </summary>
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Outside scope is responsible for disposing object")]
#endif
        public AboutBox()
        {
            components = null;
            InitializeComponent();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            SetStyle(ControlStyles.ResizeRedraw, true);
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

        #region Event Handlers

        /// <summary>
        /// Override OnLoad to load the logo image.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (DesignMode)
            {
                return;
            }

            var image = ClientStation.Resources.GetImage(ImageType.Logo);
            if (image != null)
            {
                pictureBoxLogo.Image = image;
                imageControlLogo.Image = image;
            }
        }

        /// <summary>
        /// Override OnPaintBackground to paint the shading.
        /// </summary>
        /// <param name="e">Paint Parameters</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var e_graphics = e.Graphics;
            {
                using (var shaderRect = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, System.Drawing.Color.White, System.Drawing.SystemColors.Control, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal))
                {
                    e_graphics.FillRectangle(shaderRect, ClientRectangle);
                }
            }
        }
        #endregion
        #region Designer Support Code
#if DebugAnyCPU
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Designer Generated Code")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Designer Generated Code")]
#endif
        void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            imageControlLogo = new ImageControl();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLogo)).BeginInit();
            SuspendLayout();
            // 
            // listViewComponents
            // 
            resources.ApplyResources(listViewComponents, "listViewComponents");
            // 
            // labelCopyright
            // 
            resources.ApplyResources(labelCopyright, "labelCopyright");
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(pictureBoxLogo, "pictureBoxLogo");
            // 
            // labelAppName
            // 
            resources.ApplyResources(labelAppName, "labelAppName");
            // 
            // labelComponents
            // 
            resources.ApplyResources(labelComponents, "labelComponents");
            // 
            // buttonClose
            // 
            resources.ApplyResources(buttonClose, "buttonClose");
            // 
            // imageControlLogo
            // 
            resources.ApplyResources(imageControlLogo, "imageControlLogo");
            imageControlLogo.BackColor = System.Drawing.Color.Transparent;
            imageControlLogo.ImageAlignment = System.Drawing.ContentAlignment.MiddleRight;
            imageControlLogo.Name = "imageControlLogo";
            // 
            // AboutBox
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(imageControlLogo);
            Name = "AboutBox";
            Controls.SetChildIndex(buttonClose, 0);
            Controls.SetChildIndex(listViewComponents, 0);
            Controls.SetChildIndex(labelCopyright, 0);
            Controls.SetChildIndex(pictureBoxLogo, 0);
            Controls.SetChildIndex(labelAppName, 0);
            Controls.SetChildIndex(labelComponents, 0);
            Controls.SetChildIndex(imageControlLogo, 0);
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLogo)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageControl imageControlLogo;

        #endregion
    }
}
