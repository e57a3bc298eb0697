using System.ComponentModel;
using System.Drawing;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class OptionInformationArea
    {
        IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OptionInformationArea));
            infoDetails = new InformationDetailsControl();
            SuspendLayout();
            resources.ApplyResources(infoDetails, "infoDetails");
            infoDetails.BackColor = SystemColors.Window;
            infoDetails.Name = "infoDetails";
            Controls.Add(infoDetails);
            MinimumSize = new Size(400, 0);
            CollapsedChanged += PanelInformationCollapsedChanged;
            Collapsed = false;
            Name = "OptionInformationArea";
            resources.ApplyResources(this, "$this");
            ResumeLayout(false);
            PerformLayout();
        }

        InformationDetailsControl infoDetails;
    }
}
