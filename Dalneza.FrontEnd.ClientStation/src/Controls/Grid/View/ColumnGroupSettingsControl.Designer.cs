using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    partial class ColumnGroupSettingsControl
    {
        private IContainer components;

        private GroupSelector _groupSelector;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;

            _groupSelector = new GroupSelector();
            _groupSelector.Name = "_columnSelector";
            _groupSelector.Dock = DockStyle.Fill;

            Controls.Add(_groupSelector);
        }
    }
}
