/*
 * Wraps a column selector as a settings tab. Column visibility is loaded from the column states
 * given to the constructor, not from Data. WriteUIValuesToData writes the selection to
 * Data.GridView. Visibility changes in the selector are raised again as DataChanged, and
 * HasChanges reports the selector's own answer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public partial class ColumnSettingsControl : UserControl, IModuleSettingControl<Control>
    {
        #region Data Members
        /// <summary>
        /// Kept for the life of the control and handed unchanged to the selector on every
        /// InitUIFromData call.
        /// </summary>
        private readonly IEnumerable<IGridViewColumnState> _columnStates;

        public event EventHandler<EventArgs> DataChanged;
        #endregion Data Members
        #region Properties

        public GridViewUserControl Data { get; set; }

        public bool HasChanges => _columnSelector.HasChanges();

        public string TabCaption { get; set; }

        public Control UIElement => this;

        #endregion Properties
        #region Functions

        public ColumnSettingsControl(IEnumerable<IGridViewColumnState> columnStates)
        {
            _columnStates = columnStates;

            InitializeComponent();

            // This is hooked after InitializeComponent, because that call creates _columnSelector.
            _columnSelector.ColumnVisibilityChanged += ColumnSelector_ColumnVisibilityChanged;
        }

        private void ColumnSelector_ColumnVisibilityChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion Functions

        #region Implementation of IModuleSettingControl

        public void InitUIFromData()
        {
            _columnSelector.ConfigureFromGridView(_columnStates);
        }

        /// <summary>
        /// Data must be set before this runs. InitUIFromData never reads Data, so only this method
        /// depends on it.
        /// </summary>
        public void WriteUIValuesToData()
        {
            _columnSelector.ConfigureToGridView(Data.GridView);
        }

        #endregion Implementation of IModuleSettingControl
    }
}
