/*
 * Base user control for one settings page. Derived pages override HasChanged, InitializeState and
 * PersistState, and call RaiseSettingChangedEvent when the user edits a value. A hidden label
 * supplies the page's tab caption.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public class SettingsControl : UserControl
    {
        protected Label lblTabCaption;
        private System.ComponentModel.Container components;

        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the hidden label's text, which derived pages set to name their tab.
        /// </summary>
        public string TabCaption => lblTabCaption.Text;

        protected override void Dispose(bool disposing)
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

        private void InitializeComponent()
        {
            this.lblTabCaption = new Label();
            this.SuspendLayout();
            // 
            // lblTabCaption
            // 
            this.lblTabCaption.Location = new System.Drawing.Point(8, 8);
            this.lblTabCaption.Name = "lblTabCaption";
            this.lblTabCaption.Size = new System.Drawing.Size(112, 23);
            this.lblTabCaption.TabIndex = 0;
            this.lblTabCaption.Text = "Option Tab Caption";
            this.lblTabCaption.Visible = false;
            // 
            // SettingsControl
            // 
            this.Controls.Add(this.lblTabCaption);
            this.Name = "SettingsControl";
            this.Size = new System.Drawing.Size(440, 450);
            this.ResumeLayout(false);
        }

        string _identifier;
        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        protected void RaiseSettingChangedEvent()
        {
            SettingChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public event EventHandler SettingChanged;

        /// <summary>
        /// The base page reports no changes and neither loads nor stores any state.
        /// </summary>
        public virtual bool HasChanged()
        {
            return false;
        }

        public virtual void InitializeState(IPersistedDataGetter data)
        {
        }

        public virtual void PersistState(IPersistedDataSetter data)
        {
        }
    }
}
