/*
 * Hosts a ColumnSelector and a GroupSelector on two tabs of a dialog. The form never applies
 * anything itself: a caller fills both selectors with ConfigureFromGridView, shows the dialog and,
 * on OK, writes the choices back with ConfigureToGridView. The Default button's text follows the
 * selected tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Dialog with a tab for the visible columns and a tab for the grouping of a grid. OK and
    /// Cancel close it; Default leaves it open and raises DefaultButtonClicked, whose listeners
    /// restore the defaults of the current tab.
    /// </summary>
    public class ColumnGroupSelectorForm : Form
    {
        /// <summary>
        /// ColumnSelector and ColumnTab are aliases of Columns, so all three compare equal and
        /// CurrentTab only ever returns Columns or GroupingTab.
        /// </summary>
        public enum VisibleTab
        {
            Columns,
            GroupingTab,
            ColumnSelector = Columns,
            ColumnTab = Columns
        }

        private TabControl _tabControl;
        private TabPage _columnsTab;
        private TabPage _groupingTab;
        private ColumnSelector _columnSelector;
        private GroupSelector _groupSelector;
        private Button _buttonOK;
        private Button _buttonCancel;
        private Button _buttonDefault;

        public event EventHandler<EventArgs> DefaultButtonClicked;

        public ColumnGroupSelectorForm()
        {
            InitializeComponent();
            Text = ClientStation.Strings.ColumnAndGroupSelectorTitle;
            _columnsTab.Text = ClientStation.Strings.SettingsTabVisibleColumns;
            _groupingTab.Text = ClientStation.Strings.SettingsTabGrouping;
            // Needed here because SelectedIndexChanged only fires on later tab switches, so
            // without this call the Default button would start with no text.
            UpdateDefaultButtonText();
        }

        public ColumnSelector ColumnSelector
        {
            get { return _columnSelector; }
        }

        public GroupSelector GroupSelector
        {
            get { return _groupSelector; }
        }

        public VisibleTab CurrentTab
        {
            // Any selected tab other than the grouping tab, including none, reads as Columns.
            get { return _tabControl.SelectedTab == _groupingTab ? VisibleTab.GroupingTab : VisibleTab.Columns; }
            set { _tabControl.SelectedTab = value == VisibleTab.GroupingTab ? _groupingTab : _columnsTab; }
        }

        /// <summary>
        /// Both selectors are filled from the same grid; ColumnSelector gets only its column
        /// collection, GroupSelector the whole grid.
        /// </summary>
        public void ConfigureFromGridView(GridView gridView)
        {
            _columnSelector.ConfigureFromGridView(gridView.Columns);
            _groupSelector.ConfigureFromGridView(gridView);
        }

        /// <summary>
        /// Writes the columns before the grouping, each selector applying its own part to the grid.
        /// </summary>
        public void ConfigureToGridView(GridView gridView)
        {
            _columnSelector.ConfigureToGridView(gridView);
            _groupSelector.ConfigureToGridView(gridView);
        }

        private void UpdateDefaultButtonText()
        {
            _buttonDefault.Text = CurrentTab == VisibleTab.GroupingTab
                ? ClientStation.Strings.ColumnAndGroupSelectorDefaultGrouping
                : ClientStation.Strings.ColumnAndGroupSelectorDefaultColumns;
        }

        private void ButtonDefault_Click(object sender, EventArgs e)
        {
            DefaultButtonClicked.SafeInvoke(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            _tabControl = new TabControl();
            _columnsTab = new TabPage();
            _groupingTab = new TabPage();
            _columnSelector = new ColumnSelector();
            _groupSelector = new GroupSelector();
            _buttonOK = new Button();
            _buttonCancel = new Button();
            _buttonDefault = new Button();
            SuspendLayout();

            _columnSelector.Dock = DockStyle.Fill;
            _columnsTab.Controls.Add(_columnSelector);
            _groupSelector.Dock = DockStyle.Fill;
            _groupingTab.Controls.Add(_groupSelector);
            _tabControl.TabPages.Add(_columnsTab);
            _tabControl.TabPages.Add(_groupingTab);
            _tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _tabControl.Location = new Point(8, 8);
            _tabControl.Size = new Size(568, 300);
            _tabControl.SelectedIndexChanged += (sender, e) => UpdateDefaultButtonText();

            _buttonDefault.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _buttonDefault.AutoSize = true;
            _buttonDefault.Location = new Point(8, 318);
            _buttonDefault.Size = new Size(120, 24);
            _buttonDefault.Click += ButtonDefault_Click;

            _buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonOK.DialogResult = DialogResult.OK;
            _buttonOK.Location = new Point(420, 318);
            _buttonOK.Size = new Size(75, 24);
            _buttonOK.Text = ClientStation.Strings.UserMessageBoxOK;

            _buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonCancel.DialogResult = DialogResult.Cancel;
            _buttonCancel.Location = new Point(501, 318);
            _buttonCancel.Size = new Size(75, 24);
            _buttonCancel.Text = ClientStation.Strings.UserMessageBoxCancel;

            AcceptButton = _buttonOK;
            CancelButton = _buttonCancel;
            ClientSize = new Size(584, 350);
            Controls.Add(_tabControl);
            Controls.Add(_buttonDefault);
            Controls.Add(_buttonOK);
            Controls.Add(_buttonCancel);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(400, 250);
            Name = "ColumnGroupSelectorForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
