/*
 * Hosts a WPF Ribbon inside a WinForms control through an ElementHost. The host is created in
 * InitializeComponent, anchored to the top, left and right edges, and auto-sizes along with the
 * container. The Ribbon property reads and replaces the host's child, detaching a size-change
 * handler from the old child first. Dispose clears the Ribbon through that same setter before
 * disposing the components.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Controls.Ribbon;
using Dalneza.FrontEnd.ClientStation.Menus;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    public class RibbonContainer : BaseMenuUI
    {
        private IContainer components;
        private ElementHost ribbonHost;

        public RibbonContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Ribbon to null runs the setter's cleanup, which takes the size-change handler
        /// off the current child before it is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.ribbonHost != null && this.Ribbon != null)
                {
                    this.Ribbon = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public System.Windows.Controls.Ribbon.Ribbon Ribbon
        {
            get { return (System.Windows.Controls.Ribbon.Ribbon) this.ribbonHost.Child; }
            // Binds by name to an instance method of the host to rebuild the handler that was
            // subscribed to the current child, then removes it so the old child no longer drives
            // the host's sizing.
            set
            {
                if (ribbonHost.Child is FrameworkElement childFrameworkElement)
                {
                    SizeChangedEventHandler resizeHandler = (SizeChangedEventHandler)Delegate.CreateDelegate(typeof(SizeChangedEventHandler), ribbonHost, "childFrameworkElement_SizeChanged");
                    childFrameworkElement.SizeChanged -= resizeHandler;
                }

                ribbonHost.Child = value;
            }
        }


        /// <summary>
        /// Runs the normal resize logic without waiting for a real size change.
        /// </summary>
        internal void ForceResize()
        {
            this.OnResize(EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            this.ribbonHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // ribbonHost
            // 
            this.ribbonHost.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right);
            this.ribbonHost.AutoSize = true;
            this.ribbonHost.Location = new System.Drawing.Point(0, 0);
            this.ribbonHost.Name = "ribbonHost";
            this.ribbonHost.Size = new System.Drawing.Size(1, 1);
            this.ribbonHost.TabIndex = 0;
            this.ribbonHost.Text = "ribbonHost";
            this.ribbonHost.Child = null;
            // 
            // RibbonContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.ribbonHost);
            this.Name = "RibbonContainer";
            this.Size = new System.Drawing.Size(1, 1);
            this.ResumeLayout(false);
        }
    }
}
