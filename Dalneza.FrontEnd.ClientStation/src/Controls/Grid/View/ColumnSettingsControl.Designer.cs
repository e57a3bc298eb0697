using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    partial class ColumnSettingsControl
    {
        private IContainer components;

        private ColumnSelector _columnSelector;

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

            _columnSelector = new ColumnSelector();
            _columnSelector.Name = "_columnSelector";
            _columnSelector.Dock = DockStyle.Fill;

            Controls.Add(_columnSelector);
        }
    }
}
