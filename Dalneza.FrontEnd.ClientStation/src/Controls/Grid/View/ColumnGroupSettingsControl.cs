/*
 * Wraps a group selector as a settings tab. Grouping is loaded from the grid view in Data and
 * written back to it, and grouping changes in the selector are raised again as DataChanged.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public partial class ColumnGroupSettingsControl : UserControl, IModuleSettingControl<Control>
    {
        public GridViewUserControl Data { get; set; }

        public event EventHandler<EventArgs> DataChanged;

        public bool HasChanges => _groupSelector.HasChanges();
        public string TabCaption { get; set; }

        public Control UIElement => this;

        public ColumnGroupSettingsControl()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because that call is where _groupSelector
            // is created.
            _groupSelector.GroupingChanged += GroupSelector_GroupingChanged;
        }

        private void GroupSelector_GroupingChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Data has to be assigned first, because both this method and WriteUIValuesToData read
        /// Data.GridView.
        /// </summary>
        public void InitUIFromData()
        {
            _groupSelector.ConfigureFromGridView(Data.GridView);
        }

        public void WriteUIValuesToData()
        {
            _groupSelector.ConfigureToGridView(Data.GridView);
        }
    }
}
