/*
 * Base for borderless white drop-down popups that show account or client details. It holds a
 * Balance and exposes PanelMain, which derived forms fill with their own controls. Assigning a
 * different Balance calls the virtual OnBalanceChanged, so derived forms override it to redraw.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;

using Balance = Dalneza.Mits2.Communication.Clients.Balance;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    /// <summary>
    /// Base class for account and client information popup forms.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "WinForms resource files cannot use encapsulated field")]
    public class InfoFormBase : DropDownBase
    {  
        private Balance _balance;
        private IContainer components;
        /// <summary>
        /// Derived forms add their controls to this panel inside their own InitializeComponent.
        /// </summary>
        public BorderPanel PanelMain;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Balance Balance
        {
            get { return _balance; }
            set
            {
                // Assigning a value equal to the current one does nothing. Assigning null after a
                // real balance still notifies, so derived forms must handle a null Balance.
                if(_balance != value)
                {
                    _balance = value;
                    OnBalanceChanged();
                }
            }
        }

        public InfoFormBase()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Empty by default, so forms with nothing to refresh need not override it.
        /// </summary>
        protected virtual void OnBalanceChanged()
        {

        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InfoFormBase));
            PanelMain = new BorderPanel();
            SuspendLayout();

            resources.ApplyResources(PanelMain, "panelMain");
            PanelMain.Name = "panelMain";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(PanelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "InfoFormBase";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
