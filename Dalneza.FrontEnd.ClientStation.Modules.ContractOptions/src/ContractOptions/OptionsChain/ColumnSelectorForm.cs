/*
 * Lets the user choose which option chain grid columns are shown, with call columns and put
 * columns on separate tabs. ConfigureFromGridView copies each grid column's name, label and
 * visibility into the two ColumnSelector controls. After the dialog closes, the caller runs
 * ConfigureToGridView to write the chosen visibility back onto the grid columns, matching them by
 * name. The Default button resets each listed column by whether it appears in
 * OptionChainExpiryGridView.DefaultColumns. OK and Cancel only set the dialog result, so the
 * caller decides whether to apply the changes.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

    public class ColumnSelectorForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector _columnSelectorCall;
        private System.Windows.Forms.Button _buttonDefault;
        private System.Windows.Forms.Button _buttonOK;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Button _buttonCancel;
        private System.Windows.Forms.TabPage _callTabPage;
        private System.Windows.Forms.TabPage _putTabPage;
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector _columnSelectorPut;

        public ColumnSelectorForm()
        {
            this.InitializeComponent();

            // These captions are set after InitializeComponent, so they replace any text that the
            // resources applied there.
            this.Text = Strings.ColumnSelectorTitle;
            this._putTabPage.Text = Strings.ColumnHeadingPut;
            this._callTabPage.Text = Strings.ColumnHeadingCall;
        }

        /// <summary>
        /// A column that passes both IsCallColumn and IsPutColumn is listed on both tabs. A column
        /// that passes neither never appears in the dialog, and ConfigureToGridView leaves it as it
        /// is.
        /// </summary>
        public void ConfigureFromGridView(GridView gridView)
        {
            List<ColumnSelector.ColumnState> callColumnState = new List<ColumnSelector.ColumnState>();
            List<ColumnSelector.ColumnState> putColumnState = new List<ColumnSelector.ColumnState>();

            foreach (GridViewColumn column in gridView.Columns)
            {
                ColumnSelector.ColumnVisibility visibility = column.Visible
                    ? ColumnSelector.ColumnVisibility.Visible
                    : ColumnSelector.ColumnVisibility.Hidden;

                if (OptionChainExpiryGridView.IsCallColumn(column.Name))
                {
                    callColumnState.Add(
                        new ColumnSelector.ColumnState(column.Name, column.DisplayTextForColumnSelector, visibility));
                }
                if (OptionChainExpiryGridView.IsPutColumn(column.Name))
                {
                    putColumnState.Add(
                        new ColumnSelector.ColumnState(column.Name, column.DisplayTextForColumnSelector, visibility));
                }
            }

            this._columnSelectorCall.Columns = new ColumnSelector.ColumnStateCollection(callColumnState);
            this._columnSelectorPut.Columns = new ColumnSelector.ColumnStateCollection(putColumnState);
        }

        /// <summary>
        /// Call columns are written before put columns, so for a column listed on both tabs the put
        /// tab's setting is the one that remains.
        /// </summary>
        public void ConfigureToGridView(GridView gridView)
        {
            this.CopyColumnVisibility(this._columnSelectorCall, gridView);
            this.CopyColumnVisibility(this._columnSelectorPut, gridView);
        }

        private void CopyColumnVisibility(ColumnSelector columnSelector, GridView gridView)
        {
            foreach (ColumnSelector.ColumnState columnState in columnSelector.Columns)
            {
                // The name lookup means a column removed from the grid after ConfigureFromGridView
                // is skipped by the null check below.
                GridViewColumn columnFromGrid = gridView.Columns.GetByName(columnState.ColumnName);

                if (columnFromGrid != null)
                {
                    columnFromGrid.Visible = columnState.IsVisible;
                }
            }
        }

        /// <summary>
        /// Only the selectors' ColumnState objects change here, not the grid. Enum.Parse throws for
        /// any ColumnName that is not an OptionChainExpiryGridColumn member, so every listed column
        /// must carry such a name.
        /// </summary>
        private void ButtonDefault_Click(object sender, System.EventArgs e)
        {
            foreach (var x in this.AllColumnState)
            {
                OptionChainExpiryGridColumn column =
                    (OptionChainExpiryGridColumn)Enum.Parse(typeof(OptionChainExpiryGridColumn), x.ColumnName);

                x.Visibility = OptionChainExpiryGridView.DefaultColumns.Contains(column)
                    ? ColumnSelector.ColumnVisibility.Visible
                    : ColumnSelector.ColumnVisibility.Hidden;
            }
        }

        /// <summary>
        /// Yields the call states and then the put states lazily, so each enumeration reads the
        /// current Columns collections.
        /// </summary>
        private IEnumerable<ColumnSelector.ColumnState> AllColumnState
        {
            get
            {
                foreach (var x in this._columnSelectorCall.Columns)
                {
                    yield return x;
                }

                foreach (var x in this._columnSelectorPut.Columns)
                {
                    yield return x;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            TabControl tabControl;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnSelectorForm));
            this._callTabPage = new System.Windows.Forms.TabPage();
            this._columnSelectorCall = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector();
            this._putTabPage = new System.Windows.Forms.TabPage();
            this._columnSelectorPut = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector();
            this._buttonDefault = new System.Windows.Forms.Button();
            this._buttonOK = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._buttonCancel = new System.Windows.Forms.Button();
            tabControl = new TabControl();
            tabControl.SuspendLayout();
            this._callTabPage.SuspendLayout();
            this._putTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Controls.Add(this._callTabPage);
            tabControl.Controls.Add(this._putTabPage);
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            // 
            // _callTabPage
            // 
            this._callTabPage.Controls.Add(this._columnSelectorCall);
            resources.ApplyResources(this._callTabPage, "_callTabPage");
            this._callTabPage.Name = "_callTabPage";
            this._callTabPage.UseVisualStyleBackColor = true;
            // 
            // _columnSelectorCall
            // 
            resources.ApplyResources(this._columnSelectorCall, "_columnSelectorCall");
            this._columnSelectorCall.Name = "_columnSelectorCall";
            // 
            // _putTabPage
            // 
            this._putTabPage.Controls.Add(this._columnSelectorPut);
            resources.ApplyResources(this._putTabPage, "_putTabPage");
            this._putTabPage.Name = "_putTabPage";
            this._putTabPage.UseVisualStyleBackColor = true;
            // 
            // _columnSelectorPut
            // 
            resources.ApplyResources(this._columnSelectorPut, "_columnSelectorPut");
            this._columnSelectorPut.Name = "_columnSelectorPut";
            // 
            // _buttonDefault
            // 
            resources.ApplyResources(this._buttonDefault, "_buttonDefault");
            this._buttonDefault.Name = "_buttonDefault";
            this._buttonDefault.UseVisualStyleBackColor = true;
            this._buttonDefault.Click += new System.EventHandler(this.ButtonDefault_Click);
            // 
            // _buttonOK
            // 
            resources.ApplyResources(this._buttonOK, "_buttonOK");
            this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.UseVisualStyleBackColor = true;
            // 
            // _buttonCancel
            // 
            resources.ApplyResources(this._buttonCancel, "_buttonCancel");
            this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonCancel.Name = "_buttonCancel";
            this._buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ColumnSelectorForm
            // 
            this.AcceptButton = this._buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._buttonCancel;
            this.Controls.Add(tabControl);
            this.Controls.Add(this._buttonDefault);
            this.Controls.Add(this._buttonOK);
            this.Controls.Add(this._buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ColumnSelectorForm";
            tabControl.ResumeLayout(false);
            this._callTabPage.ResumeLayout(false);
            this._putTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
